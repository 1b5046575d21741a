// Stand-in for the outside application framework's app information.
namespace AbCommons.Models;

public class AppInformation {
    public int AppId { get; set; }
    public string AppName { get; set; } = "";
    public string PromoTag { get; set; } = "";
    public string Price { get; set; } = "";
    public AppFeatures Features { get; } = new();
}

public class AppFeatures {
    // Set in the lite edition: the full version's features stay locked behind the tip screen.
    public bool TipScreen { get; set; }
}
