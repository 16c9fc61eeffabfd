/*
 * Dialog that lists trainers so one can be assigned to a group. When hosted by AddGroupView, it
 * takes that activity's ViewModel, then attaches a GroupTrainerAdapter built on this fragment's
 * binding context. A tapped name is passed to TargetFragment through ISelectedTrainer, so callers
 * must set a target fragment that implements the interface before showing the dialog.
 */
using Android.App;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Droid.Support.V4;
using Alnetor.Core;
using Alnetor.Core.ViewModels.SavingsGroups;

namespace Alnetor.Droid.Views.SavingsGroups.AddGroup
{
    public class TrainersFragment : MvxDialogFragment
    {
        private MvxListView _lvTrainersList;
        private ISelectedTrainer _selectedTrainerListner;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(Resource.Layout.dialog_trainers_view, container, false);
            _lvTrainersList = view.FindViewById<MvxListView>(Resource.Id.lvTrainer);
            var addGroupView = Activity as AddGroupView;
            if (addGroupView != null && addGroupView.ViewModel != null)
            {
                // The host's model is taken before the adapter is built, so the list binds against
                // it. Under any other host, the fragment keeps the ViewModel it was given.
                ViewModel = addGroupView.ViewModel;
            }
            var adapter = new GroupTrainerAdapter(this.Activity, (IMvxAndroidBindingContext)BindingContext);
            _lvTrainersList.Adapter = adapter;
            adapter.SelectedTrainerName += GetSelectedName;

            var title = (TextView)view.FindViewById(Resource.Id.textTitle);
            title.Text = AppResources.SelectGroupTrainer;

            return view;
        }

        void GetSelectedName(object sender, SelectedTrainerNameEvent e)
        {
            Log.Verbose("Trainer : ", "Selected Traner Name " + e.TrainerName);

            // Precondition: TargetFragment must be set and must implement ISelectedTrainer.
            // Otherwise the cast or the call below throws.
            _selectedTrainerListner = (ISelectedTrainer)TargetFragment;
            _selectedTrainerListner.SelectedTrainerName(e.TrainerName);
        }


        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            Dialog dialog = base.OnCreateDialog(savedInstanceState);
            // The title bar can be removed here because DialogFragment sets the dialog's content
            // only after OnCreateDialog returns.
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            return dialog;
        }

        /// <summary>
        /// The target fragment implements this to receive the chosen trainer name.
        /// </summary>
        public interface ISelectedTrainer
        {
            void SelectedTrainerName(string name); 
        }

    }
}
