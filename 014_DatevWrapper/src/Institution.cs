/*
 * Contact subtype used for entries of the institution (TELEFONIE) query.
 */
namespace DatevWrapper
{
	public class Institution : Contact
{
}
}
