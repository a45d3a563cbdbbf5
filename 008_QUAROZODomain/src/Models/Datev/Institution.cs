/*
 * Institution adds nothing to Contact and shares its fields and its ToString.
 */
namespace QUAROZO.Domain.Models.Datev
{
    public class Institution : Contact
    {
    }
}
