using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using Alnetor.Core.Database.Models.Trainers;
using Alnetor.Core.ViewModels.OnBoarding;
using Alnetor.Droid.Views.OnBoarding.Login;

namespace Alnetor.Droid.Views.OnBoarding
{
    /// <summary>
    /// The first screen: hosts the login form, then the trainer list and confirmation when the
    /// server offers trainers, or the no-trainer message; confirming a trainer logs in as that
    /// trainer.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class LoginView : BaseViewActivity<LoginViewModel>, FragmentConfirmTrainer.ITrainerConfirmation
    {
        public const string MainContentFragmentTag = "MainContentFragmentTag";

        private List<Trainer> _trainers;
        private string _serverMessage;

        /// <summary>
        /// Bound to ShowMisSelectionUi: shows or closes the Mis list popup.
        /// </summary>
        public bool ShowMisPopupDialog
        {
            get { return ShowPopupDialog; }
            set { ShowPopupDialog = value; }
        }

        /// <summary>
        /// Bound to the trainers the server offered: a list to choose from replaces the form.
        /// </summary>
        public List<Trainer> Trainers
        {
            get { return _trainers; }
            set
            {
                _trainers = value;
                if (value != null && value.Count > 0)
                {
                    ShowContent(new TrainerSelectionPopUp());
                }
            }
        }

        /// <summary>
        /// Bound to the server's message for a user without trainers.
        /// </summary>
        public string ServerMessage
        {
            get { return _serverMessage; }
            set
            {
                _serverMessage = value;
                if (!string.IsNullOrEmpty(value))
                {
                    ShowContent(new FragmentNoTrainers());
                }
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.login_view);

            var set = this.CreateBindingSet<LoginView, LoginViewModel>();
            set.Bind(Dialogs).For(d => d.Dialogs).To(vm => vm.CoreDialogs);
            set.Bind(this).For(v => v.Trainers).To(vm => vm.Trainers);
            set.Bind(this).For(v => v.ServerMessage).To(vm => vm.serverMessage);
            Dialogs.DialogConfiguration.DialogContext = this;
            set.Apply();

            if (bundle == null)
            {
                ShowContent(new LoginFragment());
            }
        }

        public void ConfirmTrainer()
        {
            ViewModel.Login.Execute(false);
        }

        private void ShowContent(MvxFragment fragment)
        {
            fragment.ViewModel = ViewModel;
            SupportFragmentManager.BeginTransaction()
                .Replace(Resource.Id.main_content_frame, fragment, MainContentFragmentTag)
                .Commit();
        }
    }
}
