/*
 * Shows the privacy policy, an HTML string resource, in a WebView under a toolbar whose back arrow
 * acts as a back press.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Webkit;
using MvvmCross.Droid.Support.V7.AppCompat;
using ToolBar = Android.Support.V7.Widget.Toolbar;

namespace Alnetor.Droid.Views.OnBoarding
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
	public class PrivacyPolicy : MvxAppCompatActivity
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.privacy_policy);
			var toolBar = FindViewById<ToolBar>(Resource.Id.toolbar);

			SetSupportActionBar(toolBar);
			SupportActionBar.Title = Core.AppResources.Privacy;
			SupportActionBar.SetDisplayHomeAsUpEnabled(true);
			SupportActionBar.SetHomeAsUpIndicator(Resource.Mipmap.left_arrow);

            WebView webView = FindViewById<WebView>(Resource.Id.tvPrivacy);
            var data = GetString(Resource.String.privacy);
            // With a null base URL, relative links in the HTML have no base to resolve against.
            webView.LoadDataWithBaseURL(null, data, "text/html", "utf-8", null);
            webView.Settings.JavaScriptEnabled = true;
             
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{

			// The toolbar's home arrow is treated as a back press.
			if (item.ItemId == Android.Resource.Id.Home)
			{
				OnBackPressed();
				return true;
			}

			return base.OnOptionsItemSelected(item);
		}
	}
}
