/*
 * Shows a dialog that lists the trainers of a DashboardViewModel, with a search field and a "no
 * results" text. Tapping a trainer compares its server id with the trainer id in the current user
 * session. If they match, the dialog just closes. Otherwise it closes and opens a
 * FragmentConfirmTrainerTwo dialog that shares the same view model and receives the trainer's id
 * and name as arguments. ShowTrainerList on the view model is cleared after a pick and on every
 * dismissal.
 */
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platform;
using Alnetor.Core;
using Alnetor.Core.Services.OnBoarding.Users;
using Alnetor.Core.ViewModels.OnBoarding;

namespace Alnetor.Droid.Views.OnBoarding
{
    public class SecondTrainerSelection : MvxDialogFragment
    {
        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(Resource.Layout.SearchDialogLayout, container, false);

            var listView = view.FindViewById<ListView>(Resource.Id.search_result_listview);
            var emptyTextView = view.FindViewById<TextView>(Resource.Id.empty_text_view);
            emptyTextView.Text = AppResources.NoSearchResultsFound;
            // The list shows the empty-text view whenever its adapter has no items.
            listView.EmptyView = emptyTextView;

            var searchEditText = view.FindViewById<EditText>(Resource.Id.search_query_edit_text);
            searchEditText.Text = string.Empty;
            searchEditText.Hint = AppResources.Search;

            listView.ItemClick += TrainerSelected;

            view.FindViewById<TextView>(Resource.Id.title_bar_textview).Text = AppResources.PleaseSelectFoProfile;


            return view;
        }
        private void TrainerSelected(object sender, AdapterView.ItemClickEventArgs e)
        {
            int position = e.Position;
			var viewModel = (DashboardViewModel)ViewModel;
			// The tapped position indexes Trainers directly, so the list must show trainers in the
			// same order as that collection.
			var trainer = viewModel.Trainers[position];           
			var sessionProvider = Mvx.Resolve<ISessionProvider>();
			if (sessionProvider.UserSession.TrainerId == trainer.IdOnServer)
			{
				Dismiss();
			}else{
				// The same ViewModel instance is handed on, so the confirm step works on the same
				// dashboard state.
				var fragmentConfirmTrainer = new FragmentConfirmTrainerTwo{ ViewModel = ViewModel };
				var bundle = new Bundle();
				bundle.PutInt("TrainerIdBundleKey", trainer.IdOnServer);
				bundle.PutString("TrainerNameundleKey", trainer.Name);
				fragmentConfirmTrainer.Arguments = bundle;
				// This dialog is dismissed before the confirm dialog is shown through a new
				// transaction on the activity's support fragment manager.
				Dismiss();
				var transaction = Activity.SupportFragmentManager.BeginTransaction();
				fragmentConfirmTrainer.Show(transaction, string.Empty);
			}
			viewModel.ShowTrainerList = false;

        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            // RequestFeature has to run before base.OnActivityCreated, because the base call sets
            // the dialog's content and requesting a window feature after that throws.
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            base.OnActivityCreated(savedInstanceState);
        }
        public override void OnDismiss(IDialogInterface dialog)
        {
            // Covers dismissals that do not come from a trainer pick, such as back or an outside
            // tap.
            base.OnDismiss(dialog);
			var viewModel = (DashboardViewModel)ViewModel;
			viewModel.ShowTrainerList = false;
        }
    }
}
