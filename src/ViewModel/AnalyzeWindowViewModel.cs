/*
 * Extends BaseViewModel with commands that delete or read the sector-size registry key through
 * RegistryHelper and add a flag, each reporting an outcome and message through change-notifying
 * properties. Its analysis override follows the same OS, registry and sector-size decision as
 * MainWindowViewModel but ignores Decider.Result and uses other messages. Its set override writes
 * the key without asking or restarting. Every handler clears the shared canExecute flag while it
 * runs and sets it back afterwards, and only the analysis handler raises CanExecuteChanged.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Windows11DriveSectorSize.ViewModel;

    public class AnalyzeWindowViewModel : BaseViewModel
    {
        public ICommand DeleteSectorSizeCommand { get; private set; }
        public ICommand GetSectorSizeCommand { get; private set; }

    public ICommand AddT1800SqlFlagCommand { get; private set; }



    #region Properties

    /// <summary>
    /// Each property below stores the value and raises PropertyChanged on every set, even when the
    /// value is unchanged.
    /// </summary>
    private ChangeRegistryResult _deleteSectorSizeResult;
    public ChangeRegistryResult DeleteSectorSizeResult
    {
        get { return _deleteSectorSizeResult; }
        set
        {
            _deleteSectorSizeResult = value;
            OnPropertyChanged(nameof(DeleteSectorSizeResult));
        }
    }

    private string _deleteSectorSizeMessage;
    public string DeleteSectorSizeMessage
    {
        get { return _deleteSectorSizeMessage; }
        set
        {
            _deleteSectorSizeMessage = value;
            OnPropertyChanged(nameof(DeleteSectorSizeMessage));
        }
    }


    private ChangeRegistryResult _addT1800SqlFlagResult;

    public ChangeRegistryResult AddT1800SqlFlagResult
    {
        get { return _addT1800SqlFlagResult; }
        set
        {
            _addT1800SqlFlagResult = value;
            OnPropertyChanged(nameof(AddT1800SqlFlagResult));
        }
    }


    private string _addT1800SqlFlagMessage;
    public string AddT1800SqlFlagMessage
    {
        get { return _addT1800SqlFlagMessage; }
        set
        {
            _addT1800SqlFlagMessage = value;
            OnPropertyChanged(nameof(AddT1800SqlFlagMessage));
        }
    }








    #endregion


    /// <summary>
    /// The base constructor runs first and builds the four shared commands and defaults; this one
    /// then adds the three commands of this class.
    /// </summary>
    public AnalyzeWindowViewModel()
    {
        InitialzeCommands();
    }

    #region Initial

    /// <summary>
    /// The base InitialzeCommands is private, so this method neither overrides nor replaces it;
    /// both run, base first.
    /// </summary>
    private void InitialzeCommands()
    {
        // All commands share CanExecuteCommand, so clearing canExecute disables every command of
        // this instance at once.
        DeleteSectorSizeCommand = new Helper.RelayCommand(OnDeleteSectorSizeCommand, CanExecuteCommand);
        GetSectorSizeCommand = new Helper.RelayCommand(OnGetSectorSizeCommand, CanExecuteCommand);

        AddT1800SqlFlagCommand = new Helper.RelayCommand(OnAddT1800SqlFlag, CanExecuteCommand);

    }

    #endregion

    #region Commands

    protected override async void OnAnalyzeCommand(object obj)
        {
            var defaultCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            // Cleared before the first await so that CanExecuteCommand reports false for every
            // command while the analysis is in progress.
            canExecute = false;

        try
        {
            // Determine current operating system version
            var osVersion = await OsInfo.GetCurrentOsVersionAsync().ConfigureAwait(true);
            // Awaits resume on the context that started the command, so the cursor and bound
            // properties are set from that thread.
            switch (osVersion)
            {
                case Helper.OsVersion.Windows10:
                    AnalyzeResult = AnalyzeResult.Ok;
                    AnalyzeMessage = $"Windows 10.{Environment.NewLine}You can now start the installation of the KEM.";
                    break;

                case Helper.OsVersion.Windows11:
                    // Both values are read before branching; when the key is missing the validity
                    // result goes unused and the disk is measured instead.
                    var isKeyExisting = await RegistryHelper.IsPhysicalSectorSizeKeyExistingAsync();
                    var isSectorSizeValid = await IsSectorSizeValid();
                    // An existing key is accepted only when its value passes IsSectorSizeValid, a
                    // single entry that parses to at most 4095.
                    if (isKeyExisting)
                    {
                        if (isSectorSizeValid)
                        {
                            AnalyzeResult = AnalyzeResult.Ok;
                            AnalyzeMessage = $"Your operating system meets the requirements for the KEM installation.{Environment.NewLine}You can now start the installation of the KEM.";
                        }
                        else
                        {
                            AnalyzeResult = AnalyzeResult.SectorSizeTooBig;
                            AnalyzeMessage = "The registry key already exists, but is not compatible for an SQL Server installation.";
                        }
                    }
                    else
                    {
                        // DriveInfo returns 0 when no boot disk reports a parseable size, and 0
                        // falls into the Ok branch below.
                        var physicalSectorSize = await DriveInfo.GetPhysicalSectorSizeAsync();
                        // For example 4096 is still Ok, while 8192 gives SectorSizeTooBig and
                        // shows the sector-size button.
                        if (physicalSectorSize > 4096)
                        {
                            AnalyzeResult = AnalyzeResult.SectorSizeTooBig;
                            AnalyzeMessage = $"The sector size is too big: {physicalSectorSize} bytes.";
                            // This override never collapses the button again, so after it is shown
                            // here it stays visible across later runs.
                            SectorSizeButtonVisibility = Visibility.Visible;
                        }
                        else
                        {
                            AnalyzeResult = AnalyzeResult.Ok;
                            AnalyzeMessage = $"Your operating system meets the requirements for the KEM installation.{Environment.NewLine}You can now start the installation of the KEM.";
                        }
                    }
                    break;

                // There is no default case, so any other OsVersion value leaves the previous
                // result and message in place.
                case Helper.OsVersion.Unknown:
                    AnalyzeResult = AnalyzeResult.WindowsTooOld;
                    AnalyzeMessage = $"Windows version is too old. At least Windows 10 is needed!";
                    break;
            }
        }
        catch
        {
            // Only the message changes here; AnalyzeResult keeps whatever value it had before the
            // exception.
            AnalyzeMessage = $"An error occured.";
        }
        finally
        {
            // The cursor and command state are restored even when a step above throws.
            Mouse.OverrideCursor = defaultCursor;
            // RaiseCanExecuteChanged asks WPF to query every command again, not just AnalyzeCommand.
            canExecute = true;
            ((Helper.RelayCommand)AnalyzeCommand).RaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// Success is judged by reading the key back after creating it, and the catch covers exceptions
    /// from either call.
    /// </summary>
    protected override async void OnSetSectorSizeCommand(object obj)
    {
        try
        {
            canExecute = false;
            await RegistryHelper.CreatePhysicalSectorSizeKeyAsync();
            var isKeyExisting = await RegistryHelper.IsPhysicalSectorSizeKeyExistingAsync();
            if (isKeyExisting)
            {
                SetSectorSizeResult = ChangeRegistryResult.Ok;
                SetSectorSizeMessage = $"The key was successfully added to the registry.";
            }
            else
            {
                SetSectorSizeResult = ChangeRegistryResult.Error;
                SetSectorSizeMessage = "Create key failed!";
            }
        }
        catch
        {
            SetSectorSizeResult = ChangeRegistryResult.Error;
            SetSectorSizeMessage = $"An error occured.{Environment.NewLine}{Environment.NewLine}The registry could not be modified.";
        }
        // Reached on both the success and the catch path because the catch does not rethrow.
        canExecute = true;
    }

    private async void OnDeleteSectorSizeCommand(object obj)
    {
        canExecute = false;
        try
        {
            await RegistryHelper.DeletePhysicalSectorSizeKeyAsync();
            var isKeyExisting = await RegistryHelper.IsPhysicalSectorSizeKeyExistingAsync();
            // A key that was already absent before the delete also reports Ok, as long as the
            // delete call does not throw.
            if (!isKeyExisting)
            {
                DeleteSectorSizeResult = ChangeRegistryResult.Ok;
                DeleteSectorSizeMessage = $"The key was successfully deleted in the registry.";
            }
            else
            {
                DeleteSectorSizeResult = ChangeRegistryResult.Error;
                DeleteSectorSizeMessage = "Delete key failed!";
            }
        }
        catch
        {
            DeleteSectorSizeResult = ChangeRegistryResult.Error;
            DeleteSectorSizeMessage = $"An error occured.{Environment.NewLine}{Environment.NewLine}The registry could not be modified.";
        }
        canExecute = true;
    }

    private async void OnGetSectorSizeCommand(object obj)
    {
        try
        {
            canExecute = false;
            var sectorSizeKey = await RegistryHelper.GetPhysicalSectorSizeKeyValueAsync();
            // Values are joined with " / " after the prefix: values a and b give "Key available: a
            // / b". The separator test compares against the bare prefix, so an empty first value
            // means the next one gets no separator. A null array throws here and ends in the catch
            // message.
            if (sectorSizeKey.Length > 0)
            {
                GetSectorSizeMessage = $"Key available: ";
                foreach (var keyValue in sectorSizeKey)
                {
                    if (GetSectorSizeMessage != "Key available: ")
                        GetSectorSizeMessage += " / ";
                    GetSectorSizeMessage += keyValue;
                }
            }
            else
            {
                GetSectorSizeMessage = $"Key not available or empty.";
            }
        }
        catch
        {
            GetSectorSizeMessage = $"An error occured.";
        }
        canExecute = true;
    }


    /// <summary>
    /// Unlike the key handlers, success here means only that the call did not throw; nothing is
    /// read back to confirm it.
    /// </summary>
    private async void OnAddT1800SqlFlag(object obj)
    {
        canExecute = false;
        try
        {
            await RegistryHelper.AddT1800SqlFlagAsync();
            AddT1800SqlFlagResult = ChangeRegistryResult.Ok;
            AddT1800SqlFlagMessage = $"The flag was successfully added.";
        }
        catch
        {
            AddT1800SqlFlagResult = ChangeRegistryResult.Error;
            AddT1800SqlFlagMessage = "Add flag failed!";
        }
        canExecute = true;
    }

    #endregion
}
