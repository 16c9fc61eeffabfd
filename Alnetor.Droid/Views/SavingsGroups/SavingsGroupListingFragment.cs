/*
 * Shows the savings groups in a list with a label that appears when the list is empty. Tapping a
 * row remembers its position, copies the group's number, name and sync text into the shared view
 * model's SelectedGroupListItem, and opens a group actions popup with this fragment set as its
 * target. Checked highlights or clears the remembered row. The remembered position survives
 * recreation through the instance state bundle, and the view model is started again on recreation
 * and on every resume.
 */
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;
using Alnetor.Core;
using Alnetor.Core.Database.Models.SavingsGroups.Interfaces;
using Alnetor.Core.ViewModels.SavingsGroups;

namespace Alnetor.Droid.Views.SavingsGroups
{
    public class SavingsGroupListingFragment : BaseMvxFragment, IChekableListListener
    {

        /// <summary>
        /// Request code attached when this fragment is set as the actions popup's target fragment.
        /// </summary>
        public const int GroupOptionsRequestCode = 100;
        private Android.Widget.ListView _savingsGroupsList;
        private TextView _emptySavingsGroupList;
        /// <summary>
        /// -1 means no row has been tapped yet; Checked ignores calls while it stays negative.
        /// </summary>
        private int _clickedPosition = -1;
        private const string ClickedPositionBundleKey = "ClickedPositionBundleKey";

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle inState)
        {
            base.OnCreateView(inflater, container, inState);
            if (inState != null)
            {
                // A missing key makes GetInt return 0, which would point Checked at the first row.
                _clickedPosition = inState.GetInt(ClickedPositionBundleKey);
                // OnResume also calls Start, so after recreation Start runs twice.
                ViewModel.Start();
            }

            var view = this.BindingInflate(Resource.Layout.fragment_groups, container, false);

            _savingsGroupsList = view.FindViewById<ListView>(Resource.Id.list);
            _emptySavingsGroupList = view.FindViewById<TextView>(Resource.Id.empty_group_list);
            _emptySavingsGroupList.Text = AppResources.NoGroupsToDisplay;
            _savingsGroupsList.ItemClick += SavingsGroupsListOnItemClick;
            // ListView shows this label in place of the rows whenever its adapter has no items.
            _savingsGroupsList.EmptyView = _emptySavingsGroupList;

            view.FindViewById<TextView>(Resource.Id.group_listing_col_number).Text = AppResources.GroupListingColNumber;
            view.FindViewById<TextView>(Resource.Id.group_listing_col_name_label).Text = AppResources.GroupListingColName;
            // Only the first four characters of the header are kept; a resource string shorter
            // than four characters makes Substring throw.
            view.FindViewById<TextView>(Resource.Id.group_listing_col_syncstatus).Text = AppResources.GroupListingColSyncStatus.Substring(0,4);
            view.FindViewById<EditText>(Resource.Id.search_group_input_field).Hint = AppResources.Search;

            SetActionBarTitle(AppResources.AvailableGroups);

            // Re-enables the list each time the view is rebuilt, because the click handler turns
            // clicking off.
            _savingsGroupsList.Clickable = true;

            return view;
        }


        private void SavingsGroupsListOnItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            _savingsGroupsList.Clickable = false;

            _clickedPosition = e.Position;

            // Assumes list positions match the order of the view model's SavingsGroups.
            ISavingsGroup savingsGroup = GroupListViewModel.SavingsGroups[e.Position];

            // The order is fixed: the activity reads element 1 as the group name for its delete
            // toast.
            GroupListViewModel.SelectedGroupListItem = new List<object>
                {
                    savingsGroup.GroupNo,
                    savingsGroup.GroupName,
                    savingsGroup.SyncStateText
                };

            ShowGroupActionsPopup();
        }
        private void ShowGroupActionsPopup()
        {
            FragmentGroupActionsPopup popup = new FragmentGroupActionsPopup();
            popup.ViewModel = ViewModel;
            popup.SetTargetFragment(this, GroupOptionsRequestCode);
            popup.Show(Activity.SupportFragmentManager, "ActionsPopupDialogTag");
        }

        /// <summary>
        /// Sets or clears the check mark on the row tapped last, leaving other rows unchanged.
        /// </summary>
        public void Checked(bool isChecked)
        {
            if (_clickedPosition < 0)
            {
                return;
            }
            _savingsGroupsList.SetItemChecked(_clickedPosition, isChecked);
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutInt(ClickedPositionBundleKey, _clickedPosition);
        }

        
        private SavingsGroupListingViewModel GroupListViewModel
        {
            get { return (SavingsGroupListingViewModel)ViewModel; }
        }

        public override void OnResume()
        {
            base.OnResume();
            ViewModel.Start();
        }
    }
}
