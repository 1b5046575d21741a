/*
 * Holds the fixed list of switchable entries and the preset feature lists, and finds out in the
 * background which listed updates are installed. The constructor starts a thread that reads the
 * subkey names under the servicing Packages key and hands them to every update entry through
 * scanDone. It then sets initialized and raises InitializationDone on that thread.
 * initializationLock guards the flag and the handler list together.
 */
namespace WinPrivacyFixLibrary;

using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

/// <summary>
/// The features with their presets. The constructor starts a background scan of the installed
/// updates; InitializationDone is raised once it has ended.
/// </summary>
public class WPAntiSpy {
    /// <summary>
    /// Ends in a backslash, so appending a subkey name such as DataCollection gives a full key
    /// path.
    /// </summary>
    private const string policies = @"SOFTWARE\Policies\Microsoft\Windows\";
    private readonly object initializationLock = new();
    private bool initialized;
    private EventHandler? initializationDone;

    public WPAntiSpy() {
        // ActionObjects is already filled here, since property initializers run before the
        // constructor body.
        Thread scan = new(() => {
            string[]? packageNames = null;
            try {
                using RegistryKey? packages = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Component Based Servicing\Packages");
                // A missing Packages key gives an empty array, so every update entry becomes done
                // (not installed); only an access error leaves null, which makes them notset.
                packageNames = packages?.GetSubKeyNames() ?? new string[0];
            }
            catch (Exception x) when (ActionObject.isAccessError(x)) {
                // Left null: the scan failed.
            }

            foreach (ActionObject update in this.ActionObjects.Where(ao => ao.Category == ActionObject.CategoryType.updates)) {
                update.scanDone(packageNames);
            }

            EventHandler? handlers;
            // The flag and the handler copy are taken under one lock, so each handler is called
            // once: by this thread if it was added before, or by its adder after.
            lock (this.initializationLock) {
                this.initialized = true;
                handlers = this.initializationDone;
            }
            // Invoked outside the lock and on this background thread, not on the UI thread.
            handlers?.Invoke(this, EventArgs.Empty);
        });
        // The thread does not keep the process alive if the app exits before the scan ends.
        scan.IsBackground = true;
        scan.Start();
    }

    /// <summary>
    /// Raised once the scan of the installed updates has ended; a handler added after that is
    /// called at once.
    /// </summary>
    public event EventHandler InitializationDone {
        add {
            lock (this.initializationLock) {
                if (!this.initialized) {
                    this.initializationDone += value;
                    return;
                }
            }
            // Called on the adding thread, outside the lock.
            value(this, EventArgs.Empty);
        }
        remove {
            lock (this.initializationLock) {
                this.initializationDone -= value;
            }
        }
    }

    /// <summary>
    /// Cortana's exclusive upper bound and Widgets' lower bound are both 22000, so on build 19045
    /// only Cortana applies and on 22631 only Widgets.
    /// </summary>
    public List<ActionObject> ActionObjects { get; } = new() {
        new(Feature.Telemetry, ActionObject.CategoryType.privacy, RegistryHive.LocalMachine, policies + "DataCollection", "AllowTelemetry", 0),
        new(Feature.AdvertisingId, ActionObject.CategoryType.privacy, RegistryHive.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\AdvertisingInfo", "Enabled", 0),
        new(Feature.ActivityHistory, ActionObject.CategoryType.privacy, RegistryHive.LocalMachine, policies + "System", "PublishUserActivities", 0),
        new(Feature.FeedbackRequests, ActionObject.CategoryType.privacy, RegistryHive.CurrentUser, @"Software\Microsoft\Siuf\Rules", "NumberOfSIUFInPeriod", 0),
        new(Feature.Cortana, ActionObject.CategoryType.apps, RegistryHive.LocalMachine, policies + "Windows Search", "AllowCortana", 0, maxWindowsVersion: 22000),
        new(Feature.AppLocation, ActionObject.CategoryType.apps, RegistryHive.LocalMachine, policies + "AppPrivacy", "LetAppsAccessLocation", 2),
        new(Feature.AppCamera, ActionObject.CategoryType.apps, RegistryHive.LocalMachine, policies + "AppPrivacy", "LetAppsAccessCamera", 2),
        new(Feature.Widgets, ActionObject.CategoryType.apps, RegistryHive.LocalMachine, @"SOFTWARE\Policies\Microsoft\Dsh", "AllowNewsAndInterests", 0, minWindowsVersion: 22000),
        new("KB4023057"),
        new("KB3068708"),
        new("KB3080149"),
    };

    public List<Feature> DefaultFeatures { get; } = new() { Feature.Telemetry, Feature.AdvertisingId, Feature.ActivityHistory, Feature.Cortana };

    /// <summary>
    /// Every Feature value, TelemetryUpdates included.
    /// </summary>
    public List<Feature> ParanoidFeatures { get; } = Enum.GetValues(typeof(Feature)).Cast<Feature>().ToList();

    // Windows' own defaults: no protection.
    public List<Feature> WindowsDefault { get; } = new();

    public List<Feature> ForLiteVersionDisabled { get; } = new() { Feature.AppLocation, Feature.AppCamera };

    public enum Feature { Telemetry, AdvertisingId, ActivityHistory, FeedbackRequests, Cortana, AppLocation, AppCamera, Widgets, TelemetryUpdates }
}
