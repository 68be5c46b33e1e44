/*
 * Maps the Windows build number, read through WMI from Win32_OperatingSystem, to an OsVersion
 * value; the async method runs the same query on a thread-pool task. Builds 10000 to 19999 map to
 * Windows10 and 20000 to 29999 map to Windows11. Anything else stays Unknown, and with several
 * returned objects the last one decides.
 */
using System;
using System.Management;
using System.Threading.Tasks;

namespace Windows11DriveSectorSize.Helper;

    public class OsInfo
    {
        /// <summary>
        /// Determines current operating system version asynchroniously.
        /// </summary>
        /// <returns>operating system version</returns>
        internal async Task<OsVersion> GetCurrentOsVersionAsync()
        {
            return await Task.Run(() => GetCurrentOsVersion());
        }

        /// <summary>
        /// Determines current operating system version.
        /// </summary>
        /// <returns>operating system version</returns>
        internal OsVersion GetCurrentOsVersion()
        {
            var osVersion = OsVersion.Unknown;

            using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem"))
            {
                ManagementObjectCollection items = searcher.Get();
                if (items is not null)
                {
                    foreach (ManagementObject item in items)
                    {
                        // The build is the third dot-separated part of Version, so "10.0.22631"
                        // gives 22631 and thus Windows11; a string with fewer parts or a
                        // non-numeric build throws to the caller.
                        var ver = int.Parse(item["Version"].ToString().Split('.')[2]);
                        if (ver >= 10000 && ver < 20000) osVersion = OsVersion.Windows10;
                        if (ver >= 20000 && ver < 30000) osVersion = OsVersion.Windows11;
                    }
                }
            }
            return osVersion;
        }
    }
