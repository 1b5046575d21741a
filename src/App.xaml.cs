/*
 * Starts the app: base startup, app information, then the main window is created and shown.
 */
namespace Windows10Privacy;

using AbCommons.Models;
using AbDefault;
using Helper;
using Models;
using System.Windows;

public partial class App : AbstractApplication {
    public static AppSettings Settings = AppSettings.Load();
    public static ThreadList tp = new();

    protected override void OnStartup(StartupEventArgs e) {
        // Runs the framework's startup before the app information is replaced.
        base.OnStartup(e);
        // The lite edition: the features of ForLiteVersionDisabled stay locked behind the tip screen.
        AppInformation = new AppInformation { AppName = "Windows10Privacy", Price = "4.99 EUR", Features = { TipScreen = true } };
        // Stored in MainWindow's static thisInstance before Show.
        Windows10Privacy.MainWindow.thisInstance = new Windows10Privacy.MainWindow();
        Windows10Privacy.MainWindow.thisInstance.Show();
    }
}
