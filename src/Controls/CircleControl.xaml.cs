/*
 * Code-behind whose constructor only loads the control's markup.
 */
namespace Windows10Privacy.Controls;

public partial class CircleControl {
    public CircleControl() => this.InitializeComponent();
}
