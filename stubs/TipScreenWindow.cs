// Plain stand-in for the outside application framework's tip/purchase dialog: it says that the
// function belongs to the full version, with the price. It unlocks nothing.
namespace AbDefault.View.Controls.TipScreen;

using AbDefault.Model.TipScreen;
using System.Windows;
using System.Windows.Controls;

public class TipScreenWindow : Window {
    public TipScreenWindow(TipScreenParameter parameter, Window? owner) {
        this.Owner = owner;
        this.Title = parameter.AppInformation.AppName;
        this.SizeToContent = SizeToContent.WidthAndHeight;
        Button close = new() { Content = "Close", Margin = new Thickness(0, 10, 0, 0) };
        close.Click += (sender, e) => this.Close();
        StackPanel panel = new() { Margin = new Thickness(15) };
        panel.Children.Add(new TextBlock { Text = "This function belongs to the full version." });
        panel.Children.Add(new TextBlock { Text = "Price: " + parameter.Price });
        panel.Children.Add(close);
        this.Content = panel;
    }
}
