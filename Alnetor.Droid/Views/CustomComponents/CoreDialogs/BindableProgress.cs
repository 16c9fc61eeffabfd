/*
 * Keeps at most one non-cancelable progress dialog per instance. SetMessage stores the text and
 * also pushes it to a dialog already on screen. Show builds the dialog with the stored text in its
 * arguments. Hide dismisses it and clears the field, so the next Show builds a fresh one.
 */
using Android.OS;
using Android.Support.V4.App;
using Alnetor.Droid.Views.UiComponents;

namespace Alnetor.Droid.Views.CustomComponents.CoreDialogs
{
    /// <summary>
    /// A progress overlay with a message, shown as a CustomProgressDialog without a button that
    /// the user cannot cancel.
    /// </summary>
    public class BindableProgress
    {
        private const string FragmentTag = "BindableProgressTag";
        private readonly FragmentActivity _activity;
        private CustomProgressDialog _dialog;
        private string _message;

        public BindableProgress(FragmentActivity activity)
        {
            _activity = activity;
        }

        public void SetMessage(string message)
        {
            _message = message;
            _dialog?.UpdateMessage(message);
        }

        public void Show()
        {
            // A second Show while the dialog is up does nothing, so repeated calls never stack
            // dialogs.
            if (_dialog != null)
            {
                return;
            }
            _dialog = new CustomProgressDialog { Cancelable = false };
            var arguments = new Bundle();
            arguments.PutString(CustomProgressDialog.MessageKey, _message);
            _dialog.Arguments = arguments;
            _dialog.Show(_activity.SupportFragmentManager.BeginTransaction(), FragmentTag);
        }

        public void Hide()
        {
            _dialog?.Dismiss();
            _dialog = null;
        }
    }
}
