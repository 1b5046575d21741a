namespace Windows10Privacy.Models;

using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Windows.Media;
using WinPrivacyFixLibrary;

/// <summary>
/// The user's settings, kept as JSON in the application-data folder under Windows10Privacy.
/// </summary>
public class AppSettings {
    private static readonly string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Windows10Privacy", "settings.json");

    // The score circle's inner fill.
    public static Brush nonChipColor = Brushes.WhiteSmoke;

    public HashSet<WPAntiSpy.Feature>? activatedFeatures { get; set; }
    public bool oneclikwasshown { get; set; }

    /// <summary>
    /// The saved settings; the defaults when there is no file yet.
    /// </summary>
    public static AppSettings Load() => File.Exists(file) ? JsonSerializer.Deserialize<AppSettings>(File.ReadAllText(file))! : new AppSettings();

    public void Save() {
        Directory.CreateDirectory(Path.GetDirectoryName(file)!);
        File.WriteAllText(file, JsonSerializer.Serialize(this));
    }
}
