namespace WinPrivacyFixLibrary;

using System;

public static class OSVersionInfo {
    /// <summary>
    /// The Windows build number, such as 19045 or 22631.
    /// </summary>
    public static int BuildVersion => Environment.OSVersion.Version.Build;
}
