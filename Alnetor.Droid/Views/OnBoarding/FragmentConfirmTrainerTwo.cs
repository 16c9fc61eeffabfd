/*
 * Dialog that asks the user to confirm switching to another trainer profile. The caller supplies
 * the trainer id and name in Arguments under the two key constants. Tapping the name closes this
 * dialog and opens SecondTrainerSelection with the same view model. Confirm closes the dialog and
 * runs DashboardViewModel.ConfirmProfileSwitchCommand with the id.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V4;
using Alnetor.Core;
using Alnetor.Core.ViewModels.OnBoarding;
using System;

namespace Alnetor.Droid.Views.OnBoarding
{
    public class FragmentConfirmTrainerTwo: MvxDialogFragment
    {
        /// <summary>
        /// Callers must build Arguments with these exact constants; the values are read back in
        /// OnCreateView.
        /// </summary>
        public const string TrainerIdBundleKey = "TrainerIdBundleKey"; 
        public const string TrainerNameundleKey = "TrainerNameundleKey"; 

        /// <summary>
        /// Read from Arguments when the view is created and passed to the confirm command.
        /// </summary>
        int _trainerId;

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = this.BindingInflate(Resource.Layout.confirm_change_trainer, container, false);
			// Arguments must be set before the dialog is shown. A missing name yields null, and a
			// missing id makes GetInt return 0.
			var trainerName = Arguments.GetString(TrainerNameundleKey);

			_trainerId = Arguments.GetInt(TrainerIdBundleKey);
  
			var trainerText = view.FindViewById<TextView>(Resource.Id.tvSelectedTrainerName);
            trainerText.Text = trainerName;
			trainerText.Click += TrainerNameOnClick;

			var _btnConfirm = view.FindViewById<Button>(Resource.Id.btnConfirm);
			_btnConfirm.Text = AppResources.Confirm;
			_btnConfirm.Click += ButtonOnClick;

			var selectedProfile = view.FindViewById<TextView>(Resource.Id.tvSelectedProfile);
			selectedProfile.Text = AppResources.SelectedFoProfile;

			return view;
        }

  
		private void TrainerNameOnClick(object sender, System.EventArgs eventArgs)
        {
            Dismiss();
            var transaction = Activity.SupportFragmentManager.BeginTransaction();
            // Shares this dialog's ViewModel so the selection screen works on the same dashboard
            // state.
            var dialogFragment = new SecondTrainerSelection { ViewModel = ViewModel, }; 
            dialogFragment.Show(transaction, string.Empty);
        }
         
        private async void ButtonOnClick(object sender, System.EventArgs eventArgs)
        {
            // The dialog is dismissed before awaiting, so it closes at once rather than after the
            // command finishes.
            Dismiss();
            // Requires the ViewModel to be a DashboardViewModel; otherwise the cast throws
            // InvalidCastException.
            await ((DashboardViewModel)ViewModel).ConfirmProfileSwitchCommand.ExecuteAsync(_trainerId);
        }



        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            // RequestFeature must run before the dialog's content is set, and
            // base.OnActivityCreated is where the fragment view is attached to the dialog, so this
            // call has to come first.
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            base.OnActivityCreated(savedInstanceState);
        }
    }
}
