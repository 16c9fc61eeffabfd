using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Alnetor.Core;
using Alnetor.Core.ViewModels.DatasetManipulation;
using Alnetor.Droid.Views.OnBoarding.Dashboard;

namespace Alnetor.Droid.Views.DatasetManipulation
{
    /// <summary>
    /// Picks the group to add a data set to: the list follows the search text (bound in the
    /// layout), tapping a row selects its group, and the confirm button adds the data set.
    /// </summary>
    [Activity(ParentActivity = typeof(DashboardView), ScreenOrientation = ScreenOrientation.Portrait)]
    public class AddDatasetSelectGroupView : BaseViewActivity<AddDatasetSelectGroupViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.add_dataset_select_group);
            AddToolBar(AppResources.AddDataset);

            FindViewById<EditText>(Resource.Id.addDatasetSearch).Hint = AppResources.Search;
            FindViewById<Button>(Resource.Id.addDatasetConfirm).Text = AppResources.Confirm;
            FindViewById<ListView>(Resource.Id.addDatasetGroupList).ItemClick += (sender, e) =>
                ViewModel.SelectedGroupId = ViewModel.SavingsGroups[e.Position].IdOnServer;
        }
    }
}
