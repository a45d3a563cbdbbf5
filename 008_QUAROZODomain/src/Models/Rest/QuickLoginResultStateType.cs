namespace QUAROZO.Domain.Models.Rest
{
    /// <summary>
    /// Unknown is first, so it is the default value before any result has been received.
    /// </summary>
    public enum QuickLoginResultStateType
    {
        Unknown,				// default
        Valid,					// Quick login succeeded
        TimeExpired,			// Time expired
        UsageCounterExceeded,	// Usage counter exceeded
        Invalidated,	        // Token invalidated (new login)
        Failed				    // Quick login failed
    }
}
