/*
 * Result of a quick-code login: the tokens, the username, how many uses the code has left, its
 * optional expiry and a typed status.
 */
using System;

namespace QUAROZO.Domain.Models.Rest
{
    public class QuickLoginResult
    {
        public string RefreshToken { get; set; }
        public string AccessToken { get; set; }
        public string Username { get; set; }
        public int QuickLoginCodeRemainingUsageCount { get; set; }
        public Nullable<DateTimeOffset> QuickLoginCodeValidUntil { get; set; }
        public QuickLoginResultStateType Status { get; set; }
    }
}
