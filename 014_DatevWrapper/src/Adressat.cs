/*
 * Contact subtype used for entries of the contact (KontaktDetail) query.
 */
namespace DatevWrapper
{
    public class Adressat : Contact
	{
	}
}
