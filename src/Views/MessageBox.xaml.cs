namespace Windows10Privacy.Views;

using System.ComponentModel;
using System.Windows;

/// <summary>
/// A message for the user; MainWindow stays disabled until the box is hidden.
/// </summary>
public partial class MessageBox {
    public MessageBox(string title, string description) {
        this.InitializeComponent();
        this.Title = title;
        this.description.Text = description;
    }

    private void OK_Click(object sender, RoutedEventArgs e) => this.Close();

    // Hidden however it is closed, so MainWindow's poll sees it go.
    private void Window_Closing(object? sender, CancelEventArgs e) => this.Hide();
}
