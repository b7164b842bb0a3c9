/*
 * Starts the WPF application: after base startup it stores the entry assembly's version string in
 * ApplicationVersion.FullVersion, then creates and shows the main window. A SecurityException
 * thrown while the main window is built makes the application shut down.
 */
using System;
using System.Reflection;
using System.Security.Authentication;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using DrasaVan.Application;

namespace UserInterface
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            ApplicationVersion.FullVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();

            try
            {
                View.MainWindow mainWindow = new View.MainWindow();
                mainWindow.Show();
            }
            catch (SecurityException)
            {
                // Reached when the main window refuses an unauthenticated user, so no window is
                // shown.
                Current.Shutdown();
            }
        }
    }
}
