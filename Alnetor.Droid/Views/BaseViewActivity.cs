/*
 * Base activity for MvvmCross AppCompat views, providing dialog, progress and toolbar helpers and
 * keeping the user session across activity recreation. OnSaveInstanceState serializes the current
 * Session to JSON in the saved bundle, and OnCreate deserializes it back into the session provider
 * when the activity is recreated with that bundle. OnCreate also builds the progress dialog, so
 * ShowProgress can only be set after OnCreate has run. ShowProgress and ShowPopupDialog are
 * bindable flags whose setters show or hide their dialogs, and DialogMessage supplies the progress
 * text.
 */
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.OS;
using Android.Widget;
using Alnetor.Core.Services.Logging;
using Alnetor.Core.InversionOfControl;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Core.ViewModels;
using Alnetor.Droid.Views.CustomComponents;
using System;
using Android.Views;
using Alnetor.Core.Services.OnBoarding.Users;
using Newtonsoft.Json;
using MvvmCross.Platform;
using Alnetor.Droid.Views.CustomComponents.CoreDialogs;
using Android.Content;
using Alnetor.Core.Services.Device;
using Android.Support.V4.Content;
using Android.Graphics;
using Alnetor.Core;
using Android.Support.V4.App;
using Alnetor.Droid.Views.OnBoarding.Dashboard;
using Alnetor.Droid.Views.UiComponents;

namespace Alnetor.Droid.Views
{
    public abstract class BaseViewActivity<TMvxViewModel> : MvxAppCompatActivity<TMvxViewModel>
        where TMvxViewModel : class, IMvxViewModel
    {
        /// <summary>
        /// Manages and shows default Error , Info , Confrimation Dialogs
        /// </summary>
        /// <value>The dialogs.</value>
        public BindableDialogHolder Dialogs
        {
            // Built on first read, so the bound holder is the one that gets configured.
            get { return _dialogs ?? (_dialogs = new BindableDialogHolder(this)); }
        }

        /// <summary>
        /// Shows the date picker.
        /// </summary>
        protected void ShowDatePicker()
        {
            DatePickerFragment dialog;
            // Reuses a date picker that already has the tag, and returns without showing it again
            // when it is already added.
            Fragment prev = SupportFragmentManager.FindFragmentByTag(UiComponents.DatePickerFragment.TAG);
            var ft = SupportFragmentManager.BeginTransaction();
            if (prev != null)
            {
                dialog = (DatePickerFragment)prev;
                if (dialog.IsAdded) return;
            }
            else
            {
                dialog = new DatePickerFragment();
            }
            // No title argument and no target fragment are given, so the picker's title is empty
            // and its listener comes from this activity through OnAttach.
            dialog.Show(ft, UiComponents.DatePickerFragment.TAG);
        }
        /// <summary>
        /// Adds the toolbar to the activity
        /// </summary>
        /// <param name="title">The toolbar title.</param>
        protected void AddToolBar(string title)
        {
            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.Title = title;

            // Exact type comparison: only DashboardView writes the title into the toolbar's own
            // TextView and gets no up arrow, while any other type, including a subclass of
            // DashboardView, gets the up indicator.
            if (GetType() == typeof(DashboardView))
            {
                toolbar.FindViewById<TextView>(Resource.Id.textview_title).Text = title;
            }
            else
            {
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.abc_ic_ab_up_indicator);
            }
        }

        private MisListPopupDialog _misListDialog;
        /// <summary>
        /// Bundle key used both to write the session JSON in OnSaveInstanceState and to read it in
        /// OnCreate.
        /// </summary>
        public const string SessionBundleKey = "SessionBundleKey";

        /// <summary>
        /// Settable from outside but readable only here; ShowProgress copies it into the dialog
        /// each time progress is shown.
        /// </summary>
        public string DialogMessage { private get; set; }

        private BindableDialogHolder _dialogs;

        private ILoggingService _logger;

        private bool _showProgress;
        private BindableProgress _progressDialog;
        private bool _showPopupDialog;

        /// <summary>
        /// _progressDialog is built in OnCreate, so this is set after it. The message comes from
        /// the current DialogMessage.
        /// </summary>
        public bool ShowProgress
        {
            get { return _showProgress; }
            set
            {
                _showProgress = value;
                if (value)
                {
                    // The message is taken when the dialog is shown, so DialogMessage has to be
                    // set before ShowProgress becomes true.
                    _progressDialog.SetMessage(DialogMessage);
                    _progressDialog.Show();
                }
                else
                {
                    _progressDialog.Hide();
                }
            }
        }
        /// <summary>
        /// Each true creates and shows a new popup and keeps only the newest reference; false
        /// dismisses that newest one, or does nothing if none was ever shown.
        /// </summary>
        public bool ShowPopupDialog
        {
            get { return _showPopupDialog; }
            set
            {
                _showPopupDialog = value;
                if (value)
                {
                    var ft = SupportFragmentManager.BeginTransaction();
                    _misListDialog = new MisListPopupDialog();

                    _misListDialog.Show(ft, "dialog fragments");
                }
                else
                {
                    if (_misListDialog == null) return;
                    _misListDialog.Dismiss();
                }
            }
        }

        protected ILoggingService Logger;
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            var sessionProvider = Alnetor.Core.InversionOfControl.Ioc.Resolve<ISessionProvider>();

            // Without a session nothing is written, so on restore OnCreate finds no JSON and
            // leaves the provider's session untouched.
            if (sessionProvider.UserSession == null)
            {
                return;
            }

            // Uses default serializer settings; OnCreate must read it back with matching settings
            // as a Session.
            var json = JsonConvert.SerializeObject(sessionProvider.UserSession, new JsonSerializerSettings());

            outState.PutString(SessionBundleKey, json);
        }



        protected override void OnCreate(Bundle inState)
        {
            base.OnCreate(inState);
            _progressDialog = new BindableProgress(this);
            Logger = Alnetor.Core.InversionOfControl.Ioc.Resolve<ILoggingService>();

            // inState is null on a first launch and non-null when the activity is being recreated.
            if (inState != null)
            {
                var json = inState.GetString(SessionBundleKey);
                if (string.IsNullOrEmpty(json))
                {
                    return;
                }
                var sessionProvider = Mvx.Resolve<ISessionProvider>();
                var session = JsonConvert.DeserializeObject<Session>(json,
                    new JsonSerializerSettings());
                // Replaces the provider's session with the deserialized copy, so the user's
                // session survives recreation of the activity.
                sessionProvider.UserSession = session;
            }
        }
       

        protected Android.Graphics.Color GetColour(int colorRes)
        {
            var color = ContextCompat.GetColor(this, colorRes);
            Android.Graphics.Color androidColor = new Android.Graphics.Color(color);
            return androidColor;
        }

        protected void ShowAbout()
        {
            Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(this);
            Android.App.AlertDialog alert = dialog.Create();
            var deviceInfo = Ioc.Resolve<IInformation>();
            alert.SetTitle(Resource.String.about_title);
            // The message has three label-and-value lines, app version, core version, then build
            // time, joined by newlines, with no newline after the last.
            string versionText = string.Format("{0}: {1}\n", AppResources.AppVersion, deviceInfo.DeviceAppVersion);
            string coreVersionText = string.Format("{0}: {1}\n", AppResources.CoreVersion, deviceInfo.CoreVersion);
            string buildTimeText = string.Format("{0}: {1}", AppResources.BuildTime, deviceInfo.BuildTime);
            var message = versionText + coreVersionText + buildTimeText;

            alert.SetMessage(message);
            // The OK button only dismisses the dialog.
            alert.SetButton(GetString(Resource.String.str_ok), (s, eventArgs) =>
            {
                alert.Dismiss();
            });
            alert.Show();
        }
    }
}
