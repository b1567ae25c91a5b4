/*
 * Declares an enum naming a web view dialog mode and a share dialog mode.
 */
namespace NativeDialogModes
{
    public enum eModes { WEBVIEW_DIALOG_MODE, FAST_APP_SWITCH_SHARE_DIALOG }
}
