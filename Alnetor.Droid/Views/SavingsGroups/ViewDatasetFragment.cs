/*
 * Lists the datasets of the chosen group from the shared view model. Tapping a row stores that
 * dataset as SelectedDataset and opens a dataset actions popup with this fragment as its target,
 * and Checked highlights or clears the row tapped last. The add button sets the view model's
 * SelectedMenuItem to ADD_DATASET. Up swaps this fragment for a new group listing in the
 * activity's main frame, and the group name label is kept across recreation through the bundle.
 */
using System;
using System.Text;
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using Alnetor.Core;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.ViewModels.SavingsGroups;
using Alnetor.Droid.Views.DatasetManipulation;
using Alnetor.Droid.Views.Reports;
using MvvmCross.Droid.Support.V4;

namespace Alnetor.Droid.Views.SavingsGroups
{
    public class ViewDatasetFragment : BaseMvxFragment, IUpNavigator, IChekableListListener, View.IOnClickListener
    {
        /// <summary>
        /// Request code attached when this fragment is set as the dataset popup's target fragment.
        /// </summary>
        private const int DatasetActionsPopupRequestCode = 200;
        private const string DatasetTitleBundleTag = "DatasetTitleBundleTag";

        private ListView _datasetListView;
        /// <summary>
        /// -1 until a row is tapped; Checked ignores calls while it stays negative.
        /// </summary>
        private int _lastClickedPosition = -1;
        private TextView _group_name;
        private Button _addDatasetButton;
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle inState)
        {
            base.OnCreateView(inflater, container, inState);

            var view = this.BindingInflate(Resource.Layout.dataset_listing, container, false);

            _datasetListView = view.FindViewById<ListView>(Resource.Id.dataset_listview);

            _datasetListView.ItemClick += DatasetListViewOnItemClick;

            _group_name = view.FindViewById<TextView>(Resource.Id.group_listing_col_name_label);

            view.FindViewById<TextView>(Resource.Id.empty_dataset_listview).Text = AppResources.ViewDatasetsNoDataset;

            view.FindViewById<TextView>(Resource.Id.group_listing_col_number).Text = AppResources.DatasetListingColId;

            view.FindViewById<TextView>(Resource.Id.date).Text = AppResources.DatasetListingColDate;

            view.FindViewById<TextView>(Resource.Id.group_listing_col_syncstatus).Text = AppResources.DatasetListingColSyncStatus;
 
            // Restores the label text saved in OnSaveInstanceState; on a first creation nothing is
            // written here.
            if (inState != null)
            {
                string title = inState.GetString(DatasetTitleBundleTag);
                _group_name.Text = title;
            }

            _addDatasetButton = view.FindViewById<Button>(Resource.Id.add_dataset_button);
            _addDatasetButton.Text = AppResources.AddDataset;
            // The fragment is its own click listener, so OnClick filters by view id.
            _addDatasetButton.SetOnClickListener(this);

            SetActionBarTitle(AppResources.ActionViewdataset);

            return view;
        }

        private void DatasetListViewOnItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            _lastClickedPosition = e.Position;

            // Assumes list positions match the order of the view model's Datasets.
            GroupListViewModel.SelectedDataset = GroupListViewModel.Datasets[e.Position];

            ShowDatasetActionsPopup();
        }

        private void ShowDatasetActionsPopup()
        {
            FragmentDatasetActionsPopup popup = new FragmentDatasetActionsPopup();
            popup.ViewModel = ViewModel;
            popup.SetTargetFragment(this, DatasetActionsPopupRequestCode);
            // Same tag as the activity's ActionsPopupDialogTag, so the activity finds this popup
            // on recreation.
            popup.Show(Activity.SupportFragmentManager, "ActionsPopupDialogTag");
        }

        /// <summary>
        /// Always returns true, so the activity consumes Back or Home. The new listing fragment
        /// does not implement IUpNavigator, so a second Back reaches the dashboard.
        /// </summary>
        public bool Up()
        {
            var fragment = new SavingsGroupListingFragment { ViewModel = ViewModel };
            var transaction = Activity.SupportFragmentManager.BeginTransaction();
            transaction.Replace(Resource.Id.framelayout_int, fragment, SavingsGroupListingView.MainContentFragmentTag);
            transaction.Commit();

            return true;
        }

        /// <summary>
        /// Sets or clears the check mark on the row tapped last, leaving other rows unchanged.
        /// </summary>
        public void Checked(bool isChecked)
        {
            if (_lastClickedPosition < 0)
            {
                return;
            }
            _datasetListView.SetItemChecked(_lastClickedPosition, isChecked);
        }

        private SavingsGroupListingViewModel GroupListViewModel
        {
            get { return (SavingsGroupListingViewModel)ViewModel; }
        } 

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Saves the label text so OnCreateView can put it back after recreation.
            outState.PutString(DatasetTitleBundleTag, _group_name.Text);
        }

        public void OnClick(View v)
        {
            if(v.Id == Resource.Id.add_dataset_button)
            {
                GroupListViewModel.SelectedMenuItem = Core.Enums.MenuItem.ADD_DATASET;
            }
        }
    }
}
