/*
 * Sets MainWindow as the startup window, runs the readiness check whose result Decider keeps, and
 * tries to start setup only when that check finds no problem.
 */
using System;
using System.Windows;
using Windows11DriveSectorSize.Helper;

namespace Windows11DriveSectorSize;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
    public App()
    {
        StartupUri = new Uri("MainWindow.xaml", UriKind.Relative);
        var decision = Decider.IsComputerReadyForInstallation();
        if (decision != SqlServerInstallationProblem.None)
            return;
        StartSetupHelper.TryStartKemSetup(false);
    }
}
