namespace Windows10Privacy.Helper;

using AbDefault;

public static class L {
    /// <summary>
    /// The key's text in the current language; the key itself when it has none.
    /// </summary>
    public static string g(string key) => AbstractApplication.Language.Get(key) ?? key;
}
