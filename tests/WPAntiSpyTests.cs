/*
 * Tests the entries against this machine's real registry, so the update test needs write access to
 * the local-machine hive. Each test notes the keys and values it finds first and puts them back in
 * a finally block. The update test waits for the background scan through InitializationDone before
 * checking the states that scanDone set.
 */
namespace WinPrivacyFixLibrary.Tests;

using Microsoft.Win32;
using System.Linq;
using System.Threading;
using Xunit;

public class WPAntiSpyTests {
    private const string packages = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Component Based Servicing\Packages";

    [Fact]
    public void RegistryFeatureFollowsItsValue() {
        ActionObject advertisingId = find(new WPAntiSpy(), WPAntiSpy.Feature.AdvertisingId);
        const string path = @"Software\Microsoft\Windows\CurrentVersion\AdvertisingInfo";
        // Taken before anything is created, so cleanup can delete exactly the keys this test adds.
        string? created = firstMissing(Registry.CurrentUser, path);
        object? found = read(path);
        try {
            // Starts from an absent value: CurrentState is Default, which IsSet reports as
            // wrongpos.
            Registry.CurrentUser.CreateSubKey(path).DeleteValue("Enabled", false);
            Assert.Equal((WPState.StatusType.wrongpos, ActionObject.States.Default), (advertisingId.IsSet().status, advertisingId.CurrentState));

            // SetOn returns IsSet, so done here means the written 0 was read back.
            Assert.Equal(WPState.StatusType.done, advertisingId.SetOn().status);
            Assert.Equal((0, ActionObject.States.On), (read(path), advertisingId.CurrentState));

            // Any value other than the protective 0 counts as Off.
            Registry.SetValue(@"HKEY_CURRENT_USER\" + path, "Enabled", 1, RegistryValueKind.DWord);
            Assert.Equal((WPState.StatusType.wrongpos, ActionObject.States.Off), (advertisingId.IsSet().status, advertisingId.CurrentState));

            // SetOff deletes the value; the resulting Default is not protective, so it still
            // reports wrongpos.
            Assert.Equal(WPState.StatusType.wrongpos, advertisingId.SetOff().status);
            Assert.Equal((null, ActionObject.States.Default), (read(path), advertisingId.CurrentState));
        }
        finally {
            // Leaves the registry as it was found.
            if (created != null) {
                Registry.CurrentUser.DeleteSubKeyTree(created);
            }
            else if (found == null) {
                // The key existed without the value, so only the value is removed again.
                Registry.CurrentUser.CreateSubKey(path).DeleteValue("Enabled", false);
            }
            else {
                Registry.SetValue(@"HKEY_CURRENT_USER\" + path, "Enabled", found);
            }
        }
    }

    [Fact]
    public void FeatureOutsideThisBuildWritesNothing() {
        // Widgets needs build 22000 or later, Cortana a build below it.
        ActionObject outside = find(new WPAntiSpy(), OSVersionInfo.BuildVersion < 22000 ? WPAntiSpy.Feature.Widgets : WPAntiSpy.Feature.Cortana);
        ActionObject.States before = outside.CurrentState;

        Assert.Equal(WPState.StatusType.noWindowsVersion, outside.SetOn().status);
        Assert.Equal(WPState.StatusType.noWindowsVersion, outside.SetOff().status);
        // Neither call touched the registry.
        Assert.Equal(before, outside.CurrentState);
    }

    [Fact]
    public void UpdateEntryIsUnknownUntilTheScanHasEnded() {
        // Lower case: the registry ignores case.
        string package = packages + @"\Package_for_kb4023057~31bf3856ad364e35~amd64~~10.0.1.0";
        string? created = firstMissing(Registry.LocalMachine, package);
        Registry.LocalMachine.CreateSubKey(package).Dispose();
        try {
            WPAntiSpy winAntiSpy = new();
            ActionObject installed = winAntiSpy.ActionObjects.Single(ao => ao.Name == "KB4023057");
            ActionObject notInstalled = winAntiSpy.ActionObjects.Single(ao => ao.Name == "KB3068708");
            Assert.Equal(WPState.StatusType.unknown, installed.IsSet().status);

            using ManualResetEventSlim done = new();
            winAntiSpy.InitializationDone += (sender, e) => done.Set();
            // Waits up to 10 seconds for the scan thread.
            Assert.True(done.Wait(10000));
            Assert.Equal((WPState.StatusType.wrongpos, ActionObject.States.Off), (installed.IsSet().status, installed.CurrentState));
            // No package name holds KB3068708, so it counts as not installed, which is protective.
            Assert.Equal((WPState.StatusType.done, ActionObject.States.On), (notInstalled.IsSet().status, notInstalled.CurrentState));

            // MainWindow subscribes after constructing: a late handler is called at once.
            bool calledAtOnce = false;
            winAntiSpy.InitializationDone += (sender, e) => calledAtOnce = true;
            Assert.True(calledAtOnce);
        }
        finally {
            // Removes only what this test created.
            if (created != null) {
                Registry.LocalMachine.DeleteSubKeyTree(created);
            }
        }
    }

    [Fact]
    public void UpdateEntryIsNotsetWhereWusaCantStart() {
        // The first update entry in the list is KB4023057.
        ActionObject update = new WPAntiSpy().ActionObjects.First(ao => ao.Category == ActionObject.CategoryType.updates);

        // Without a started wusa.exe or with a nonzero exit code, uninstall ends in notset.
        Assert.Equal(WPState.StatusType.notset, update.SetOn().status);
        // SetOff of an update entry always returns notset.
        Assert.Equal(WPState.StatusType.notset, update.SetOff().status);
    }

    [Fact]
    public void PresetsAreWithinParanoidFeatures() {
        // The one-click preset walks ParanoidFeatures, so a feature outside it is never applied.
        WPAntiSpy winAntiSpy = new();

        // Empty means every preset feature also appears in ParanoidFeatures.
        Assert.Empty(winAntiSpy.DefaultFeatures.Concat(winAntiSpy.ForLiteVersionDisabled).Except(winAntiSpy.ParanoidFeatures));
    }

    private static ActionObject find(WPAntiSpy winAntiSpy, WPAntiSpy.Feature feature) => winAntiSpy.ActionObjects.Single(ao => ao.Feature == feature);

    // The outermost key of path that doesn't exist yet, so a test can remove all it created.
    private static string? firstMissing(RegistryKey root, string path) {
        // For a\b\c it tries a, a\b, then a\b\c and returns the first one that is missing, or null
        // when all exist.
        string[] parts = path.Split('\\');
        for (int i = 1; i <= parts.Length; i++) {
            string part = string.Join(@"\", parts.Take(i));
            using RegistryKey? key = root.OpenSubKey(part);
            if (key == null) {
                return part;
            }
        }
        return null;
    }

    private static object? read(string path) {
        using RegistryKey? key = Registry.CurrentUser.OpenSubKey(path);
        // Null when either the key or the value is absent.
        return key?.GetValue("Enabled");
    }
}
