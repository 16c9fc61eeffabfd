/*
 * Base class for MvvmCross support fragments, with helpers that open a date picker or an
 * option-list dialog, set the action bar title and resolve colour resources. Each dialog helper
 * first looks up a fragment with the dialog's tag and does nothing if one is found, so repeated
 * calls do not stack dialogs. When a target fragment is given, the dialog is linked to it with
 * request code 300 so it can report its result back to that fragment.
 */
using MvvmCross.Droid.Support.V4;
using MvvmCross.Core.ViewModels;
using Alnetor.Droid.Views.UiComponents;
using System.Globalization;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using System.Collections.Generic;
using Newtonsoft.Json;
using Android.Support.V7.Widget;
using Android.Content;

namespace Alnetor.Droid.Views
{
    public abstract class BaseMvxFragment : MvxFragment
    {
        protected void ShowDatePicker(Fragment targetFragment, string title)
        {
            // When a dialog with this tag already exists, the whole method does nothing.
            var prev = Activity.SupportFragmentManager.FindFragmentByTag(DatePickerFragment.TAG) as DialogFragment;
            var ft = Activity.SupportFragmentManager.BeginTransaction();

            if (prev == null)
            {
                prev = new DatePickerFragment();
                if (targetFragment != null)
                {
                    prev.SetTargetFragment(targetFragment, 300);
                }

                var bundle = new Bundle();
                bundle.PutString(DatePickerFragment.TitleBundleKey, title);
                prev.Arguments = bundle;

                // Takes the language part of the current culture name, for example "fr-CA" gives
                // "fr", and makes it the Java default locale so the picker is shown in that
                // language; this changes the default locale for the whole process.
                var lang = CultureInfo.CurrentCulture.Name.Split('-')[0];
                Java.Util.Locale.Default = new Java.Util.Locale(lang);

                prev.Show(ft, DatePickerFragment.TAG);
            }
        }

        protected void ShowOptionList(List<KeyValue> options, string title, Fragment targetFragment = null)
        {
            OptionListDialogFragment prev = Activity.SupportFragmentManager.FindFragmentByTag("OptionListDialogFragmentTag") as OptionListDialogFragment;
            FragmentTransaction ft = Activity.SupportFragmentManager.BeginTransaction();

            if (prev == null)
            {
                prev = new OptionListDialogFragment();
                var bundle = new Bundle();

                bundle.PutString("TitleBundleKey", title);
                // A Bundle holds strings, so the option list is passed as JSON under
                // "OptionsBundleKey" alongside the title.
                bundle.PutString("OptionsBundleKey", JsonConvert.SerializeObject(options));
                prev.Arguments = bundle;

                if (targetFragment != null)
                {
                    prev.SetTargetFragment(targetFragment, 300);
                }
                prev.Show(ft, "OptionListDialogFragmentTag");
            }
        }

        protected void SetActionBarTitle(string newTitle)
        {
            var appCompatActivity = Activity as AppCompatActivity;
            // Returns silently when the host activity is not an AppCompatActivity or has no
            // support action bar.
            if (appCompatActivity == null)
                return;
            var actionbar = appCompatActivity.SupportActionBar;
            if (actionbar == null)
                return;
            actionbar.Title = newTitle;
        }

        protected Android.Graphics.Color GetColor(int colorRes)
        {
            // ContextCompat.GetColor returns a packed ARGB int, which is wrapped in an Android
            // Color.
            var color = ContextCompat.GetColor(Activity, colorRes);
            Android.Graphics.Color androidColor = new Android.Graphics.Color(color);
            return androidColor;
        }
    }
}
