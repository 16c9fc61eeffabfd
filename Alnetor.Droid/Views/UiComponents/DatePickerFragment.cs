/*
 * Dialog fragment with a DatePicker, a title from its arguments and Cancel and Done buttons. Done
 * reads the picker into a DateTime, dismisses the dialog and passes the date to the listener's
 * GetDate; Cancel dismisses and calls CancelButton. The listener is taken from the host context in
 * OnAttach, or, if that context does not implement IDatePickerListener, from TargetFragment when a
 * button is pressed.
 */
using Android.OS;
using Android.Views;
using Android.Support.V4.App;
using System;
using Android.Widget;
using Alnetor.Droid.Views.CustomComponents.CoreDialogs;
using Android.Content;

namespace Alnetor.Droid.Views.UiComponents
{
    /// <summary>
    /// This class is used to show a date picker to the user.
    /// </summary>
    public class DatePickerFragment : DialogFragment
    {
        #region Fields

        /// <summary>
        /// The value is "X:DATEPICKERFRAGMENT"; both base view classes look up existing pickers by
        /// this tag so they do not open a second one.
        /// </summary>
        public static readonly string TAG = "X:" + typeof(DatePickerFragment).Name.ToUpper();

        public const string TitleBundleKey = "TitleBundleKey";

        private int day;
        private int month;
        private int year;
        private DatePicker datePicker;
        private IDatePickerListener _listener;

        #endregion

        #region DesignerView

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetStyle(DialogFragment.StyleNoTitle, 0);
            this.Cancelable = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view =  inflater.Inflate(Resource.Layout.fragment_datepicker, container, false);
            datePicker = view.FindViewById<DatePicker>(Resource.Id.datePicker1);
            var tvTitle = view.FindViewById<TextView>(Resource.Id.tvTitle);

            // Without arguments the title is null and the title view stays empty.
            string title = this.Arguments?.GetString(DatePickerFragment.TitleBundleKey);
            tvTitle.Text = title;

            var btnCancel = view.FindViewById<Button>(Resource.Id.btnCancel);
            btnCancel.Text = Alnetor.Core.AppResources.Cancel;

            var btnDone = view.FindViewById<Button>(Resource.Id.btnDone);
            btnDone.Text = Alnetor.Core.AppResources.Done;

            btnDone.Click += DoneOnClick;
            btnCancel.Click += CancelOnClick;

            return view;
        }

        /// <summary>
        /// Returns milliseconds since 1970-01-01 as Java expects, for example 1970-01-02 gives
        /// 86,400,000; earlier dates throw ArgumentException.
        /// </summary>
        private long GetMaxDate(DateTime dt)
        {
            DateTime jan1st1970 = new DateTime(1970, 1, 1);
            if (dt.CompareTo(jan1st1970) < 0)
            {
                throw new ArgumentException("Must be >= Java's min DateTime of 1/1970");
            }
            return (long)(dt - jan1st1970).TotalMilliseconds;
        }

        #endregion

        #region Event Handlers

        void CancelOnClick(object sender, EventArgs eventArgs)
        {
            this.Dismiss();

            if (_listener == null)
            {
                // Hard cast: a target that does not implement the interface throws, and a missing
                // target leaves the listener null.
                this._listener = (IDatePickerListener)TargetFragment;
            }

            _listener.CancelButton();
        }

        /// <summary>
        /// This event is triggered when the user presss the Done button. It is used to initialise
        /// DateTime and pass it back to the TargetFragment via GetDate.
        /// </summary>
        void DoneOnClick(object sender, EventArgs eventArgs)
        {
            this.day = datePicker.DayOfMonth;
            // DatePicker months run from 0 to 11, hence the +1 below: March is read as 2 and
            // becomes month 3.
            this.month = datePicker.Month;
            this.year = datePicker.Year;
            DateTime date = new DateTime(year, month + 1, day);

            // The dialog is dismissed before the listener is notified.
            this.Dismiss();

            if (_listener == null)
            {
                this._listener = (IDatePickerListener)TargetFragment;
            }

            _listener.GetDate(date);
        }

        #endregion

        #region Methods

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // The as cast gives null when the host does not implement the interface, which leaves
            // the button handlers to fall back to TargetFragment.
            this._listener = context as IDatePickerListener;
        }

        public interface IDatePickerListener
        {
            void GetDate(DateTime date);
            void CancelButton();
        }

        public override void OnResume()
        {
            int height = Resources.GetDimensionPixelSize(Resource.Dimension.date_picker_width);
            int width = ViewGroup.LayoutParams.MatchParent;
            // The picker spans the full width; the dimension gives its height.
            Dialog.Window.SetLayout(width, height);
            base.OnResume();
        }

        #endregion
    }
}
