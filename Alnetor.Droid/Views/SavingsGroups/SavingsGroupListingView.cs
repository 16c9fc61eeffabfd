/*
 * Hosts the savings group screens in a single frame container, swapping the group list and the
 * dataset view under one shared fragment tag and giving each the same view model. Two bound flags
 * from the view model drive a delete toast and the switch to the dataset view. On save, five view
 * model values are written to the bundle as JSON strings; on recreation they are read back before
 * the existing fragment and actions popup are reattached to the view model. Back and Home first
 * ask the current fragment to navigate up; otherwise Back opens the dashboard.
 */
using System;
using System.Linq.Expressions;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content;
using Android.Views;
using Android.Content.PM;
using MvvmCross.Binding.Droid.BindingContext;
using Newtonsoft.Json;
using Alnetor.Core;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.ViewModels.SavingsGroups;
using Alnetor.Core.Database.Models.SavingsGroups.Interfaces;
using Alnetor.Droid.Services.Analytics;
using Alnetor.Droid.Views.CustomComponents.CoreDialogs;
using Alnetor.Droid.Views.OnBoarding.Dashboard;
using MvvmCross.Droid.Support.V4;

namespace Alnetor.Droid.Views.SavingsGroups
{
    [Activity(ParentActivity = typeof(DashboardView), WindowSoftInputMode = SoftInput.StateHidden, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SavingsGroupListingView : BaseViewActivity<SavingsGroupListingViewModel>
    {
        /// <summary>
        /// Same literal the fragments pass to Show, so RestoreLastFragment can find an open popup.
        /// </summary>
        public const string ActionsPopupDialogTag = "ActionsPopupDialogTag";
        /// <summary>
        /// Shared by every fragment put in the main frame, including the one ViewDatasetFragment.Up
        /// loads.
        /// </summary>
        public const string MainContentFragmentTag = "MainContentFragmentTag";

        public const string SelectedGroupListItemBundleKey = "SelectedGroupListItemBundleKey";
        public const string DatasetsBundleKey = "DatasetsBundleKey";

        public const string SavingsGroupBundleKey = "SavingsGroupBundleKey";
        public const string SavingsGroupsBundleKey = "SavingsGroupsBundleKey";
        public const string FilterTextBundleKey = "FilterTextBundleKey";

        private bool _showDeletGroupToastNow;
        /// <summary>
        /// A true value shows a toast naming element 1 of SelectedGroupListItem, which is the group
        /// name in the order the listing fragment builds it; the nested write of false shows
        /// nothing.
        /// </summary>
        public bool ShowDeletGroupToastNow {
            get { return _showDeletGroupToastNow; }
            set
            {
                if (value)
                {
                    Toast.MakeText(this, string.Format(AppResources.GroupDeleted , ViewModel.SelectedGroupListItem[1]), ToastLength.Short).Show();
                    ShowDeletGroupToastNow = false;
                }

                _showDeletGroupToastNow = value;
            }
        }

        private bool _startViewDatasetNavigation;
        /// <summary>
        /// When the binding pushes true, the dataset fragment is shown and the view model flag is
        /// reset to false; that false comes back through the binding and returns early, so the next
        /// true triggers again.
        /// </summary>
        public bool StartViewDatasetNavigation
        {
            get { return _startViewDatasetNavigation; }
            set
            {
                _startViewDatasetNavigation = value;

                if (!_startViewDatasetNavigation) return;

                // The as cast yields null while the listing fragment is current, so a new dataset
                // fragment is created then.
                ViewDatasetFragment fragment = SupportFragmentManager.FindFragmentByTag(MainContentFragmentTag) as ViewDatasetFragment;
                if (fragment == null)
                    fragment = new ViewDatasetFragment();
                fragment.ViewModel = ViewModel;

                this.LoadFragment(fragment);

                ViewModel.StartViewDatasetNavigation = false;
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.savings_group);

            // The provider must be assigned before the LogEvent call that uses it.
            ViewModel.AnalyticsService.AnalyticsProvider = new AnalyticsProvider(this);
            ViewModel.AnalyticsService.AnalyticsProvider.LogEvent("screen_group_list", null);

            AddToolBar(AppResources.AvailableGroups);

            // A null bundle means a first launch; otherwise the fragment manager has already
            // recreated the fragments, so they are reattached instead.
            if (bundle == null)
            {
                var fragment = new SavingsGroupListingFragment {ViewModel = ViewModel};
                this.LoadFragment(fragment);
            }
            else
            {
                RestoreLastFragment(bundle);
            }

            // Both values are written before the binding set is applied.
            ViewModel.ShowDeletGroupToastNow = false;

            ViewModel.SuppressViewDatasetNavigation = true;

            var set = this.CreateBindingSet<SavingsGroupListingView, SavingsGroupListingViewModel>();
            set.Bind(Dialogs).For(e => e.Dialogs).To(vm => vm.CoreDialogs);
            set.Bind(this).For(v => v.ShowDeletGroupToastNow).To(vm => vm.ShowDeletGroupToastNow);
            set.Bind(this).For(v => v.StartViewDatasetNavigation).To(vm => vm.StartViewDatasetNavigation);

            // The dialogs need this activity as their context before bindings start pushing
            // values.
            Dialogs.DialogConfiguration.DialogContext = this;

            set.Apply();
        }

        /// <summary>
        /// Each key is restored on its own; a missing or empty string leaves that view model value
        /// as it is. A value saved as null serializes to the text "null", which is not empty, so
        /// null is deserialized and assigned.
        /// </summary>
        private void RestoreLastFragment(Bundle bundle)
        {
            string rawSelectedGroupListItem = bundle.GetString(SelectedGroupListItemBundleKey);
            if (!string.IsNullOrEmpty(rawSelectedGroupListItem))
            {
                // Untyped JSON values come back as JSON types, for example whole numbers as Int64,
                // so elements may differ in type from those the listing fragment stored.
                List<object> selectedGroupListItem = JsonConvert.DeserializeObject<List<object>>(rawSelectedGroupListItem);

                ViewModel.SelectedGroupListItem = selectedGroupListItem;
            }

            string rawDatasets = bundle.GetString(DatasetsBundleKey);
            if (!string.IsNullOrEmpty(rawDatasets))
            {
                System.Collections.ObjectModel.ObservableCollection<CycleGroupData> datasets = JsonConvert.DeserializeObject<System.Collections.ObjectModel.ObservableCollection<CycleGroupData>>(rawDatasets);

                ViewModel.Datasets = datasets;
            }

            string rawSavingsGroup = bundle.GetString(SavingsGroupBundleKey);
            if (!string.IsNullOrEmpty(rawSavingsGroup))
            {
                SavingsGroup savingsGroup = JsonConvert.DeserializeObject<SavingsGroup>(rawSavingsGroup);

                ViewModel.SavingsGroup = savingsGroup;
            }

            string rawSavingsGroups = bundle.GetString(SavingsGroupsBundleKey);
            if (!string.IsNullOrEmpty(rawSavingsGroups))
            {
                List<SavingsGroup> savingsGroups = JsonConvert.DeserializeObject<List<SavingsGroup>>(rawSavingsGroups);

                ViewModel.SavingsGroups = savingsGroups;
            }

            string rawFilterText = bundle.GetString(FilterTextBundleKey);
            if (!string.IsNullOrEmpty(rawFilterText))
            {
                // The text was saved as JSON, so "abc" is stored with quotes and must be
                // deserialized, not read directly.
                string filterText = JsonConvert.DeserializeObject<string>(rawFilterText);

                ViewModel.FilterText = filterText;
            }

            // The recreated fragment lost its view model, so it is reassigned and loaded again
            // under the same tag.
            var fragment = SupportFragmentManager.FindFragmentByTag(MainContentFragmentTag) as MvxFragment;
            // Returning here also skips reattaching the popup dialog.
            if (fragment == null) return;

            fragment.ViewModel = ViewModel;
            this.LoadFragment(fragment);

            var dlgFragment = SupportFragmentManager.FindFragmentByTag(ActionsPopupDialogTag) as MvxDialogFragment;
            if (dlgFragment == null) return;

            dlgFragment.ViewModel = ViewModel;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Home is consumed only when the current fragment handled up navigation; otherwise
                // the base class handles it.
                case Android.Resource.Id.Home:
                    if(NavigateUp()) return true;
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// The base OnBackPressed is never called, so when no fragment navigates up this activity
        /// is not finished here; the dashboard is started on top.
        /// </summary>
        public override void OnBackPressed()
        {
            if (NavigateUp()) return;

            Intent intent = new Intent(this, typeof (DashboardView));
            StartActivity(intent);
        }

        private bool NavigateUp()
        {
            // The listing fragment does not implement IUpNavigator, so the cast yields null and
            // this returns false while it is shown.
            var mainContentFragment = (SupportFragmentManager.FindFragmentByTag(MainContentFragmentTag) as IUpNavigator);

            if (mainContentFragment == null) return false;

            return mainContentFragment.Up();
        }

        private void LoadFragment(MvvmCross.Droid.Support.V4.MvxFragment fragment)
        {
            var transaction = SupportFragmentManager.BeginTransaction();
            // Replace removes whatever is in the frame and tags the new fragment so NavigateUp and
            // RestoreLastFragment can find it; Commit runs the change asynchronously.
            transaction.Replace(Resource.Id.framelayout_int, fragment, MainContentFragmentTag);
            transaction.Commit();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // All five values are saved as JSON strings because Bundle cannot hold these objects
            // directly.
            string datasets = JsonConvert.SerializeObject(ViewModel.Datasets);
            string selectedGroupListItem = JsonConvert.SerializeObject(ViewModel.SelectedGroupListItem);
            string savingsGroup = JsonConvert.SerializeObject(ViewModel.SavingsGroup);
            string savingsGroups = JsonConvert.SerializeObject(ViewModel.SavingsGroups);
            string filterText = JsonConvert.SerializeObject(ViewModel.FilterText);

            outState.PutString(DatasetsBundleKey, datasets);
            outState.PutString(SelectedGroupListItemBundleKey, selectedGroupListItem);
            outState.PutString(SavingsGroupBundleKey, savingsGroup);
            outState.PutString(SavingsGroupsBundleKey, savingsGroups);
            outState.PutString(FilterTextBundleKey, filterText);
        }
    }
}
