/*
 * Shared base for the window view models. It holds the helper instances, the change-notifying
 * analysis and registry-result properties, and four common commands, all gated by one canExecute
 * flag through CanExecuteCommand. Derived classes add behaviour by overriding the empty analyze,
 * set-sector-size and proceed handlers, while close shuts the application down. IsSectorSizeValid
 * reads the sector-size registry value and accepts it only as a single entry that parses to a
 * number no greater than 4095.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Windows11DriveSectorSize.Helper;

namespace Windows11DriveSectorSize.ViewModel;

public class BaseViewModel : BaseNotifyPropertyChanged
{
    public ICommand AnalyzeCommand { get; private set; }
    public ICommand SetSectorSizeCommand { get; private set; }
    public ICommand CloseCommand { get; private set; }
    public ICommand ProceedCommand { get; private set; }
    /// <summary>
    /// One flag for every command of the instance, derived ones included; any handler that clears
    /// it makes CanExecuteCommand return false for all.
    /// </summary>
    protected bool canExecute = true;
    protected readonly DriveInfo DriveInfo = new();
    protected readonly OsInfo OsInfo = new();
    /// <summary>
    /// Each view model gets its own helper instances, created with the object and never replaced.
    /// </summary>
    protected readonly RegistryHelper RegistryHelper = new();
    protected readonly CommandHelper CommandHelper = new();

    #region Properties

    private string _analyzeMessage;
    public string AnalyzeMessage
    {
        get { return _analyzeMessage; }
        set
        {
            _analyzeMessage = value;
            OnPropertyChanged(nameof(AnalyzeMessage));
        }
    }

    private AnalyzeResult _analyzeResult;
    public AnalyzeResult AnalyzeResult
    {
        get { return _analyzeResult; }
        set
        {
            _analyzeResult = value;
            OnPropertyChanged(nameof(AnalyzeResult));
        }
    }

    private string _setSectorSizeMessage;
    public string SetSectorSizeMessage
    {
        get { return _setSectorSizeMessage; }
        set
        {
            _setSectorSizeMessage = value;
            OnPropertyChanged(nameof(SetSectorSizeMessage));
        }
    }

    private ChangeRegistryResult _setSectorSizeResult;
    public ChangeRegistryResult SetSectorSizeResult
    {
        get { return _setSectorSizeResult; }
        set
        {
            _setSectorSizeResult = value;
            OnPropertyChanged(nameof(SetSectorSizeResult));
        }
    }

    private string _getSectorSizeMessage;
    public string GetSectorSizeMessage
    {
        get { return _getSectorSizeMessage; }
        set
        {
            _getSectorSizeMessage = value;
            OnPropertyChanged(nameof(GetSectorSizeMessage));
        }
    }



    private Visibility _sectorSizeButtonVisibility;
    public Visibility SectorSizeButtonVisibility
    {
        get { return _sectorSizeButtonVisibility; }
        set
        {
            _sectorSizeButtonVisibility = value;
            OnPropertyChanged(nameof(SectorSizeButtonVisibility));
        }
    }

    private ChangeRegistryResult _result;
    public ChangeRegistryResult Result
    {
        get { return _result; }
        set
        {
            _result = value;
            OnPropertyChanged(nameof(Result));
        }
    }

    private Visibility _proceedButtonVisibility;
    public Visibility ProceedButtonVisibility
    {
        get { return _proceedButtonVisibility; }
        set
        {
            _proceedButtonVisibility = value;
            OnPropertyChanged(nameof(ProceedButtonVisibility));
        }
    }

    #endregion

    /// <summary>
    /// Defaults until an analysis runs: AnalyzeResult starts as SectorSizeTooBig rather than Ok,
    /// and both action buttons are collapsed.
    /// </summary>
    public BaseViewModel()
    {
        InitialzeCommands();
        SectorSizeButtonVisibility = Visibility.Collapsed;
        AnalyzeResult = AnalyzeResult.SectorSizeTooBig;
        Result = ChangeRegistryResult.None;
        ProceedButtonVisibility = Visibility.Collapsed;
    }

    #region Commands

    protected virtual void OnAnalyzeCommand(object obj) { }

    protected virtual void OnSetSectorSizeCommand(object obj) { }


    /// <summary>
    /// The flag is cleared and never set back, since the application is shutting down.
    /// </summary>
    private void OnCloseCommand(object obj)
    {
        canExecute = false;
        Application.Current.Shutdown();
    }

    protected virtual void OnProceedCommand(object obj)
    {
    }

    #endregion

    #region Initial

    private void InitialzeCommands()
    {
        // The delegates bind to virtual handlers, so the override of the runtime type is what each
        // command invokes.
        AnalyzeCommand = new Helper.RelayCommand(OnAnalyzeCommand, CanExecuteCommand);
        SetSectorSizeCommand = new Helper.RelayCommand(OnSetSectorSizeCommand, CanExecuteCommand);
        CloseCommand = new Helper.RelayCommand(OnCloseCommand, CanExecuteCommand);
        ProceedCommand = new Helper.RelayCommand(OnProceedCommand, CanExecuteCommand);
    }

    #endregion

    protected bool CanExecuteCommand(object arg)
    {
        return canExecute;
    }

    protected async Task<bool> IsSectorSizeValid()
    {
        var response = await RegistryHelper.GetPhysicalSectorSizeKeyValueAsync();
        // Zero or several values give false. The first '*' is removed and blanks are trimmed, so
        // "*4095" gives 4095 and true. "4096" gives false, and a lone "*" leaves an empty string
        // that fails to parse.
        if (response.Count() == 1)
        {
            var value = response[0];
            var indexOfAsterisk = value.IndexOf('*');
            var numberText = indexOfAsterisk >= 0 ? value.Remove(indexOfAsterisk, 1) : value;
            if (int.TryParse(numberText.Trim(), out var number) && number <= 4095)
            {
                return true;
            }
        }
        return false;
    }
}
