/*
 * Screen shown when no trainer is available. It displays LoginViewModel.serverMessage and offers a
 * logout button, which closes the current activity and starts LoginView without a transition
 * animation.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using Alnetor.Core;
using Alnetor.Core.ViewModels.OnBoarding;
using Alnetor.Droid.Views.OnBoarding.Login;

namespace Alnetor.Droid.Views.OnBoarding
{
    public class FragmentNoTrainers : BaseMvxFragment
    {
        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = this.BindingInflate(Resource.Layout.no_trainer, container, false);
            Button _btnLogOut = view.FindViewById<Button>(Resource.Id.btnLogOut);
			var _tvServerMessage = view.FindViewById<TextView>(Resource.Id.tvServerMessage);
			_tvServerMessage.Text = LoginViewModel.serverMessage;
			 
			_btnLogOut.Text = AppResources.Logout;
            _btnLogOut.Click += logOutAction;

            return view;
        }


        void logOutAction(object sender, System.EventArgs e)
        {
            // The current activity is finished so Back from the login screen cannot return here;
            // StartActivity still works because the activity is not yet destroyed.
            Activity.Finish();
            Intent intent = new Intent(Activity, typeof(LoginView));
            // SetFlags replaces every existing flag with just NoAnimation, which suppresses the
            // transition.
            intent.SetFlags(ActivityFlags.NoAnimation);
            StartActivity(intent);
        }

        LoginViewModel LoginViewModel
        {
			get { return (LoginViewModel)ViewModel; }
        }
    }
}
