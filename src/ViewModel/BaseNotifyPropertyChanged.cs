using System.ComponentModel;

namespace Windows11DriveSectorSize.ViewModel;

/// <summary>
/// Tells the bound views that a view model property has changed.
/// </summary>
public class BaseNotifyPropertyChanged : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
