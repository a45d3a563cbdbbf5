namespace QUAROZO.Domain.Models.Others
{
    /// <summary>
    /// Extensions of the presence states; the presence menu imports it, nothing in it is called yet.
    /// </summary>
    public static class UCISExtended
    {
    }
}
