/*
 * Dialog for choosing one of six UI languages. When opened, it checks the radio button matching
 * the saved "lang" preference; when hosted by SplashScreen it checks English instead. On Confirm,
 * the checked button's label is mapped to a culture code. That code is saved under "lang" and
 * applied to the current thread and to the default thread cultures. Then either LoginView is
 * started (from SplashScreen) or the host activity is replaced by a fresh LanguageScreen.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Runtime; 
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using Alnetor.Core;
using Alnetor.Droid.Views.OnBoarding.Login;
using System.Globalization;
using System.Threading;

namespace Alnetor.Droid.Views.OnBoarding
{
    class LanguageFragment : DialogFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
     
            View view = inflater.Inflate(Resource.Layout.select_language, container, false);

            var textView1 = view.FindViewById<TextView>(Resource.Id.tvSelectMessage);
            textView1.Text = AppResources.SelectLanguagePrompt;

            var radEng = view.FindViewById<RadioButton>(Resource.Id.radEng);
            var radSwa = view.FindViewById<RadioButton>(Resource.Id.radSw);
            var radFr = view.FindViewById<RadioButton>(Resource.Id.radFr);
            var radSp = view.FindViewById<RadioButton>(Resource.Id.radSp);
            var radPo = view.FindViewById<RadioButton>(Resource.Id.radPo);
            var radSm = view.FindViewById<RadioButton>(Resource.Id.radSm);
            var _btnConfirm = view.FindViewById<Button>(Resource.Id.btnConfirm);
			_btnConfirm.Text = AppResources.Confirm;

			// An empty or unrecognised saved value matches no case below and leaves every button
			// unchecked.
			if (Activity.GetType() != typeof(SplashScreen))
            {
                var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(Activity);
                var key = "lang";
                var langDefValue = sharedPreferences.GetString(key, "");
                // These codes must stay in step with those written by the Confirm handler and read
                // by LanguageScreen.
                switch (langDefValue)
                {
                    case "en-GB":
                        radEng.Checked = true;
                        break;

                    case "sw-KE":
                        radSwa.Checked = true;
                        break;

                    case "fr-FR":
                        radFr.Checked = true;
                        break;

                    case "es-ES":
                        radSp.Checked = true;
                        break;

                    case "pt-PT":
                        radPo.Checked = true;
                        break;

                    case "so-SO":
                        radSm.Checked = true;
                        break;
                }
            }
            else
            {
                radEng.Checked = true;
            }
            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            var btnConfirm = view.FindViewById<Button>(Resource.Id.btnConfirm);
            var rGroup = view.FindViewById<RadioGroup>(Resource.Id.radGroup);
            btnConfirm.Click += (object sender, System.EventArgs e) =>
            {
                // Relies on one button being checked; with none, CheckedRadioButtonId is -1 and no
                // view is found.
                var radioButton = view.FindViewById<RadioButton>(rGroup.CheckedRadioButtonId);

                var itemName = radioButton.Text;
                var lang = "";

                // The mapping uses the button's visible text, so these strings must match the
                // layout labels exactly. Any other label, for example a translated "English",
                // falls back to en-GB.
                switch (itemName)
                {
                    case "English":
                        lang = "en-GB";
                        break;
                    case "Swahili":
                        lang = "sw-KE";
                        break;
                    case "Français":
                        lang = "fr-FR";
                        break;
                    case "Español":
                        lang = "es-ES";
                        break;
                    case "Português":
                        lang = "pt-PT";
                        break;
                    case "Somali":
                        lang = "so-SO";
                        break;
                    default:
                        lang = "en-GB";
                        break;
                }
                
                var edit = PreferenceManager.GetDefaultSharedPreferences(Activity).Edit();
                edit.PutString("lang", lang);
                // Apply updates the in-memory preferences at once and writes to disk in the
                // background, so the restarted screen reads the new value.
                edit.Apply();

				Dialog.Dismiss();
                CultureInfo cultInfo = new CultureInfo(lang);
                Thread.CurrentThread.CurrentUICulture = cultInfo;
                Thread.CurrentThread.CurrentCulture = cultInfo;
                // Setting the defaults as well as the current thread makes threads created later
                // use the new culture too.
                CultureInfo.DefaultThreadCurrentCulture = cultInfo;
                CultureInfo.DefaultThreadCurrentUICulture = cultInfo;

                // From SplashScreen the flow continues to login. Otherwise the host is finished
                // and LanguageScreen is started again without animation, so its texts are reloaded
                // under the new culture.
                if (Activity.GetType() == typeof(SplashScreen))
                {
                    var intent = new Intent(Activity, typeof(LoginView));
					StartActivity(intent);
                }
                else
                {   
                    Activity.Finish();
                    Intent intent = new Intent(Activity, typeof(LanguageScreen));
                    intent.SetFlags(ActivityFlags.NoAnimation);
                    StartActivity(intent);
                }
            };
        }
      
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            // The title bar must be removed before base.OnActivityCreated sets the dialog's
            // content view.
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            base.OnActivityCreated(savedInstanceState);
        }
    }
}
