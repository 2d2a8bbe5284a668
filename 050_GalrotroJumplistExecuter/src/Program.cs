namespace Galrotro.JumplistExecuter
{
    using System;

    /// <summary>
    /// This class is used to transmit via Remoting the JExec.exe start arguments to the GalrotroGUI
    /// </summary>
    public static class Program
    {
        // provider used to reach the remoting access class;
        private static IRemotingInstanceProvider Instance;

        /// <summary>
        /// Main entry for this program
        /// </summary>
        /// <param name="args">The passed in param by Jumplist</param>
        public static void Main(string[] args)
        {
            try
            {
                // Nothing is sent when there are no arguments or the first one is empty.
                if (args != null && args.Length > 0 && !string.IsNullOrEmpty(args[0]))
                {
                    string functionName = args[0];
                    for (int i = 1; i < args.Length; i++)
                    {
                        // Arguments are joined with single spaces, e.g. "open" and "report" become
                        // "open report"; the quoting and spacing of the original command line are
                        // lost.
                        functionName += " " + args[i];
                    }

                    Instance = RemotingInstanceProvider.Instance;
                    if (Instance != null)
                    {
                        Instance.CallRemotingAccess(functionName);
                    }
                }
            }
            catch (Exception ex)
            {
                // Getting the singleton here is lock-guarded and does not fail; if the proxy is
                // null, LogException does nothing.
                Instance = RemotingInstanceProvider.Instance;
                if (Instance != null)
                {
                    try
                    {
                        Instance.LogException(ex);
                    }
                    catch (Exception)
                    {
                        // The GUI process cannot be reached, so there is nowhere to log to.
                    }
                }
            }
        }
    }
}
