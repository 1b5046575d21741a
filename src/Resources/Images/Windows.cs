namespace Windows10Privacy.Resources.Images;

using System.Windows.Controls;

/// <summary>
/// The category icon: a blank placeholder for the missing art.
/// </summary>
public class Windows : Canvas {
}
