/*
 * Settings screen that shows the current UI language and lets the user change it. OnCreate sets up
 * the toolbar with a back arrow, then SetLanguageSelection runs. It reads the "lang" preference,
 * applies it as the thread and default culture, shows the language's name, and makes that name
 * open LanguageFragment. When the user confirms there, this activity is finished and started
 * again.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Preferences;
using Android.Views;
using Android.Widget;
using MvvmCross.Droid.Support.V7.AppCompat;
using Alnetor.Core;
using System.Globalization;
using System.Threading;
using ToolBar = Android.Support.V7.Widget.Toolbar;

namespace Alnetor.Droid.Views.OnBoarding
{
	[Activity(ScreenOrientation = ScreenOrientation.Portrait)]
	public class LanguageScreen : MvxAppCompatActivity 
	{
		/// <summary>
		/// Tag used when showing LanguageFragment.
		/// </summary>
		public static readonly string LanguageFragmentTag = "LanguageFragment";

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.lang_view);

			var toolBar = FindViewById<ToolBar>(Resource.Id.toolbar);

			var layoutMessage = FindViewById<TextView>(Resource.Id.langMessage);
			layoutMessage.Text = AppResources.SelectedLanguageIs;

			SetSupportActionBar(toolBar);
			SupportActionBar.Title = AppResources.Language; 
			SupportActionBar.SetDisplayHomeAsUpEnabled(true);
			SupportActionBar.SetHomeAsUpIndicator(Resource.Mipmap.left_arrow);

            SetLanguageSelection();
        }

        public void SetLanguageSelection()
        {
            var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(this);
            var key = "lang";
            // An empty string is returned when no language has been saved yet.
            var langDefValue = sharedPreferences.GetString(key, "");

            // With no saved value, new CultureInfo("") gives the invariant culture.
            CultureInfo cultInfo = new CultureInfo(langDefValue);
            Thread.CurrentThread.CurrentUICulture = cultInfo;
            Thread.CurrentThread.CurrentCulture = cultInfo;
            CultureInfo.DefaultThreadCurrentCulture = cultInfo;
            CultureInfo.DefaultThreadCurrentUICulture = cultInfo;

            var txtView1 = FindViewById<TextView>(Resource.Id.txtViewLang);
            // An empty or unrecognised code leaves the text as the layout defines it.
            switch (langDefValue)
            {
                case "en-GB":
                    txtView1.Text = "English";
                    break;

                case "sw-KE":
                    txtView1.Text = "Swahili";
                    break;

                case "fr-FR":
                    txtView1.Text = "Français";
                    break;

                case "es-ES":
                    txtView1.Text = "Español";
                    break;

                case "pt-PT":
                    txtView1.Text = "Português";
                    break;
                case "so-SO":
                    txtView1.Text = "Somali";
                    break;

            }

            txtView1.Click += (object sender, System.EventArgs e) =>
            {
                // This uses the platform FragmentManager because LanguageFragment derives from
                // Android.App.DialogFragment, not the support-library version.
                var transaction = FragmentManager.BeginTransaction();
                // Not cancelable, so Back or an outside tap cannot close it; only Confirm does.
                var dialogFragment = new LanguageFragment { Cancelable = false };
                dialogFragment.Show(transaction, LanguageFragmentTag);
            }; 
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
		{

			// The toolbar's home button is handled as a back press.
			if (item.ItemId == Android.Resource.Id.Home)
			{
				OnBackPressed();
				// Returning true marks the item as handled, so the base class does not process it
				// again.
				return true;
			}

			return base.OnOptionsItemSelected(item);
		}
	}
}
