namespace WinPrivacyFixLibrary;

using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;

/// <summary>
/// One switchable feature: a registry value that protects when it holds its protective DWORD, or
/// (category updates) an installed update that protects once it is uninstalled.
/// </summary>
public class ActionObject {
    private readonly RegistryHive hive;
    private readonly string key = "";
    private readonly string valueName = "";
    private readonly int protectiveValue;
    // Of an update entry; unknown until WPAntiSpy's scan of the installed updates has ended.
    private WPState.StatusType updateStatus = WPState.StatusType.unknown;

    public ActionObject(WPAntiSpy.Feature feature, CategoryType category, RegistryHive hive, string key, string valueName, int protectiveValue, int minWindowsVersion = 0, int maxWindowsVersion = 0) {
        this.Feature = feature;
        this.Name = feature.ToString();
        this.Category = category;
        this.hive = hive;
        this.key = key;
        this.valueName = valueName;
        this.protectiveValue = protectiveValue;
        this.MinWindowsVersion = minWindowsVersion;
        this.MaxWindowsVersion = maxWindowsVersion;
    }

    /// <summary>
    /// An update entry; kb is "KB" and the update's number.
    /// </summary>
    public ActionObject(string kb) {
        this.Feature = WPAntiSpy.Feature.TelemetryUpdates;
        this.Name = kb;
        this.Category = CategoryType.updates;
    }

    public WPAntiSpy.Feature Feature { get; }
    public string Name { get; }
    public CategoryType Category { get; }
    // Build numbers; 0 means no bound, MaxWindowsVersion is exclusive.
    public int MinWindowsVersion { get; }
    public int MaxWindowsVersion { get; }
    public States RecommendedState { get; } = States.On;
    public bool DefaultWindowsState { get; } = false;

    public States CurrentState {
        get {
            if (this.Category == CategoryType.updates) {
                return this.updateStatus == WPState.StatusType.done ? States.On : this.updateStatus == WPState.StatusType.wrongpos ? States.Off : States.NotSet;
            }

            try {
                using RegistryKey? key = RegistryKey.OpenBaseKey(this.hive, RegistryView.Default).OpenSubKey(this.key);
                object? value = key?.GetValue(this.valueName);
                return value == null ? States.Default : value.Equals(this.protectiveValue) ? States.On : States.Off;
            }
            catch (Exception x) when (isAccessError(x)) {
                return States.NotSet;
            }
        }
    }

    public WPState IsSet() {
        if (this.Category == CategoryType.updates) {
            return new WPState(this.updateStatus);
        }

        States state = this.CurrentState;
        return new WPState(state == States.On ? WPState.StatusType.done : state == States.NotSet ? WPState.StatusType.notset : WPState.StatusType.wrongpos);
    }

    /// <summary>
    /// Writes the protective value, or uninstalls the update.
    /// </summary>
    public WPState SetOn() {
        if (!this.isForThisBuild()) {
            return new WPState(WPState.StatusType.noWindowsVersion);
        }
        if (this.Category == CategoryType.updates) {
            return this.uninstall();
        }

        try {
            using RegistryKey key = RegistryKey.OpenBaseKey(this.hive, RegistryView.Default).CreateSubKey(this.key);
            key.SetValue(this.valueName, this.protectiveValue, RegistryValueKind.DWord);
        }
        catch (Exception x) when (isAccessError(x)) {
            return new WPState(WPState.StatusType.notset);
        }
        return this.IsSet();
    }

    /// <summary>
    /// Deletes the value, so Windows' default applies again; an update is not put back from here.
    /// </summary>
    public WPState SetOff() {
        if (!this.isForThisBuild()) {
            return new WPState(WPState.StatusType.noWindowsVersion);
        }
        if (this.Category == CategoryType.updates) {
            return new WPState(WPState.StatusType.notset);
        }

        try {
            using RegistryKey? key = RegistryKey.OpenBaseKey(this.hive, RegistryView.Default).OpenSubKey(this.key, true);
            key?.DeleteValue(this.valueName, false);
        }
        catch (Exception x) when (isAccessError(x)) {
            return new WPState(WPState.StatusType.notset);
        }
        return this.IsSet();
    }

    /// <summary>
    /// Takes the outcome of WPAntiSpy's scan: the names of the installed packages, or null when
    /// the scan failed.
    /// </summary>
    internal void scanDone(string[]? packageNames) {
        if (packageNames == null) {
            this.updateStatus = WPState.StatusType.notset;
        }
        else {
            // The registry ignores case, so the names are compared without it.
            bool installed = packageNames.Any(name => name.IndexOf("for_" + this.Name + "~", StringComparison.OrdinalIgnoreCase) >= 0);
            this.updateStatus = installed ? WPState.StatusType.wrongpos : WPState.StatusType.done;
        }
    }

    internal static bool isAccessError(Exception x) => x is UnauthorizedAccessException || x is SecurityException || x is IOException;

    private bool isForThisBuild() => (this.MinWindowsVersion == 0 || OSVersionInfo.BuildVersion >= this.MinWindowsVersion) && (this.MaxWindowsVersion == 0 || OSVersionInfo.BuildVersion < this.MaxWindowsVersion);

    private WPState uninstall() {
        try {
            using Process process = Process.Start(new ProcessStartInfo("wusa.exe", "/uninstall /kb:" + this.Name.Substring(2) + " /quiet /norestart") { UseShellExecute = false });
            process.WaitForExit();
            if (process.ExitCode == 0 || process.ExitCode == 3010) {
                this.updateStatus = WPState.StatusType.restart;
                return new WPState(WPState.StatusType.restart);
            }
        }
        catch (Win32Exception) {
            // wusa.exe can't be started here.
        }
        return new WPState(WPState.StatusType.notset);
    }

    public enum CategoryType { privacy, apps, updates }

    public enum States { None, On, Off, Default, NotSet }
}
