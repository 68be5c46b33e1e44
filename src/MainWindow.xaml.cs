/*
 * Main window whose click handler creates and shows a new, non-modal analysis window on every
 * click.
 */
using System.Windows;

namespace Windows11DriveSectorSize;

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
    }

    private void OnOpenAnalyzeWindowClick(object sender, RoutedEventArgs e)
    {
        new AnalyzeWindow().Show();
    }
}
