/*
 * Reads and changes machine-wide registry values under HKEY_LOCAL_MACHINE: the
 * ForcedPhysicalSectorSizeInBytes value of the stornvme Device key, a RunOnce entry, and the
 * ImagePath of one SQL Server service. Each async method wraps one private synchronous method in
 * Task.Run, so the registry work runs on the thread pool and the caller can await it. The private
 * methods share no state. Each one opens its key for writing, checks the existing value names, and
 * acts only when that check allows, so repeating a call leaves the registry as the first call did.
 */
using Microsoft.Win32;
using System.Linq;
using System.Threading.Tasks;

namespace Windows11DriveSectorSize.Helper
{
    public class RegistryHelper
    {
        internal async Task<bool> IsPhysicalSectorSizeKeyExistingAsync()
        {
            return await Task.Run(() =>
            {
                return IsPhysicalSectorSizeKeyExisting();
            });
        }

        internal async Task<string[]> GetPhysicalSectorSizeKeyValueAsync()
        {
            return await Task.Run(() =>
            {
                return GetPhysicalSectorSizeKeyValue();
            });
        }

        internal async Task CreatePhysicalSectorSizeKeyAsync()
        {
            await Task.Run(() =>
            {
                CreatePhysicalSectorSizeKey();
            });
        }

        internal async Task DeletePhysicalSectorSizeKeyAsync()
        {
            await Task.Run(() =>
            {
                DeletePhysicalSectorSizeKey();
            });
        }

        internal async Task RunApplicationAfterRestartAsync(string applicationPath, string keyName)
        {
            await Task.Run(() =>
            {
                RunApplicationAfterRestart(applicationPath, keyName);
            });
        }

        internal async Task AddT1800SqlFlagAsync()
        {
            await Task.Run(() =>
            {
                AddT1800SqlFlag();
            });
        }


        private bool IsPhysicalSectorSizeKeyExisting()
        {
            using var rkStorage = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\stornvme\Parameters\Device", true);
            var existingRkValueNames = rkStorage.GetValueNames();
            var valueName = "ForcedPhysicalSectorSizeInBytes";

            if (existingRkValueNames.Contains(valueName))
            {
                return true;
            }

            return false;
        }

        private string[] GetPhysicalSectorSizeKeyValue()
        {
            using var rkStorage = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\stornvme\Parameters\Device", true);
            var existingRkValueNames = rkStorage.GetValueNames();
            var valueName = "ForcedPhysicalSectorSizeInBytes";

            if (existingRkValueNames.Contains(valueName))
            {
                // Returns the stored multi-string contents; the as cast gives null if the value
                // was stored as some other type.
                return rkStorage.GetValue(valueName) as string[];
            }

            // An absent value is reported as an empty array rather than null.
            return new string[] { };
        }

        private void CreatePhysicalSectorSizeKey()
        {
            using var rkStorage = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\stornvme\Parameters\Device", true);
            var existingRkValueNames = rkStorage.GetValueNames();
            var valueNameToAdd = "ForcedPhysicalSectorSizeInBytes";

            // An existing value is kept as it is, even if its content differs from the one written
            // below.
            if (!existingRkValueNames.Contains(valueNameToAdd))
            {
                // SetValue stores a string array as a multi-string (REG_MULTI_SZ) value.
                rkStorage.SetValue(valueNameToAdd, new string[] { "* 4095" });
            }
        }

        private void DeletePhysicalSectorSizeKey()
        {
            using var rkStorage = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\stornvme\Parameters\Device", true);
            var existingRkValueNames = rkStorage.GetValueNames();
            var valueName = "ForcedPhysicalSectorSizeInBytes";
            // Deleting only a value that is present avoids the exception DeleteValue throws for a
            // missing name.
            if (existingRkValueNames.Contains(valueName))
            {
                rkStorage.DeleteValue(valueName);
            }
        }

        /// <summary>
        /// Registers applicationPath under keyName in the machine RunOnce key, which Windows runs
        /// once at the next logon and then removes; an entry that already uses keyName is left
        /// untouched, even if it points to another path.
        /// </summary>
        private void RunApplicationAfterRestart(string applicationPath, string keyName)
        {
            using var rkRunOnce = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce", true);
            var existingRkRunOnceKeys = rkRunOnce.GetValueNames();
            
            if (!existingRkRunOnceKeys.Contains(keyName))
            {
                rkRunOnce.SetValue(keyName, applicationPath, RegistryValueKind.String);
            }
        }

        private void AddT1800SqlFlag()
        {
            using var rkSqlService = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\MSSQL$RENRARAV19", true);
            var existingRkValueNames = rkSqlService.GetValueNames();
            var valueNameToChange = "ImagePath";

            if (existingRkValueNames.Contains(valueNameToChange))
            {
                var imagePathValue = rkSqlService.GetValue(valueNameToChange).ToString();

                // Checking the whole command line keeps the switch from being appended twice: "X"
                // becomes "X -T1800" on the first call and stays that way on later calls.
                if (!imagePathValue.Contains("-T1800"))
                {
                    imagePathValue += " -T1800";
                    rkSqlService.SetValue(valueNameToChange, imagePathValue);
                }
            }
        }
    }
}
