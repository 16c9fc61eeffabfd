using System.Globalization;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Preferences;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Alnetor.Droid.Views.OnBoarding;

namespace Alnetor.Droid
{
    /// <summary>
    /// The launcher: sets up the app, asks for the language at first launch (the picker then opens
    /// the login), and otherwise applies the stored language and starts the first view model.
    /// </summary>
    [Activity(MainLauncher = true, NoHistory = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashScreen : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            new Setup(ApplicationContext).Initialize();

            var lang = PreferenceManager.GetDefaultSharedPreferences(this).GetString("lang", "");
            if (string.IsNullOrEmpty(lang))
            {
                var dialogFragment = new LanguageFragment { Cancelable = false };
                dialogFragment.Show(FragmentManager.BeginTransaction(), LanguageScreen.LanguageFragmentTag);
                return;
            }

            var cultInfo = new CultureInfo(lang);
            CultureInfo.CurrentUICulture = cultInfo;
            CultureInfo.CurrentCulture = cultInfo;
            CultureInfo.DefaultThreadCurrentCulture = cultInfo;
            CultureInfo.DefaultThreadCurrentUICulture = cultInfo;
            Mvx.Resolve<IMvxAppStart>().Start();
        }
    }
}
