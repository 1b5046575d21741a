namespace Windows10Privacy.Views;

using AbDefault;
using AbLanguage.Model;
using System.Windows;

/// <summary>
/// The languages to choose from; a choice switches the language at once.
/// </summary>
public partial class SettingsView {
    public SettingsView() {
        this.InitializeComponent();
        this.languages.ItemsSource = AbstractApplication.Language.Languages;
        this.languages.SelectedItem = AbstractApplication.Language.Current;
        this.languages.SelectionChanged += (sender, e) => AbstractApplication.Language.SetLanguage((LanguageMeta)this.languages.SelectedItem);
    }

    private void Back_Click(object sender, RoutedEventArgs e) => this.Visibility = Visibility.Hidden;
}
