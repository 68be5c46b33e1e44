using System.Windows;

namespace Windows11DriveSectorSize;

/// <summary>
/// Interaction logic for AnalyzeWindow.xaml
/// </summary>
public partial class AnalyzeWindow : Window
{
    public AnalyzeWindow()
    {
        InitializeComponent();
    }
}
