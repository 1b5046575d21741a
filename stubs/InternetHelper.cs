// Stand-in for the outside application framework's internet helper.
namespace AbCommons.Helper;

using System;
using System.Diagnostics;

public static class InternetHelper {
    /// <summary>
    /// Opens url in the default browser; false when that fails.
    /// </summary>
    public static bool OpenUrl(string url) {
        try {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true })?.Dispose();
            return true;
        }
        catch (Exception) {
            return false;
        }
    }
}
