/*
 * Checks whether installation can go ahead and keeps the answer in Result, which stays null until
 * the first call. The checks run in order and the first hit wins. On Windows 11 only, a boot-disk
 * physical sector size above 4096 bytes gives SectorSizeTooBig. Next, a directory of the running
 * assembly longer than 60 characters gives PathLengthTooBig. Otherwise the answer is None.
 */
using System.IO;

namespace Windows11DriveSectorSize.Helper;

    internal static class Decider
    {
        internal static SqlServerInstallationProblem? Result { get; private set; }

        internal static SqlServerInstallationProblem IsComputerReadyForInstallation()
        {
            // Determine current operating system version
            var osVersion = new OsInfo().GetCurrentOsVersion();
            if (osVersion == OsVersion.Windows11)
            {
                // Determine sector size of the SSD drive
                var physicalSectorSize = new DriveInfo().GetPhysicalSectorSize();
                if (physicalSectorSize > 4096)
                {
                    Result = SqlServerInstallationProblem.SectorSizeTooBig;
                    return (SqlServerInstallationProblem)Result;
                }
            }

        // Exceptions while reading the assembly location are swallowed, so they end in None
        // instead of stopping startup.
        try
        {
            var currentMsiExecPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            if (!string.IsNullOrWhiteSpace(currentMsiExecPath))
            {
                if (currentMsiExecPath.Length > 60)
                {
                    Result = SqlServerInstallationProblem.PathLengthTooBig;
                    return (SqlServerInstallationProblem)Result;
                }
            }
        }
        catch
        {
            // do nothing
        }
        Result = SqlServerInstallationProblem.None;
            return (SqlServerInstallationProblem)Result;
        }
    }
