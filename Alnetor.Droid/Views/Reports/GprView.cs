/*
 * Activity that hosts FragmentGpr for the group performance report. OnCreate sets the layout and
 * toolbar, attaches an analytics provider before logging the screen event, and then loads the
 * fragment. LoadCurrentFragment reuses a fragment already registered under the tag, or creates
 * one, gives it this activity's ViewModel, and places it in group_details_frame_layout.
 */
using Android.App;
using Android.Content.PM;
using Alnetor.Core.Services.Reports;
using Alnetor.Droid.Services.Analytics;
using Alnetor.Droid.Views.SavingsGroups;

namespace Alnetor.Droid.Views.Reports
{
    [Activity(MainLauncher = false, ScreenOrientation = ScreenOrientation.Portrait, ParentActivity = typeof(SavingsGroupListingView))]
    public class GprView : BaseViewActivity<GprReportViewModel>
    {
        protected const string CurrentFragmentTag = "CurrentFragmentTag";
        private MvvmCross.Droid.Support.V4.MvxFragment _fragment;

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);


            SetContentView(Resource.Layout.home_list);

            AddToolBar(Core.AppResources.GroupPerformanceReport);

            // The provider must be assigned before LogEvent is called on it on the next line.
            ViewModel.AnalyticsService.AnalyticsProvider = new AnalyticsProvider(this);
            ViewModel.AnalyticsService.AnalyticsProvider.LogEvent("screen_performance_report");

            LoadCurrentFragment();
        }

        void LoadCurrentFragment()
        {
            // After the activity is recreated, the fragment manager may already hold the fragment
            // under this tag; reusing it avoids adding a second copy.
            _fragment = SupportFragmentManager.FindFragmentByTag(CurrentFragmentTag) as MvvmCross.Droid.Support.V4.MvxFragment;

            var transaction = SupportFragmentManager.BeginTransaction();

            if (_fragment == null)
            {
                _fragment = new FragmentGpr();
            }

            // ViewModel is assigned every time, including for a reused fragment, so it always uses
            // this activity's model.
            _fragment.ViewModel = ViewModel;
            transaction.Replace(Resource.Id.group_details_frame_layout, _fragment, CurrentFragmentTag);
            transaction.Commit();
        }
    }
}
