/*
 * Starts the program from two arguments, a company short name and a product name. It reads the
 * logging switch from HKCU\Software\<company>\DatevWrapper. It then creates the controller and the
 * ClientHandler, which opens the sockets, and runs a Windows message loop without a form. When the
 * loop ends, the socket server is stopped.
 */
using System;
using System.Windows.Forms;

namespace DatevWrapper
{
    static class Program
    {

        [STAThread]
        static void Main(string[] args)
        {
            // With fewer than two arguments, the program exits before any setup.
            if (args.Length < 2)
            {
                return;
            }

            // CreateSubKey creates the key if it does not exist. A missing value reads as empty,
            // and a non-string value makes the cast throw.
            string enableLog = (string)(Microsoft.Win32.Registry.CurrentUser.CreateSubKey(String.Format(@"Software\{0}\DatevWrapper", args[0])).GetValue(Defines.REGISTRY_VALUE_ENABLE_LOG) ?? String.Empty);
            if (enableLog != null && enableLog.ToLower() == "true")
            {
                // The names are set only when logging is on, since they serve only to build the
                // log path.
                Utils._companyNameShort = args[0];
                Utils._productNameSanitized = args[1];
                Utils._enableLog = true;
            }
            else
            {
                Utils._enableLog = false;
            }

            DatevSDDController DatevSDDController = new DatevSDDController();
            ClientHandler ClientHandler = new ClientHandler(DatevSDDController);


            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Runs with no main form until the application is told to exit.
            Application.Run();
            ClientHandler.Dispose();


        }


    }
}
