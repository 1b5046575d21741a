// Stand-in for the outside application framework's language description.
namespace AbLanguage.Model;

public record LanguageMeta(string Code, string Name);
