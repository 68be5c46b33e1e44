/*
 * Restarts the computer by starting shutdown.exe with -r and a delay in seconds; the async wrapper
 * runs that start on a thread-pool task.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Windows11DriveSectorSize.Helper;

    public class CommandHelper
    {
        internal async Task RestartPcAsync(int timeoutBeforShutdown)
        {
            await Task.Run(() => RestartPc(timeoutBeforShutdown));
        }

        private void RestartPc(int timeoutBeforShutdown)
        {
            Process.Start("shutdown.exe", "-r -t " + timeoutBeforShutdown);
        }

    }
