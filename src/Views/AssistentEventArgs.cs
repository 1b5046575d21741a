namespace Windows10Privacy.Views;

using System.Windows;

/// <summary>
/// The option chosen on the one-click screen.
/// </summary>
public class AssistentEventArgs : RoutedEventArgs {
    public Option option;

    public enum Option { none, defaultOption, advancedOption, standardOption }
}
