namespace WinPrivacyFixLibrary;

public class WPState {
    public StatusType status;

    public WPState(StatusType status) => this.status = status;

    /// <summary>
    /// done: the protective setting is in place; wrongpos: it is not; notset: it can't be read or
    /// written here; unknown: not known yet; restart: changed, takes effect after a restart;
    /// noWindowsVersion: not available on this build.
    /// </summary>
    public enum StatusType { done, wrongpos, wrownotset, notset, unknown, restart, noWindowsVersion }
}
