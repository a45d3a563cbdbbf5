/*
 * Plain data holder with string properties: a display name, a user name and password each for an
 * IM and a SIP server, a WsUrl, a Context and an AttachmentServer.
 */
namespace QUAROZO.Domain.Models.Rest
{
    public class AuthInfo
    {
        public string DisplayName { get; set; }
        public string ImServer { get; set; }
        public string ImUserName { get; set; }
        public string ImPassword { get; set; }
        public string SipServer { get; set; }
        public string SipUsername { get; set; }
        public string SipPassword { get; set; }
        public string WsUrl { get; set; }
        public string Context { get; set; }
        public string AttachmentServer { get; set; }
    }
}
