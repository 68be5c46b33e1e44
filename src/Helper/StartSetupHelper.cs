/*
 * Looks for a KemSetup.exe in a folder one level below the running assembly's directory and, if
 * one is found, launches it and closes the WPF application.
 */
namespace Windows11DriveSectorSize.Helper
{
    internal static class StartSetupHelper
    {
        internal static bool IsKemSetupAvailable()
        {
            return GetKemSetupFullFileName() != null;
        }

        internal static void TryStartKemSetup(bool explicitlyShutdownApplication)
        {
            try
            {
                var kemSetupFullFileName = GetKemSetupFullFileName();

                if (kemSetupFullFileName != null)
                {
                    // Once the setup process has started, the application always shuts down,
                    // whatever explicitlyShutdownApplication says.
                    System.Diagnostics.Process.Start(kemSetupFullFileName);
                    System.Windows.Application.Current.Shutdown();
                    return;
                }
            }
            catch (System.Exception)
            {
            }


            // Reached when no setup was found or starting it threw; only in that case does the
            // flag decide whether to shut down.
            if (explicitlyShutdownApplication)
            {
                System.Windows.Application.Current.Shutdown();
            }
        }

        private static string GetKemSetupFullFileName()
        {
            try
            {
                var directoryAssemblyFile = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                var subDirectories = System.IO.Directory.GetDirectories(directoryAssemblyFile);

                // Only immediate subdirectories are searched, not the assembly directory itself or
                // deeper levels; the first match in enumeration order wins.
                foreach (var subDirectory in subDirectories)
                {
                    var subFiles = System.IO.Directory.GetFiles(subDirectory);

                    foreach (var subFile in subFiles)
                    {
                        if (subFile.EndsWith("KemSetup.exe"))
                        {
                            return subFile;
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }

            // Any IO or access error during the search is swallowed and reported as null, the same
            // as finding no match.
            return null;
        }
    }
}
