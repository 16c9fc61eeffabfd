/*
 * Gives view models a dialog state that is created lazily, plus helpers that show and hide a
 * progress dialog through it. The helpers act only while CoreDialogs is the concrete CoreDialogs
 * class, so any other ICoreDialogs that is set makes them do nothing.
 */
using System;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Alnetor.Core.Services.Logging;
using Alnetor.Core.UiTemplates;

namespace Alnetor.Core.ViewModels
{
    /// <summary>
    /// The shared dialogs (alert, progress) of a view model, as SavingsGroupListingViewModel holds them.
    /// </summary>
    public abstract class DialogsViewModelBase : MvxViewModel, IViewModelsWithDialogs
    {
        private ICoreDialogs _coreDialogs;

        public ICoreDialogs CoreDialogs
        {
            // The first read creates the state bound to this view model, without raising
            // PropertyChanged; only the setter notifies bindings.
            get { return _coreDialogs = _coreDialogs ?? new CoreDialogs(this); }
            set
            {
                _coreDialogs = value;
                RaisePropertyChanged(() => CoreDialogs);
            }
        }

        /// <summary>
        /// Resolved again on each access rather than cached.
        /// </summary>
        protected ILoggingService Logger => Mvx.Resolve<ILoggingService>();

        protected void ShowProgressDialog(string text)
        {
            (CoreDialogs as CoreDialogs)?.ShowProgress(text, null);
        }

        protected void HideProgressDialog(Action action = null)
        {
            (CoreDialogs as CoreDialogs)?.HideProgress(action);
        }
    }
}
