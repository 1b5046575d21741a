namespace Windows10Privacy.Controls;

using Helper;
using System.Windows;
using System.Windows.Input;
using WinPrivacyFixLibrary;

/// <summary>
/// A feature's row: its name, its on/off text and the switch that sets it.
/// </summary>
public partial class SwitchButtonCTL {
    public ActionObject actionObject;
    // A locked switch of the full version: its mainElement is disabled and a click on it raises
    // donationFeatureClicked.
    public bool isFullVersionFeature;
    public string OriginalToolTip = "";
    public string Recommendation = "";

    public SwitchButtonCTL(CheckboxType type, ActionObject actionObject) {
        this.InitializeComponent();
        this.actionObject = actionObject;
    }

    public event RoutedEventHandler? click, OnOffNeedsRestart, donationFeatureClicked, showFeatureWarning, showRestartAppDialog;

    public void setChecked(bool isChecked) => this.mainElement.IsChecked = isChecked;

    /// <summary>
    /// While on, an indeterminate progress stands in place of the switch.
    /// </summary>
    public void setLoadingAnimation(bool on) {
        this.loading.Visibility = on ? Visibility.Visible : Visibility.Collapsed;
        this.mainElement.Visibility = on ? Visibility.Collapsed : Visibility.Visible;
    }

    public void setTextsAndToolTipsByStates(bool isChecked) {
        this.ToolTip = this.OriginalToolTip + this.Recommendation;
        this.state.Content = L.g(isChecked ? "on" : "off");
    }

    /// <summary>
    /// Sets the feature on or off; where that can't be done here, the check is undone.
    /// </summary>
    private void mainElement_Click(object sender, RoutedEventArgs e) {
        bool isChecked = this.mainElement.IsChecked == true;
        WPState.StatusType status = (isChecked ? this.actionObject.SetOn() : this.actionObject.SetOff()).status;
        if (status == WPState.StatusType.restart) {
            this.OnOffNeedsRestart?.Invoke(this, e);
        }
        else if (status == WPState.StatusType.notset) {
            this.showFeatureWarning?.Invoke(this, e);
            this.setChecked(!isChecked);
        }
        else if (status == WPState.StatusType.noWindowsVersion) {
            this.showRestartAppDialog?.Invoke(this, e);
            this.setChecked(!isChecked);
        }

        this.setTextsAndToolTipsByStates(this.mainElement.IsChecked == true);
        this.click?.Invoke(this, e);
    }

    // A disabled mainElement gets no clicks; they reach this control instead.
    private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
        if (this.isFullVersionFeature) {
            this.donationFeatureClicked?.Invoke(this, e);
        }
    }

    public enum CheckboxType { normal }
}
