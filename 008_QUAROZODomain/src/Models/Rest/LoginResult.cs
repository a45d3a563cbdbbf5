/*
 * Carries the access and refresh tokens, untyped user data and numeric status of a login response.
 */
namespace QUAROZO.Domain.Models.Rest
{
    internal class LoginResult
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public object Userdata { get; set; }
        public int Status { get; set; }
    }
}
