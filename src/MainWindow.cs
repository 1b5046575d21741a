/*
 * Builds the main privacy view: a list of on/off switches, one per action supported on this
 * Windows build, grouped into category cards, plus a score of how many default-recommended actions
 * are applied. Loading creates the WPAntiSpy instance, wires the title-bar buttons and starts a
 * background reload of the list, which runs again once InitializationDone is raised. The settings
 * view, one-click screen and message boxes each disable the window, and a background thread polls
 * their Visibility through the Dispatcher before enabling it again. Picking a preset turns actions
 * on or off to match it, then reloads the list and recomputes the score. Closing stores the
 * features that are done or unknown in settings.
 */
namespace Windows10Privacy;

using AbCommons.Helper;
using AbCommons.Models;
using AbDefault;
using AbDefault.Helper;
using AbDefault.Model.Pricing.Remote.Enums;
using AbDefault.Model.TipScreen;
using AbDefault.View.Controls.TipScreen;
using Controls;
using Resources.Images;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Views;
using WinPrivacyFixLibrary;

public partial class MainWindow {
    /// <summary>
    /// Created in UserControl_Loaded. closeForm, reloadFeatureList, checkPercent and the preset
    /// handler use it without a null check, so they rely on Loaded having run first.
    /// </summary>
    private WPAntiSpy? winAntiSpy;
    /// <summary>
    /// Used only by the showRestartAppDialog handler. Nothing in this class assigns it, so it must
    /// be set before that handler runs or the call throws a NullReferenceException.
    /// </summary>
    public static MainWindow? thisInstance;
    /// <summary>
    /// Serializes the reloadFeatureList threads. A forced reload waits for the lock. A non-forced
    /// one is dropped when another reload holds it.
    /// </summary>
    private readonly object reloadLock = new();

    public MainWindow() => this.InitializeComponent();

    /// <summary>
    /// Rebuilds activatedFeatures from the live statuses. Clearing the set first drops features
    /// that are no longer applied. A status of done or unknown counts as activated. Each IsSet
    /// failure is logged and skipped, so one failing action doesn't stop the save. Settings are
    /// saved before the window closes.
    /// </summary>
    private void closeForm() {
        if (App.Settings.activatedFeatures == null) {
            App.Settings.activatedFeatures = new HashSet<WPAntiSpy.Feature>();
        }
        App.Settings.activatedFeatures.Clear();

        foreach (ActionObject item in this.winAntiSpy.ActionObjects) {
            try {
                WPState.StatusType isSet = item.IsSet().status;
                if (isSet == WPState.StatusType.done || isSet == WPState.StatusType.unknown) {
                    App.Settings.activatedFeatures.Add(item.Feature);
                }
            }
            catch (Exception x) {
                AbstractApplication.Log.Info("Couldnt read feature while trying to save list of features to settings", x);
            }
        }
        App.Settings.Save();
        this.Close();
    }

    /// <summary>
    /// Everything runs inside one try. Any failure here, including WPAntiSpy construction, shows
    /// the localized "firewall" message, logs the error and shuts the application down.
    /// </summary>
    private void UserControl_Loaded(object sender, RoutedEventArgs e) {
        try {
            this.circleControl.innerCircle.Fill = Models.AppSettings.nonChipColor;
            // Must come before the handlers and the reload below, because they all read
            // winAntiSpy.
            this.winAntiSpy = new WPAntiSpy();
            this.UpdateLayout();
            this.Show();
            // The close button goes through closeForm, so the feature list is saved before the
            // window closes.
            this.TitleBar.Closeb.Click += (o, args) => {
                this.closeForm();
            };
            this.TitleBar.Minimizeb.Click += (o, args) => {
                this.WindowState = WindowState.Minimized;
            };
            this.TitleBar.Settingsb.Click += (o, args) => {
                // The window is disabled before the settings view appears, so the main list can't
                // be used underneath it.
                this.disable();
                this.settings.Visibility = Visibility.Visible;
                // Polls every millisecond, reading Visibility through the Dispatcher, until the
                // settings view hides itself, then re-enables the main view on the UI thread.
                Thread t = new(() => {
                    while (this.Dispatcher.Invoke(() => this.settings.Visibility) == Visibility.Visible) {
                        Thread.Sleep(1);
                    }

                    this.Dispatcher.Invoke(() => { this.enable(); });
                });
                // As a background thread, the poller doesn't keep the process alive after the
                // window closes.
                t.IsBackground = true;
                App.tp.addThreadAndStart(t);
            };
            this.oneclickscreen.optionSelected += this.oneclickscreen_optionSelected;

            // checkPercent overwrites this value when a reload finishes.
            this.circleControl.progressbar.Percentage = 65;
            // Initial non-forced reload; the reload after InitializationDone repeats it with
            // animations disabled, forced so that it waits for the initial one instead of being
            // skipped.
            this.reloadFeatureList(false, false);
            // The handler runs on whatever thread raises the event. reloadFeatureList only queues
            // a thread, so the caller's thread doesn't matter.
            this.winAntiSpy.InitializationDone += (o, args) => { this.reloadFeatureList(true, true); };

            // showOneClickScreen sets this flag when the screen opens, so the screen opens
            // automatically only until the settings are next saved with the flag set.
            if (!App.Settings.oneclikwasshown) {
                this.showOneClickScreen();
            }

            this.circleControl.Visibility = Visibility.Visible;

            AbstractApplication.Language.LanguageChanged += Language_LanguageChanged;
        }
        catch (Exception x) {
            _ = System.Windows.MessageBox.Show(Helper.L.g("firewall"));
            try {
                AbstractApplication.Log.Error(x);
                Application.Current.Shutdown();
            }
            catch (Exception) {
                //Just Incase
            }
        }
    }

    /// <summary>
    /// Switch labels and tooltips are looked up with Helper.L.g when a switch is built, so a
    /// language change needs a rebuild. The rebuild is not forced and is skipped if another reload
    /// is running.
    /// </summary>
    private void Language_LanguageChanged(AbLanguage.Model.LanguageMeta newLanguage) {
        this.reloadFeatureList(false, true);
        // Refreshes the score text in the new language right away, before the queued reload
        // finishes.
        this.checkPercent();
    }

    /// <summary>
    /// Not modal. The window is disabled while the box is visible and enabled again once the box is
    /// hidden or collapsed. Each call opens its own box and its own polling thread.
    /// </summary>
    public void showMessageBox(string title, string description) {
        this.disable();
        Views.MessageBox mb = new(title, description);
        mb.Show();
        mb.Topmost = true;

        Thread t = new(() => {
            // This thread isn't the UI thread, so the poll reads mb.Visibility through the Dispatcher.
            while (mb != null && this.Dispatcher.Invoke(() => mb.Visibility) == Visibility.Visible) {
                Thread.Sleep(1);
            }

            this.Dispatcher.Invoke(() => { this.enable(); });
        });
        t.IsBackground = true;
        App.tp.addThreadAndStart(t);
    }

    /// <summary>
    /// Disables the window while the one-click screen is visible. When the screen hides itself, the
    /// polling thread enables the window again.
    /// </summary>
    private void showOneClickScreen() {
        this.disable();
        // A preset's warning may have hidden the screen's grid.
        this.oneclickscreenwindow.Visibility = Visibility.Visible;
        this.oneclickscreen.Visibility = Visibility.Visible;

        Thread t = new(() => {
            while (this.Dispatcher.Invoke(() => this.oneclickscreen.Visibility) == Visibility.Visible) {
                Thread.Sleep(1);
            }

            this.Dispatcher.Invoke(() => { this.enable(); });
        });
        t.IsBackground = true;
        App.tp.addThreadAndStart(t);

        // The flag is set when the screen is shown, not when an option is chosen. It persists only
        // when App.Settings.Save runs, for example in closeForm.
        App.Settings.oneclikwasshown = true;
    }

    /// <summary>
    /// Applies the chosen preset to the switches currently in the list, not to
    /// winAntiSpy.ActionObjects directly. Update actions and full-version switches are never
    /// touched, and only features in ParanoidFeatures can change. A listed feature in wrongpos
    /// state is switched on. An unlisted feature in done state is switched off. Example: feature F
    /// is in ParanoidFeatures but not in DefaultFeatures and is done; choosing the default option
    /// calls SetOff on F.
    /// </summary>
    private void oneclickscreen_optionSelected(object sender, RoutedEventArgs e) {
        // The cast assumes the screen raises AssistentEventArgs. Any other RoutedEventArgs throws
        // InvalidCastException.
        Views.AssistentEventArgs args = (Views.AssistentEventArgs)e;
        List<WPAntiSpy.Feature>? actionFeatures = null;
        switch (args.option) {
            case Views.AssistentEventArgs.Option.defaultOption:
                actionFeatures = this.winAntiSpy.DefaultFeatures;
                break;
            case Views.AssistentEventArgs.Option.advancedOption:
                actionFeatures = this.winAntiSpy.ParanoidFeatures;
                break;
            case Views.AssistentEventArgs.Option.standardOption:
                actionFeatures = this.winAntiSpy.WindowsDefault;
                break;
            // "none" changes no actions and only refreshes the score, so no reload or reboot
            // button follows.
            case Views.AssistentEventArgs.Option.none:
                this.checkPercent();
                return;
            // Any unlisted option falls back to the Windows default set, like standardOption.
            default:
                actionFeatures = this.winAntiSpy.WindowsDefault;
                break;
        }

        //Show message if restart is required
        bool showMsg = false;
        bool showRestartMsg = false;

        // Items are the Border cards built by getPanel. Each card's StackPanel holds a header
        // StackPanel and then the switches. The exact-type checks skip the header, and they would
        // also skip subclasses.
        foreach (object Item in this.lbx1.Items) {
            if (Item.GetType() == typeof(Border)) {
                foreach (UIElement control in ((StackPanel)((Border)Item).Child).Children) {
                    if (control.GetType() == typeof(SwitchButtonCTL)) {
                        SwitchButtonCTL btn = (SwitchButtonCTL)control;
                        if (btn.actionObject.Category != ActionObject.CategoryType.updates) {
                            WPState currentState = btn.actionObject.IsSet();
                            // A notset or restart status only raises a warning flag. The action
                            // itself is left unchanged.
                            if (currentState.status == WPState.StatusType.notset) {
                                showMsg = true;
                            }

                            if (currentState.status == WPState.StatusType.restart) {
                                showRestartMsg = true;
                            }

                            if (currentState.status != WPState.StatusType.restart && currentState.status != WPState.StatusType.notset) {
                                bool shouldActionFeatureset = false;
                                // The loop breaks at the first ParanoidFeatures match, so each
                                // switch is acted on at most once.
                                foreach (WPAntiSpy.Feature feature in this.winAntiSpy.ParanoidFeatures) {
                                    if (!btn.isFullVersionFeature && btn.actionObject.Feature == feature) {
                                        shouldActionFeatureset = false;
                                        // shouldActionFeatureset ends true when the feature is in
                                        // the chosen preset. Only wrongpos actions are switched
                                        // on. Actions already done stay as they are.
                                        foreach (WPAntiSpy.Feature actionFeature in actionFeatures) {
                                            if (actionFeature == feature) {
                                                shouldActionFeatureset = true;

                                                if (currentState.status == WPState.StatusType.wrongpos) {
                                                    WPState actionState = btn.actionObject.SetOn();
                                                    if (actionState.status == WPState.StatusType.notset) {
                                                        showMsg = true;
                                                    }

                                                    if (actionState.status == WPState.StatusType.restart) {
                                                        showRestartMsg = true;
                                                    }

                                                    // Shown at once and separately from the combined
                                                    // warning after the loop, so one preset can open
                                                    // more than one box.
                                                    if (actionState.status == WPState.StatusType.noWindowsVersion) {
                                                        this.oneclickscreenwindow.Visibility = Visibility.Hidden;
                                                        this.showMessageBox(Helper.L.g("FeatureWarning"), Helper.L.g("restartappToolTip"));
                                                    }
                                                }
                                            }
                                        }

                                        // Only done actions are switched off. Unknown or wrongpos
                                        // actions that aren't in the preset stay as they are.
                                        if (!shouldActionFeatureset && currentState.status == WPState.StatusType.done) {
                                            WPState actionState = btn.actionObject.SetOff();
                                            if (actionState.status == WPState.StatusType.notset) {
                                                showMsg = true;
                                            }

                                            if (actionState.status == WPState.StatusType.restart) {
                                                showRestartMsg = true;
                                            }
                                        }

                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // One combined warning covers every notset or restart status met during the loop.
        if (showRestartMsg || showMsg) {
            this.oneclickscreenwindow.Visibility = Visibility.Hidden;
            this.showMessageBox(Helper.L.g("FeatureWarning"), Helper.L.g("FeatureWarningDescription"));
        }

        // Shown after every applied preset, even if no action changed.
        this.btnReboot.Visibility = Visibility.Visible;
        // Forced, so this waits for any running reload and then rebuilds with the new states.
        this.reloadFeatureList(true, true);
    }

    /// <summary>
    /// Runs on a thread queued through App.tp. It clears lbx1 and walks the categories. Each switch
    /// is built on the UI thread through Dispatcher.Invoke, but IsSet runs on the worker thread
    /// first. The score is recomputed at the end.
    /// </summary>
    private void reloadFeatureList(bool forceenter = false, bool disableanimations = true) => App.tp.addThreadAndStart(new Thread(() => {
        bool gotLock = false;
        try {
            if (forceenter) {
                Monitor.Enter(this.reloadLock);
                gotLock = true;
            }
            else {
                // TryEnter with no timeout returns false immediately when another reload holds the
                // lock, and the whole rebuild is then skipped.
                gotLock = Monitor.TryEnter(this.reloadLock);
            }

            if (gotLock) {
                // Invoke is synchronous, so the list is empty before any card is added.
                Application.Current.Dispatcher.Invoke(() => { this.lbx1.Items.Clear(); });

                // Cards appear in the declaration order of CategoryType.
                foreach (ActionObject.CategoryType category in Enum.GetValues(typeof(ActionObject.CategoryType))) {
                    try {
                        // The card is created whenever any action has this category, before the
                        // version filter runs. A category whose actions all fall outside this
                        // build gets a header with no switches.
                        bool foundActionObjects = false;
                        foreach (ActionObject ao in this.winAntiSpy.ActionObjects) {
                            if (ao.Category == category) {
                                foundActionObjects = true;
                                break;
                            }
                        }

                        if (foundActionObjects) {
                            StackPanel? sp = null;
                            // Invoke blocks until getPanel returns, so sp is set before the loop
                            // below uses it.
                            Application.Current.Dispatcher.Invoke(() => { sp = this.getPanel(category.ToString()); });

                            foreach (ActionObject actionObject in this.winAntiSpy.ActionObjects) {
                                // A value of 0 means no bound. MaxWindowsVersion is exclusive and
                                // MinWindowsVersion is inclusive. Example: on build 22000, an
                                // action with Max 22000 is hidden and one with Min 22000 is shown.
                                if (actionObject.MaxWindowsVersion == 0 || OSVersionInfo.BuildVersion < actionObject.MaxWindowsVersion) {
                                    if (actionObject.MinWindowsVersion == 0 || OSVersionInfo.BuildVersion >= actionObject.MinWindowsVersion) {
                                        if (actionObject.Category == category) {
                                            SwitchButtonCTL? btn = null;
                                            // Read once on the worker thread and captured by the
                                            // UI closure, so the UI thread doesn't block on IsSet.
                                            WPState.StatusType actionObjectIsSetState = actionObject.IsSet().status;
                                            Application.Current.Dispatcher.Invoke(() => {
                                                btn = new SwitchButtonCTL(SwitchButtonCTL.CheckboxType.normal, actionObject);
                                                if (actionObject.Category == ActionObject.CategoryType.updates) {
                                                    if (disableanimations) {
                                                        btn.setLoadingAnimation(false);
                                                    }
                                                    else {
                                                        btn.setLoadingAnimation(true);
                                                    }
                                                }
                                                try {
                                                    // Check state from CurrentState: On is checked and
                                                    // Off is unchecked. Default is checked when there is
                                                    // no recommendation or when Default is the
                                                    // recommendation. NotSet is checked only when NotSet
                                                    // is the recommendation. Any other state keeps the
                                                    // control's initial value.
                                                    if (actionObject.CurrentState == ActionObject.States.On) {
                                                        btn.setChecked(true);
                                                    }
                                                    else if (actionObject.CurrentState == ActionObject.States.Off) {
                                                        btn.setChecked(false);
                                                    }

                                                    if (actionObject.CurrentState == ActionObject.States.Default) {
                                                        if (actionObject.RecommendedState == ActionObject.States.None) {
                                                            btn.setChecked(true);
                                                        }
                                                        else if (actionObject.CurrentState == actionObject.RecommendedState) {
                                                            btn.setChecked(true);
                                                        }
                                                        else {
                                                            btn.setChecked(false);
                                                        }
                                                    }
                                                    else if (actionObject.CurrentState == ActionObject.States.NotSet) {
                                                        if (actionObject.RecommendedState == ActionObject.States.None) {
                                                            btn.setChecked(false);
                                                        }
                                                        else if (actionObject.CurrentState == actionObject.RecommendedState) {
                                                            btn.setChecked(true);
                                                        }
                                                        else {
                                                            btn.setChecked(false);
                                                        }
                                                    }

                                                    // An action whose status is notset is shown but
                                                    // can't be toggled.
                                                    if (actionObjectIsSetState == WPState.StatusType.notset) {
                                                        btn.IsEnabled = false;
                                                    }
                                                    else {
                                                        btn.IsEnabled = true;
                                                    }
                                                }
                                                catch (Exception ex) {
                                                    AbstractApplication.Log.Error("An error occured on checking a feature:", ex);
                                                }

                                                // Update actions are labelled by Name. All other
                                                // actions are labelled by the string form of
                                                // Feature.
                                                if (category == ActionObject.CategoryType.updates) {
                                                    btn.Text.Content = Helper.L.g(actionObject.Name);
                                                }
                                                else {
                                                    btn.Text.Content = Helper.L.g(actionObject.Feature.ToString());
                                                }

                                                // The tooltip stays visible for 60000 ms, that is 60
                                                // seconds.
                                                ToolTipService.SetShowDuration(btn, 60000);
                                                // Both conditions are required: the running build
                                                // and the action's minimum build must each be 22000
                                                // or higher. Such a switch is locked, and clicking
                                                // it shows the win11PFixPromotion panel.
                                                if (OSVersionInfo.BuildVersion >= 22000 && actionObject.MinWindowsVersion >= 22000) {
                                                    btn.donationFeatureClicked += (o, args) => {
                                                        Application.Current.Dispatcher.Invoke(() => {
                                                            this.win11PFixPromotion.Visibility = Visibility.Visible;
                                                        });
                                                    };
                                                    btn.mainElement.IsEnabled = false;
                                                    btn.isFullVersionFeature = true;
                                                }
                                                else if (AbstractApplication.AppInformation.Features.TipScreen && this.winAntiSpy.ForLiteVersionDisabled.Contains(actionObject.Feature)) {
                                                    btn.donationFeatureClicked += (o, args) => {
                                                        Application.Current.Dispatcher.Invoke(() => {
                                                            TipScreenParameter parameter = new();
                                                            parameter.AppInformation = AbstractApplication.AppInformation;
                                                            parameter.Price = AbstractApplication.AppInformation.Price;
                                                            parameter.Language = AbstractApplication.Language;
                                                            TipScreenWindow screen = new(parameter, null);

                                                            _ = screen.ShowDialog();
                                                        });
                                                    };
                                                    // isFullVersionFeature also makes
                                                    // oneclickscreen_optionSelected skip this switch.
                                                    btn.isFullVersionFeature = true;
                                                    btn.mainElement.IsEnabled = false;
                                                }

                                                // Each toggle recomputes the score.
                                                btn.click += this.btn_click;
                                                btn.OnOffNeedsRestart += this.btn_OnOffNeedsRestart;
                                                btn.showFeatureWarning += (sender, e) => {
                                                    // The switch may raise these events from a non-UI
                                                    // thread. CheckAccess routes showMessageBox onto the
                                                    // UI thread when needed.
                                                    if (!this.Dispatcher.CheckAccess()) {
                                                        this.Dispatcher.Invoke(() => {
                                                            this.showMessageBox(Helper.L.g("FeatureWarning"), Helper.L.g("FeatureWarningDescription"));
                                                        });
                                                    }
                                                    else {
                                                        this.showMessageBox(Helper.L.g("FeatureWarning"), Helper.L.g("FeatureWarningDescription"));
                                                    }
                                                };
                                                btn.showRestartAppDialog += (sender, e) => {
                                                    if (!this.Dispatcher.CheckAccess()) {
                                                        this.Dispatcher.Invoke(() => {
                                                            // Uses the static thisInstance, which App assigns,
                                                            // rather than this.
                                                            thisInstance.showMessageBox(Helper.L.g("FeatureWarning"), Helper.L.g("reboot.restartappToolTip"));
                                                        });
                                                    }
                                                    else {
                                                        thisInstance.showMessageBox(Helper.L.g("FeatureWarning"), Helper.L.g("reboot.restartappToolTip"));
                                                    }
                                                };
                                                // The tooltip key is the Feature name followed by
                                                // ".desc".
                                                btn.OriginalToolTip = Helper.L.g(actionObject.Feature.ToString() + ".desc");
                                                // Features in ParanoidFeatures get an extra
                                                // recommendation line.
                                                if (this.winAntiSpy.ParanoidFeatures.Contains(btn.actionObject.Feature)) {
                                                    btn.Recommendation += "\r\n" + Helper.L.g("descr.recommendation");
                                                }

                                                // For actions whose DefaultWindowsState is true, the
                                                // switch is treated as checked unless the status is
                                                // done or wrownotset. For the other actions it is
                                                // treated as checked only when the status is done or
                                                // unknown. Example: DefaultWindowsState false with
                                                // status wrongpos gives false.
                                                bool isDestChecked = true;
                                                if (actionObject.DefaultWindowsState) {
                                                    if (actionObjectIsSetState == WPState.StatusType.done || actionObjectIsSetState == WPState.StatusType.wrownotset) {
                                                        isDestChecked = false;
                                                    }
                                                    else {
                                                        isDestChecked = true;
                                                    }
                                                }
                                                else {
                                                    if (actionObjectIsSetState == WPState.StatusType.done || actionObjectIsSetState == WPState.StatusType.unknown) {
                                                        isDestChecked = true;
                                                    }
                                                    else {
                                                        isDestChecked = false;
                                                    }
                                                }

                                                btn.setTextsAndToolTipsByStates(isDestChecked);

                                                // sp is the card stack returned by getPanel for this
                                                // category.
                                                sp.Children.Add(btn);
                                            });
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex) {
                        // The catch is per category, so a failure stops only the current card.
                        // That card may stay partly filled, and later categories are still built.
                        AbstractApplication.Log.Error("An error occured:", ex);
                    }
                }

                // checkPercent sets control properties, so it must run on the UI thread.
                Application.Current.Dispatcher.Invoke(() => {
                    this.checkPercent();
                });
            }
        }
        catch (Exception ex) {
            AbstractApplication.Log.Error("An error occured:", ex);
        }
        finally {
            // Released on every path, so an exception after entering doesn't leave reloadLock held.
            if (gotLock) {
                Monitor.Exit(this.reloadLock);
            }
        }
    }));

    private void btn_click(object? sender, RoutedEventArgs e) => this.checkPercent();

    /// <summary>
    /// Score = share of DefaultFeatures applicable to this build whose status is done. Example: 7
    /// of 10 done gives 100/10*7 = 70%. As in the list, MaxWindowsVersion is exclusive.
    /// </summary>
    private void checkPercent() {
        double foundFeatures = 0;
        double totalFeatures = 0;

        // Matches each action against DefaultFeatures. The break counts an action at most once,
        // but two actions sharing a Feature are both counted.
        foreach (ActionObject aobj in this.winAntiSpy.ActionObjects) {
            foreach (WPAntiSpy.Feature feature in this.winAntiSpy.DefaultFeatures) {
                if (aobj.Feature.Equals(feature)) {
                    // The four alternatives amount to (Max == 0 or build < Max) and (Min == 0 or
                    // build >= Min), the same filter reloadFeatureList uses.
                    if (aobj.MaxWindowsVersion != 0 && OSVersionInfo.BuildVersion < aobj.MaxWindowsVersion && aobj.MinWindowsVersion != 0 && OSVersionInfo.BuildVersion >= aobj.MinWindowsVersion ||
                        aobj.MinWindowsVersion == 0 && aobj.MaxWindowsVersion == 0 ||
                        aobj.MaxWindowsVersion != 0 && OSVersionInfo.BuildVersion < aobj.MaxWindowsVersion && aobj.MinWindowsVersion == 0 ||
                        aobj.MinWindowsVersion != 0 && OSVersionInfo.BuildVersion >= aobj.MinWindowsVersion && aobj.MaxWindowsVersion == 0) {
                        if (aobj.IsSet().status == WPState.StatusType.done) {
                            foundFeatures++;
                        }

                        totalFeatures++;
                    }

                    break;
                }
            }
        }

        // When no default feature applies, totalFeatures is 0, 100 / totalFeatures is infinity
        // and percent becomes NaN (0 found) rather than throwing.
        double percent = Math.Round(100 / totalFeatures * foundFeatures);

        // NaN is displayed as "NaN%".
        this.circleControl.progressbar.Percentage = percent;
        this.circleControl.lblPercent.Content = percent.ToString() + "%";

        // Because of rounding, 99.6 becomes 100 and takes the complete branch. NaN < 100 is false,
        // so NaN also shows percentDescription3.
        if (percent < 100) {
            this.txtPercentDescription.Text = Helper.L.g("percentDescription1") + " " + percent.ToString() + " % " + Helper.L.g("percentDescription2");
        }
        else {
            this.txtPercentDescription.Text = Helper.L.g("percentDescription3");
        }
    }

    private void btn_OnOffNeedsRestart(object? sender, RoutedEventArgs e) => this.btnReboot.Visibility = Visibility.Visible;

    /// <summary>
    /// Must run on the UI thread because it creates WPF elements. It appends the card to lbx1 as a
    /// side effect and returns the inner stack, whose first child is the header and whose later
    /// children are the switches.
    /// </summary>
    private StackPanel getPanel(string? categoryName) {
        Border categoryCard = new();
        categoryCard.BorderBrush = Brushes.White;
        categoryCard.BorderThickness = new Thickness(0);
        categoryCard.Background = Brushes.White;
        categoryCard.CornerRadius = new CornerRadius(10, 10, 10, 10);
        categoryCard.Padding = new Thickness(5);
        categoryCard.Margin = new Thickness(0, 0, 0, 10);

        StackPanel stack = new();
        stack.Orientation = Orientation.Vertical;

        StackPanel sep = new();
        sep.Background = Brushes.White;
        sep.Margin = new Thickness(0, 0, 0, 0);
        sep.Orientation = Orientation.Horizontal;

        Windows icon = new();
        icon.Width = 34;
        icon.Height = 30;
        _ = sep.Children.Add(icon);

        // The header shows the raw CategoryType name passed in, not a localized text.
        Label sepName = new() {
            FontFamily = new FontFamily("Segoe UI"),
            FontWeight = FontWeights.Bold,
            FontSize = 18,
            Content = categoryName
        };
        _ = sep.Children.Add(sepName);

        _ = stack.Children.Add(sep);

        categoryCard.Child = stack;

        _ = this.lbx1.Items.Add(categoryCard);

        return stack;
    }

    private void Window_Closing(object? sender, CancelEventArgs e) {
    }

    /// <summary>
    /// Subtracting Delta moves the view down when the wheel turns toward the user, one pixel per
    /// Delta unit. Setting Handled stops the inner list from scrolling a second time.
    /// </summary>
    private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e) {
        ScrollViewer scv = (ScrollViewer)sender;
        scv.ScrollToVerticalOffset(scv.VerticalOffset - e.Delta);
        e.Handled = true;
    }

    /// <summary>
    /// Calls are not counted. The first overlay to close enables the window even if another overlay
    /// is still visible.
    /// </summary>
    private void disable() {
        this.mainwindow.IsEnabled = false;
        this.mainwindow.Background = Brushes.Gray;
        this.mainwindow.Opacity = 0.5;
    }

    private void enable() {
        this.mainwindow.IsEnabled = true;
        this.mainwindow.Background = Brushes.Transparent;
        this.mainwindow.Opacity = 1;
    }

    private void btnOptimize_Click(object sender, RoutedEventArgs e) {
        try {
            this.showOneClickScreen();
        }
        catch (Exception x) {
            AbstractApplication.Log.Error("An error occured on showing oneclickscreen:", x);
        }
    }

    private void btnRestart_Click(object sender, RoutedEventArgs e) {
        try {
            // Starts the Windows shutdown command: a forced restart (/f /r) after a 20-second
            // delay (/t 20). Only the launch is guarded. The command's own result isn't checked.
            _ = Process.Start("shutdown", "/f /r /t 20");
        }
        catch (Exception x) {
            AbstractApplication.Log.Error("An error occured on shutting down command:", x);
        }
    }

    private void CloseW11PFixPromotion_Click(object sender, RoutedEventArgs e) => this.win11PFixPromotion.Visibility = Visibility.Hidden;

    /// <summary>
    /// Opens the offer URL built from the given app information, then hides the promotion panel.
    /// The panel is closed by calling its click handler with null arguments, which that handler
    /// doesn't read.
    /// </summary>
    private void BuyW11PrivacyFix_Click(object sender, RoutedEventArgs e) {
        _ = InternetHelper.OpenUrl(DiscountAndUrlHelper.GetOfferUrl(new AppInformation {
            AppId = 147,
            AppName = "Win11PrivacyFix",
            PromoTag = "WEP-W"
        }, Dialog.ClickDialog, -1));
        this.CloseW11PFixPromotion_Click(null, null);
    }
}
