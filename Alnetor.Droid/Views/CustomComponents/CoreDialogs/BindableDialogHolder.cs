using System;
using Android.Support.V4.App;
using Alnetor.Core.Enums;
using Alnetor.Core.UiTemplates;
using Alnetor.Core.UiTemplates.Alert;
using Alnetor.Core.UiTemplates.ProgressOverlay;
using Alnetor.Droid.Views.UiComponents;

namespace Alnetor.Droid.Views.CustomComponents.CoreDialogs
{
    /// <summary>
    /// Shows the view model's ICoreDialogs state: bind Dialogs to the view model's CoreDialogs.
    /// An alert with buttons (at most three: positive, negative, neutral) reports the index of the
    /// tapped one; an alert without buttons closes itself after a few seconds and then reports 0. A progress state shows or hides the progress overlay.
    /// </summary>
    public class BindableDialogHolder
    {
        private ICoreDialogs _dialogs;
        private Android.App.AlertDialog _alert;
        private BindableProgress _progress;

        public BindableDialogHolder(FragmentActivity activity)
        {
            DialogConfiguration = new DialogConfiguration { DialogContext = activity };
        }

        public DialogConfiguration DialogConfiguration { get; private set; }

        /// <summary>
        /// When set, an open alert stays when the view model moves on to a state that is not an
        /// alert (a shown progress overlay, or none); it then closes only through its buttons or a hidden
        /// alert state.
        /// </summary>
        public bool PreventAlertReset { get; set; }

        public ICoreDialogs Dialogs
        {
            get { return _dialogs; }
            set
            {
                _dialogs = value;
                // View models hand over new states from background work too, so the dialogs are
                // shown on the UI thread.
                DialogConfiguration.DialogContext.RunOnUiThread(() => Show(value));
            }
        }

        private void Show(ICoreDialogs dialogs)
        {
            var isAlert = dialogs?.TypeOfDialog == DialogType.AlertDialog;
            if (isAlert && dialogs.AlertDialog.Visible)
            {
                ShowAlert(dialogs.AlertDialog);
            }
            // a hidden progress state only takes the progress away: an alert that took its place stays
            else if (isAlert || !PreventAlertReset && dialogs?.ProgressDialog?.ProgressVisible != false)
            {
                CloseAlert();
            }

            if (dialogs?.TypeOfDialog == DialogType.ProgressDialog)
            {
                ShowProgress(dialogs.ProgressDialog);
            }
        }

        private void ShowAlert(IAlertDialog alertDialog)
        {
            // the alert is the view model's new dialog state: it takes the progress overlay's place
            _progress?.Hide();
            CloseAlert();
            var context = DialogConfiguration.DialogContext;
            var buttons = alertDialog.AlertButtons ?? new string[0];
            if (buttons.Length == 0)
            {
                // A blank line separates the title's two values (e.g. latitude and longitude).
                var messages = alertDialog.AlertText.Split(new[] { "\n\n" }, StringSplitOptions.None);
                new DismissableAlert(context, alertDialog.AlertTitle, messages, true,
                    () => alertDialog.ButtonClickedCallback?.Invoke(0)).Show();
                return;
            }

            _alert = new Android.App.AlertDialog.Builder(context).Create();
            if (!string.IsNullOrEmpty(alertDialog.AlertTitle))
            {
                _alert.SetTitle(alertDialog.AlertTitle);
            }
            _alert.SetMessage(alertDialog.AlertText);
            for (var i = 0; i < buttons.Length; i++)
            {
                // Buttons -1, -2 and -3 are Android's positive, negative and neutral buttons.
                var index = i;
                _alert.SetButton(-1 - i, buttons[i], (s, e) => ButtonClicked(alertDialog, index));
            }
            _alert.Show();
        }

        private void ButtonClicked(IAlertDialog alertDialog, int index)
        {
            CloseAlert();
            alertDialog.ButtonClickedCallback?.Invoke(index);
        }

        private void CloseAlert()
        {
            _alert?.Dismiss();
            _alert = null;
        }

        private void ShowProgress(IProgressDialog progressDialog)
        {
            _progress = _progress ?? new BindableProgress(DialogConfiguration.DialogContext);
            if (progressDialog.ProgressVisible)
            {
                _progress.SetMessage(progressDialog.ProgressText);
                _progress.Show();
            }
            else
            {
                _progress.Hide();
                progressDialog.ProgressHiddenCallback?.Invoke();
            }
        }
    }

    /// <summary>
    /// Where the holder shows its dialogs.
    /// </summary>
    public class DialogConfiguration
    {
        public FragmentActivity DialogContext { get; set; }
    }
}
