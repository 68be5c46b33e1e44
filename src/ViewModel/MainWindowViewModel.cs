/*
 * Drives the main window. On construction it runs the analysis, which honours a PathLengthTooBig
 * result from Decider and otherwise re-checks the OS version, the registry key and the boot-disk
 * sector size to set the result, message and button visibility. The set command asks for
 * confirmation, writes the registry key and confirms it by reading it back. It then counts down
 * ten seconds on a timer before restarting the computer and shutting the application down. The UI
 * SynchronizationContext captured in the constructor lets the timer callback run that restart on
 * the UI thread.
 */
using System;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using Windows11DriveSectorSize.Helper;

namespace Windows11DriveSectorSize.ViewModel;

    public class MainWindowViewModel : BaseViewModel
    {
        /// <summary>
        /// Needs construction on the UI thread; the timer callback later uses this context to get
        /// back onto that thread.
        /// </summary>
        private System.Threading.SynchronizationContext UiContext { get; set; }

        public MainWindowViewModel()
        {
            UiContext = System.Threading.SynchronizationContext.Current;
            // The handler is async void, so the constructor returns at its first await; in the
            // PathLengthTooBig case there is no await and it finishes synchronously.
            OnAnalyzeCommand(null);
        }

        protected override void OnProceedCommand(object obj)
        {
            // Calls the same setup starter that App uses, but with true instead of false.
            StartSetupHelper.TryStartKemSetup(true);
        }

        protected override async void OnAnalyzeCommand(object obj)
        {
            var defaultCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            // Collapsed at the start of each run so the button shows only when this run finds the
            // sector size too big.
            SectorSizeButtonVisibility = Visibility.Collapsed;
            canExecute = false;

            try
            {
                // Only PathLengthTooBig is taken from Decider; a null Result, None and
                // SectorSizeTooBig all go to the default branch, where the sector size is detected
                // again.
                switch (Decider.Result)
                {
                    case SqlServerInstallationProblem.PathLengthTooBig:
                        AnalyzeResult = AnalyzeResult.PathLengthTooBig;
                        AnalyzeMessage = $"Path length of the installation directory is probably too long. Please move the KEM installation to a shorter directory, e.g. C:\\temp.{Environment.NewLine}{Environment.NewLine}You can still try to install KEM. However, an error will probably appear during the installation.";
                        // This is the only place the proceed button is made visible, and this
                        // class never collapses it again.
                        ProceedButtonVisibility = Visibility.Visible;
                        break;

                    default:
                            // Determine current operating system version
                            var osVersion = await OsInfo.GetCurrentOsVersionAsync().ConfigureAwait(true);
                            switch (osVersion)
                            {
                                case Helper.OsVersion.Windows10:
                                    AnalyzeResult = AnalyzeResult.Ok;
                                    AnalyzeMessage = $"Your operating system meets the requirements for the KEM installation.{Environment.NewLine}You can now start the installation of the KEM.";
                                    break;

                                case Helper.OsVersion.Windows11:
                                    var isKeyExisting = await RegistryHelper.IsPhysicalSectorSizeKeyExistingAsync();
                                    var isSectorSizeValid = await IsSectorSizeValid();
                                    if (isKeyExisting)
                                    {
                                        // An existing key with a valid value counts as Ok; an
                                        // existing key that fails IsSectorSizeValid is reported as
                                        // too big without measuring the disk.
                                        if (isSectorSizeValid)
                                        {
                                            AnalyzeResult = AnalyzeResult.Ok;
                                            AnalyzeMessage = $"The key already exists. You can delete the key from the registry in the window that the Analysis button below opens. After deleting, restart the computer.";
                                        }
                                        else
                                        {
                                            AnalyzeResult = AnalyzeResult.SectorSizeTooBig;
                                            AnalyzeMessage = "The registry key already exists with unknown value. The registry key must be checked manually.";
                                        }
                                    }
                                    else
                                    {
                                        // A return of 0, when no boot disk reports a parseable
                                        // size, falls into the Ok branch.
                                        var physicalSectorSize = await DriveInfo.GetPhysicalSectorSizeAsync();
                                        if (physicalSectorSize > 4096)
                                        {
                                            AnalyzeResult = AnalyzeResult.SectorSizeTooBig;
                                            AnalyzeMessage = $"The KEM Installation Analyzer has determined that your computer does not meet the requirements of Microsoft SQL Server and therefore cannot be installed because the physical sector size of the SSD drive is too large.{Environment.NewLine}The Microsft SQL Server database is needed to store the KEM project files.{Environment.NewLine}With a new registry entry it is possible to change the sector size of the SSD drive to a value that allows the installation and operation of the Microsof SQL Server.{Environment.NewLine}After setting the registry entry a restart of the computer is forced.";
                                            SectorSizeButtonVisibility = Visibility.Visible;
                                        }
                                        else
                                        {
                                            AnalyzeResult = AnalyzeResult.Ok;
                                            AnalyzeMessage = $"Your operating system meets the requirements for the KEM installation.{Environment.NewLine}You can now start the installation of the KEM.";
                                        }
                                    }
                                    break;

                                case Helper.OsVersion.Unknown:
                                    AnalyzeResult = AnalyzeResult.WindowsTooOld;
                                    AnalyzeMessage = $"Windows version is too old. At least Windows 10 is needed!";
                                    break;
                            }
                            break;
                }
            }
            catch
            {
                // Only the message is replaced; the result and button visibility keep what was set
                // before the exception.
                AnalyzeMessage = $"An error occured.";
            }
            finally
            {
                Mouse.OverrideCursor = defaultCursor;
                canExecute = true;
                ((Helper.RelayCommand)AnalyzeCommand).RaiseCanExecuteChanged();
            }
        }

        protected override async void OnSetSectorSizeCommand(object obj)
        {
            try
            {
                canExecute = false;
                // No is the default button, so only an explicit Yes continues to the registry
                // write and restart.
                var messageBoxResult = MessageBox.Show($"Before restarting, make sure that the data of all other applications are saved. Otherwise, this data will be lost.{Environment.NewLine}{Environment.NewLine}Do you really want to restart now?", "Restart computer", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);
                if (messageBoxResult == MessageBoxResult.No)
                {
                    canExecute = true;
                    return;
                }
                await RegistryHelper.CreatePhysicalSectorSizeKeyAsync();
                var isKeyExisting = await RegistryHelper.IsPhysicalSectorSizeKeyExistingAsync();
                if (isKeyExisting)
                {
                    var secondsUntilRestart = 10;
                    // On this path canExecute stays false, so CanExecuteCommand keeps every
                    // command, Close included, disabled through the countdown.
                    Result = ChangeRegistryResult.Ok;
                    SetSectorSizeMessage = $"The key was successfully written to the registry.{Environment.NewLine}The computer will be restarted in {secondsUntilRestart} Seconds. Run the Setup after the restart again.";
                    // Elapsed fires on a thread-pool thread every 1000 ms because AutoReset is
                    // true, which is why the restart goes through UiContext.
                    var shutdownTimer = new Timer(1000);
                    shutdownTimer.Elapsed += (o, i) =>
                    {
                        // The lambda shares the captured local, so ticks show 9, 8 and so on down
                        // to 0, reaching 0 on the tenth tick about ten seconds after the start.
                        secondsUntilRestart--;
                        SetSectorSizeMessage = $"The key was successfully written to the registry.{Environment.NewLine}The computer will be restarted in {secondsUntilRestart} Seconds. Run the Setup after the restart again.";
                        if (secondsUntilRestart == 0)
                        {
                            shutdownTimer.Stop();
                            // Send waits for the delegate, but the delegate is async, so Send
                            // returns at its first await. Application.Current.Shutdown runs later
                            // on the UI thread, after shutdown.exe has been started with a
                            // two-second delay.
                            UiContext.Send(async x =>
                            {
                                await CommandHelper.RestartPcAsync(2);
                                Application.Current.Shutdown();
                            }, null);
                        }
                    };
                    shutdownTimer.AutoReset = true;
                    shutdownTimer.Enabled = true;
                    shutdownTimer.Start();
                }
                else
                {
                    // The dialog was accepted but no restart happens, so the commands are enabled
                    // again for another try.
                    Result = ChangeRegistryResult.Error;
                    SetSectorSizeMessage = "Create key failed!";
                    canExecute = true;
                }
            }
            catch
            {
                // The base Result property is used here, not SetSectorSizeResult as in the
                // analysis window's set handler.
                Result = ChangeRegistryResult.Error;
                SetSectorSizeMessage = $"An error occured.{Environment.NewLine}{Environment.NewLine}The registry could not be modified.";
                canExecute = true;
            }
        }

    }
