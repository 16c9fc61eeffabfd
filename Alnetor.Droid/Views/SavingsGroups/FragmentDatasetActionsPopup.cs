using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V4;
using Alnetor.Core;
using Alnetor.Core.ViewModels.SavingsGroups;

namespace Alnetor.Droid.Views.SavingsGroups
{
    /// <summary>
    /// Popup of actions for the data set selected in the data set list (edit or delete); the twin
    /// of FragmentGroupActionsPopup.
    /// </summary>
    public class FragmentDatasetActionsPopup : MvxDialogFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedState)
        {
            base.OnCreateView(inflater, container, savedState);

            var view = this.BindingInflate(Resource.Layout.OptionListDialogFragment, container, false);
            var vm = (SavingsGroupListingViewModel)ViewModel;
            Cancelable = true;

            view.FindViewById<TextView>(Resource.Id.lblTitle).Text = vm.SelectedDataset.CollectionDate.ToString("d");

            var lvOptions = view.FindViewById<ListView>(Resource.Id.lvOptions);
            // Position 0 edits the data set, position 1 asks to delete it.
            lvOptions.Adapter = new GroupActionsListAdapter(new List<object> { AppResources.EditDataset, AppResources.DeleteDataset }, Activity);
            lvOptions.ItemClick += (sender, e) =>
            {
                Dismiss();
                if (e.Position == 0)
                {
                    vm.LoadSelectedDataset(vm.SelectedDataset.IdOnServer);
                }
                else
                {
                    vm.ShowDeleteDatasetPrompt = true;
                }
            };

            return view;
        }

        public override Dialog OnCreateDialog(Bundle savedState)
        {
            Dialog dialog = base.OnCreateDialog(savedState);
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            return dialog;
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);
            // The data set list un-checks the row it checked for this popup.
            var listener = Activity as IChekableListListener ?? TargetFragment as IChekableListListener;
            listener?.Checked(false);
        }
    }
}
