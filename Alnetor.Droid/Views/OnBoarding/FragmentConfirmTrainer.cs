/*
 * Shows the trainer picked during login and lets the user confirm it or go back to the trainer
 * list. The trainer is looked up in LoginViewModel.Trainers by LoginViewModel.TrainerId. Tapping
 * the name replaces this fragment with TrainerSelectionPopUp, which shares the same view model.
 * Confirm is forwarded to the host activity through ITrainerConfirmation, captured in OnAttach.
 * LoginViewModel.ShouldNavigate is true while the fragment is created or resumed and false once it
 * pauses.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V4;
using Alnetor.Core;
using Alnetor.Core.Database.Models.Trainers;
using Alnetor.Core.ViewModels.OnBoarding;

namespace Alnetor.Droid.Views.OnBoarding
{
	public class FragmentConfirmTrainer : MvxFragment 
	{
		public override View OnCreateView(Android.Views.LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			View view = this.BindingInflate(Resource.Layout.trainer_confirm, container, false);
			LoginViewModel.ShouldNavigate = true;

			var textView1 = view.FindViewById<TextView>(Resource.Id.tvSelectedProfile);
			textView1.Text = AppResources.SelectedFoProfile;

			// Precondition: Trainers must hold a trainer whose IdOnServer equals TrainerId,
			// because List.Find returns null when nothing matches and Name is read from the result
			// below.
			Trainer selectedTrainer = LoginViewModel.Trainers.Find(x => x.IdOnServer == LoginViewModel.TrainerId);

			textView1 = view.FindViewById<TextView>(Resource.Id.tvSelectedTrainerName);
			textView1.Text = selectedTrainer.Name;

			// textView1 now points at the trainer-name view, so it is the name, not the profile
			// label, that leads back to the list.
			textView1.Click += (a, b) => ReturnTrainers();


			var _btnConfirm = view.FindViewById<Button>(Resource.Id.btnConfirm);
			_btnConfirm.Text = AppResources.Confirm;
			_btnConfirm.Click += ButtonOnClick;

			return view;
		}

		private void ButtonOnClick(object sender, System.EventArgs eventArgs)
		{
			// This is null when the host activity does not implement ITrainerConfirmation, and
			// then the tap does nothing.
			if (_trainerConfirmation == null)
			{
				return;
			}

			_trainerConfirmation.ConfirmTrainer();
		}

		public override void OnAttach(Context context)
		{
			base.OnAttach(context);
			// The as-cast gives null rather than throwing for hosts without the interface;
			// ButtonOnClick checks for that.
			_trainerConfirmation = context as ITrainerConfirmation;
		}

		/// <summary>
		/// The host activity implements this to receive the Confirm tap.
		/// </summary>
		public interface ITrainerConfirmation
		{
			void ConfirmTrainer();
		}


		/// <summary>
		/// Swaps this fragment for the trainer list in main_content_frame, sharing the same
		/// LoginViewModel.
		/// </summary>
		public void ReturnTrainers()
		{
			var viewModel = (LoginViewModel)ViewModel;
			var content = new TrainerSelectionPopUp()
			{
				ViewModel = viewModel
			};

			// The replacement goes into main_content_frame under the "MainContentFragmentTag" tag,
			// so the list takes this fragment's slot.
			var transaction = FragmentManager.BeginTransaction();
			transaction.Replace(Resource.Id.main_content_frame, content, "MainContentFragmentTag");

			transaction.Commit(); 
		}

		LoginViewModel LoginViewModel
		{
			get { return (LoginViewModel)ViewModel; }
		}

		public override void OnResume()
		{
			base.OnResume();
			LoginViewModel.ShouldNavigate = true;
		}

		public override void OnPause()
		{
			base.OnPause();
			// ShouldNavigate is true only between OnResume and OnPause, plus from OnCreateView
			// onward.
			LoginViewModel.ShouldNavigate = false;
		}

		ITrainerConfirmation _trainerConfirmation;
	}
}
