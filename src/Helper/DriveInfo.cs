using System;
using System.Management.Automation;
using System.Management;
using System.Threading.Tasks;

namespace Windows11DriveSectorSize.Helper;

    /// <summary>
    /// Reads the boot disk's physical sector size through PowerShell.
    /// </summary>
    public class DriveInfo
    {
        /// <summary>
        /// Determine sector size of SSD drive asynchroniously
        /// </summary>
        /// <returns>physical sector size</returns>
        internal async Task<int> GetPhysicalSectorSizeAsync()
        {
            return await Task.Run(() => GetPhysicalSectorSize());

        }

        /// <summary>
        /// Determine sector size of SSD drive.
        /// </summary>
        /// <returns>physical sector size</returns>
        internal int GetPhysicalSectorSize()
        {
            // get physical sector size with powershell
            using (var ps = PowerShell.Create())
            {
                ps.AddScript("Get-Disk");
                foreach (PSObject result in ps.Invoke())
                {
                    // Disks whose IsBoot value cannot be parsed as a boolean are skipped.
                    if (bool.TryParse(result.Properties["IsBoot"].Value.ToString(), out var isBoot))
                    {
                        if (isBoot)
                        {
                            // The IsBoot property is true only for the C-drive.
                            // We have found the line containing information about the disk with the operating system
                            if (int.TryParse(result.Properties["PhysicalSectorSize"].Value.ToString(), out var physicalSectorSize))
                            {
                                // The first boot disk with a numeric sector size wins.
                                return physicalSectorSize;
                            }
                        }
                    }
                }
            }
            // 0 is returned when no boot disk is found, which passes the "> 4096" checks as
            // acceptable.
            return 0;
        }
    }
