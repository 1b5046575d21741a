namespace Windows10Privacy.Views;

using System;
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// The one-click presets; a choice hides the screen and raises optionSelected.
/// </summary>
public partial class OneClickScreen {
    public OneClickScreen() => this.InitializeComponent();

    public event RoutedEventHandler? optionSelected;

    // Each button's Tag names its option.
    private void Option_Click(object sender, RoutedEventArgs e) {
        this.Visibility = Visibility.Hidden;
        this.optionSelected?.Invoke(this, new AssistentEventArgs { option = Enum.Parse<AssistentEventArgs.Option>((string)((Button)sender).Tag) });
    }
}
