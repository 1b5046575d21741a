/*
 * Code-behind whose constructor only loads the title bar's markup.
 */
namespace Windows10Privacy.Controls;

public partial class TitleBar {
    public TitleBar() => this.InitializeComponent();
}
