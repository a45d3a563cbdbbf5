/*
 * Server version, build information and numeric API version reported by the REST service.
 */
namespace QUAROZO.Domain.Models.Rest
{
    public class RESTVersionInfo
    {
        public string ServerVersion { get; set; }
        public string BuildInfos { get; set; }
        public int ApiVersion { get; set; }
    }
}
