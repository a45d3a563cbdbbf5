/*
 * Clears the log, then waits for the client named by the product code in the second argument to
 * close, and then launches the executable path given as the first argument through the shell.
 * Closing is detected by creating a per-user global named mutex once per second for up to 155
 * seconds. A blank product code skips the check and waits a fixed seven seconds instead. On
 * timeout Main returns 1 without launching. A failed launch is only logged, and Main still returns
 * 0.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Updater;

internal class Program
{
    private static int Main(string[] args)
    {
        Logger.ClearLog();
        // At least two arguments are required; with fewer, indexing throws after the log has
        // already been cleared.
        string fileExe = args[0];
        string productCode = args[1];

        bool waitDone()
        {
            if (!string.IsNullOrWhiteSpace(productCode))
            {
                DateTime time1 = DateTime.Now;
                for (; ; )
                {
                    // The timeout is checked before each attempt, so about 155 one-second attempts
                    // are made before giving up.
                    if ((DateTime.Now - time1).TotalSeconds > 155)
                    {
                        Logger.Log("Timeout waiting for client to be closed");
                        return false;
                    }
                    //test if client was closed
                    string productCode2 = productCode;
                    try
                    {
                        string user = System.Security.Principal.WindowsIdentity.GetCurrent().User?.ToString() ?? string.Empty;
                        // The current user's SID is appended to the mutex name; if the identity
                        // lookup throws, the bare product code is used.
                        productCode2 += "_" + user;
                    }
                    catch (Exception e)
                    {
                        Logger.Log("Error getting user identity (see following exception message)");
                        Logger.Log(e.ToString());
                    }
                    Logger.Log("Check if client was closed (client productCode: " + productCode);
                    // createdNew is true only if no mutex with this name already existed, which is
                    // taken to mean the client has released it. Disposing it at the end of the
                    // using block drops this process's handle before the next try.
                    using (var mutex = new Mutex(true, "Global\\running_" + productCode2, out bool createdNew))
                    {
                        if (createdNew)
                        {
                            Logger.Log("Client closed");
                            mutex.Close();
                            break;
                        }
                    }
                    Logger.Log("Client not yet closed. Waiting 1 second for next try.");
                    Thread.Sleep(1000);
                }
            }
            else
            {
                // A blank product code has nothing to check, so a fixed delay is used instead.
                Thread.Sleep(7*1000);
            }
            return true;
        }

        if (!waitDone())
        {
            return 1;
        }
        var configInfo = new ProcessStartInfo(fileExe)
            {
            UseShellExecute = true,
            CreateNoWindow = false,
            WindowStyle = ProcessWindowStyle.Normal,
            };
        
        Logger.Log("Start updating (" + fileExe + ")");
        try
        {
            // Start returns without waiting for the launched program to exit.
            Process.Start(configInfo);
        }
        catch(Exception e) 
        {
            Logger.Log("Error starting update (see following exception message)");
            Logger.Log(e.ToString());
        }

        Logger.Log("Setup finished or cancelled by user");

        return 0;
    }
}
