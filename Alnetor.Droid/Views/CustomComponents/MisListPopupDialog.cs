using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using MvvmCross.Droid.Support.V7.AppCompat;
using Alnetor.Core;
using Alnetor.Core.ViewModels.OnBoarding;
using Alnetor.Droid.Views.UiComponents;

namespace Alnetor.Droid.Views.CustomComponents
{
    /// <summary>
    /// Lists the information systems of the host activity's LoginViewModel; tapping one makes it
    /// the selected Mis.
    /// </summary>
    public class MisListPopupDialog : DialogFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // Shown by the activity without a view model of its own, so it uses the activity's.
            var viewModel = (LoginViewModel)((MvxAppCompatActivity)Activity).ViewModel;
            var misList = viewModel.MisList;

            var view = inflater.Inflate(Resource.Layout.mis_list_popup, container, false);
            view.FindViewById<TextView>(Resource.Id.misListTitle).Text = AppResources.MisName;
            var listView = view.FindViewById<ListView>(Resource.Id.misListView);
            listView.Adapter = new OptionListAdapter(misList.Select(m => new KeyValue { Key = m.IdOnServer, Value = m.InstitutionName }).ToList(), Activity);
            listView.ItemClick += (sender, e) => viewModel.SelectedMis = misList[e.Position];
            return view;
        }
    }
}
