/*
 * Tells whether a call runs via Cti, App or Unknown.
 */
namespace QUAROZO.Domain.Models.Others
{
    public enum CtiCallDeviceType
    {
        Unknown,
        Cti,
        App
    }
}
