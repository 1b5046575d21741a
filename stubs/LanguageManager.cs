// Stand-in for the outside application framework's language manager: the texts of Languages/<code>.json
// beside the program, key to text.
namespace AbLanguage;

using AbLanguage.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

public class LanguageManager {
    private static readonly string folder = Path.Combine(AppContext.BaseDirectory, "Languages");
    private Dictionary<string, string> texts;

    /// <summary>
    /// Starts in the system's UI language when its file exists, else in en.
    /// </summary>
    public LanguageManager() {
        this.Languages = Directory.GetFiles(folder, "*.json").Select(file => Path.GetFileNameWithoutExtension(file)).Select(code => new LanguageMeta(code, CultureInfo.GetCultureInfo(code).NativeName)).ToList();
        string system = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        this.Current = this.Languages.FirstOrDefault(language => language.Code == system) ?? this.Languages.First(language => language.Code == "en");
        this.texts = read(this.Current);
    }

    public event Action<LanguageMeta>? LanguageChanged;

    public List<LanguageMeta> Languages { get; }
    public LanguageMeta Current { get; private set; }

    public void SetLanguage(LanguageMeta language) {
        this.texts = read(language);
        this.Current = language;
        this.LanguageChanged?.Invoke(language);
    }

    /// <summary>
    /// The key's text in the current language; null when it has none.
    /// </summary>
    public string? Get(string key) => this.texts.TryGetValue(key, out string? text) ? text : null;

    private static Dictionary<string, string> read(LanguageMeta language) => JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path.Combine(folder, language.Code + ".json")))!;
}
