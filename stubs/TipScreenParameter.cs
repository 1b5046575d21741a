// Stand-in for the outside application framework's tip screen parameters.
namespace AbDefault.Model.TipScreen;

using AbCommons.Models;
using AbLanguage;

public class TipScreenParameter {
    public AppInformation AppInformation { get; set; } = new();
    public string Price { get; set; } = "";
    public LanguageManager? Language { get; set; }
}
