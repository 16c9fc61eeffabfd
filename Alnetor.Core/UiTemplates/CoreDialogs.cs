/*
 * Shows and hides a view model's alert and progress dialogs by replacing what the view model
 * exposes rather than changing it. Each call builds a new CoreDialogs that holds one dialog, marks
 * its kind in TypeOfDialog, and assigns it to the view model's CoreDialogs property. Alert,
 * ShowProgress and HideProgress throw when the view model does not implement
 * IViewModelsWithDialogs. Timed closing goes through the platform service's SetTimeOut, and its
 * callbacks act on the CoreDialogs object they captured.
 */
using System;
using MvvmCross.Core.ViewModels;
using Alnetor.Core.DataTransferObjects.Diaog;
using Alnetor.Core.Enums;
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services.PlatformFunctionality;
using Alnetor.Core.UiTemplates.Alert;
using Alnetor.Core.UiTemplates.ProgressOverlay;

namespace Alnetor.Core.UiTemplates
{
    internal class CoreDialogs : ICoreDialogs
    {
        private readonly MvxViewModel _viewModel;

        public DialogType TypeOfDialog { get; set; }

        public IAlertDialog AlertDialog { get; private set; }
        public IProgressDialog ProgressDialog { get; private set; }

        internal CoreDialogs(MvxViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        internal void Alert(string text, string[] buttons, Action<int> buttonClickedCallback)
        {
            // Shows an alert with an empty title and the default time interval.
            Alert("", text, buttons, buttonClickedCallback);
        }

        internal void Alert(string title, string text, string[] buttons, Action<int> buttonClickedCallback, long timeInterval = 5000)
        {
            var viewModelsWithDialogs = _viewModel as IViewModelsWithDialogs;

            if (viewModelsWithDialogs != null)
            {
                var dialogs = new CoreDialogs(_viewModel)
                {
                    AlertDialog = new AlertDialog
                    {
                        AlertTitle = title,
                        AlertText = text,
                        AlertButtons = buttons,
                        ButtonClickedCallback = buttonClickedCallback
                    },
                    TypeOfDialog = DialogType.AlertDialog
                };

                // Only on iOS, and only when there is no button to press, the alert closes itself
                // after timeInterval and reports index 0 to the callback.
                if ((buttons == null || buttons.Length == 0) && Ioc.Resolve<IPlatformFunctionalityService>().Platform == Platforms.iOS)
                {
                    Ioc.Resolve<IPlatformFunctionalityService>().SetTimeOut(() =>
                    {
                        dialogs.AlertDialog.Visible = false;
                        // The captured set is assigned again only while it is still the view
                        // model's current one, so a dialog shown later is not replaced.
                        if (ReferenceEquals(viewModelsWithDialogs.CoreDialogs, dialogs))
                        {
                            viewModelsWithDialogs.CoreDialogs = dialogs;
                        }

                        // Execute callback only if there's no button.
                        if (buttonClickedCallback != null)
                        {
                            buttonClickedCallback.Invoke(0);
                            buttonClickedCallback = null; // Avoid to call it again on button click event
                        }
                    }, timeInterval);
                }
                // Visible is set before the assignment so the view model receives the alert
                // already shown.
                dialogs.AlertDialog.Visible = true;
                viewModelsWithDialogs.CoreDialogs = dialogs;
            }
            else
            {
                throw new Exception("View model passed does not implement " + typeof(IViewModelsWithDialogs).FullName);
            }
        }

        /// <summary>
        /// Hiding assigns a new, empty and invisible alert in place of whatever dialog the view
        /// model held.
        /// </summary>
        public void HideAlert()
        {
            var viewModelsWithDialogs = _viewModel as IViewModelsWithDialogs;
            var dialogs = new CoreDialogs(_viewModel)
            {
                AlertDialog = new AlertDialog(),
                TypeOfDialog = DialogType.AlertDialog
            };

            dialogs.AlertDialog.Visible = false;
            viewModelsWithDialogs.CoreDialogs = dialogs;
        }

        /// <summary>
        /// Always returns true when it returns; the given callback is only stored on the new hidden
        /// progress dialog and is not called here.
        /// </summary>
        internal bool HideProgress(Action progressHiddenCallback)
        {
            var viewModelsWithDialogs = _viewModel as IViewModelsWithDialogs;

            if (viewModelsWithDialogs != null)
            {
                var dialogs = new CoreDialogs(_viewModel)
                {
                    ProgressDialog = new ProgressDialog
                    {
                        ProgressText = "",
                        ProgressVisible = false,
                        ProgressHiddenCallback = progressHiddenCallback
                    },
                    TypeOfDialog = DialogType.ProgressDialog
                };

                viewModelsWithDialogs.CoreDialogs = dialogs;
                return true;
            }

            throw new Exception("View model passed does not implement " + typeof(IViewModelsWithDialogs).FullName);
        }

        /// <summary>
        /// timeInterval matters only when timeout is true; without a timeout the progress stays
        /// until HideProgress or another dialog replaces it.
        /// </summary>
        internal void ShowProgress(string text, ProgressDialogActionHolder progressDialogActions = null, bool timeout = false, long timeInterval = 0)
        {
            var viewModelsWithDialogs = _viewModel as IViewModelsWithDialogs;

            if (viewModelsWithDialogs != null)
            {
                var dialogs = new CoreDialogs(_viewModel)
                {
                    ProgressDialog =
                        new ProgressDialog
                        {
                            ProgressText = text,
                            ProgressVisible = true,
                            ActionHolder = progressDialogActions
                        },
                    TypeOfDialog = DialogType.ProgressDialog
                };

                if (timeout)
                {
                    // When time is up, the captured dialog is marked hidden, a hidden progress is
                    // assigned only if this dialog is still current, and the holder's
                    // TimeOutAction runs either way.
                    Ioc.Resolve<IPlatformFunctionalityService>().SetTimeOut(() =>
                    {
                        dialogs.ProgressDialog.ProgressVisible = false;
                        if (ReferenceEquals(viewModelsWithDialogs.CoreDialogs, dialogs))
                        {
                            dialogs.HideProgress(() => { });
                        }

                        if (progressDialogActions?.TimeOutAction != null)
                        {
                            progressDialogActions.TimeOutAction();
                        }

                        dialogs = null;
                    }, timeInterval);
                }

                viewModelsWithDialogs.CoreDialogs = dialogs;
            }
            else
            {
                throw new Exception("View model passed does not implement " + typeof(IViewModelsWithDialogs).FullName);
            }
        }
    }
}
