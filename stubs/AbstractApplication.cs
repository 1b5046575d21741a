// Stand-in for the outside application framework: the base of the App, with its log, language
// manager and app information.
namespace AbDefault;

using AbCommons.Models;
using AbLanguage;
using log4net;
using log4net.Config;
using System.Windows;

public abstract class AbstractApplication : Application {
    static AbstractApplication() => BasicConfigurator.Configure(LogManager.GetRepository(typeof(AbstractApplication).Assembly));

    public static ILog Log { get; } = LogManager.GetLogger(typeof(AbstractApplication));
    public static LanguageManager Language { get; } = new();
    public static AppInformation AppInformation { get; set; } = new();
}
