/*
 * Process integrity levels as ints; Startup compares them numerically with
 * GetProcessIntegrityLevel results.
 */
namespace WinClient.Tools
{
    public enum ProcessIntegrityLevel
    {
        Unknown = 0,
        Low = 1,
        Medium = 2,
        High = 3,
        System = 4,
        NotRunning = 99
    }
}
