/*
 * Builds the dataset data-collection form. It inflates the layout with MvvmCross bindings, fills
 * every section title and label from AppResources, and records each input with its label as an
 * AndroidFormField, so the base class can colour and focus the fields that validation errors name.
 * The meeting date comes from a date picker that calls back into GetDate, and the end-of-cycle
 * share-out answer comes from two radio buttons; both write plain strings into the view model's
 * DatasetDataContent. In Edit mode the radio choice is restored from the stored value and the
 * previous-value views are hidden. Errors already held under the Dataset key are shown before the
 * view is returned.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using Alnetor.Core.Enums;
using Alnetor.Core.ViewModels.DatasetManipulation;
using AppResources = Alnetor.Core.AppResources;
using Alnetor.Droid.Views.UiComponents;

namespace Alnetor.Droid.Views.DatasetManipulation
{
    /// <summary>
    /// Implementing DatePickerFragment.IDatePickerListener lets the fragment pass itself to
    /// ShowDatePicker; GetDate and CancelButton are the callbacks the picker uses.
    /// </summary>
    public class DatasetFragment : DatasetFragmentBase, DatePickerFragment.IDatePickerListener
    {
        /// <summary>
        /// These TextViews are found by the Prev* ids in SetupPeviousFields and collapsed by
        /// HidePreviousFields when the view model is in Edit mode.
        /// </summary>
        private TextView _prevDateOfDataCollection;
        private TextView _prevMembersNow;
        private TextView _prevRegisteredWomen;
        private TextView _prevAttendance;
        private TextView _prevDropouts;
        private TextView _prevSavingsThisCycle;
        private TextView _prevValueOfLoansOutstanding;
        private TextView _prevNoOfLoansOutstanding;
        private TextView _prevWriteOffs;
        private TextView _prevLoanFundInBox;
        private TextView _prevBankBalance;
        private TextView _prevSocialFundBalance;
        private TextView _prevPropertyNow;
        private TextView _prevExternalDebts;
        private TextView _prevdividendsPaid;

        /// <summary>
        /// This is a TextView rather than an EditText, so the date is entered only through the
        /// picker that opens on a tap. It is also registered as the DateOfDataCollection form
        /// field, so validation errors can mark it.
        /// </summary>
        private TextView _meetingDate;
        /// <summary>
        /// The two buttons answer the end-of-cycle share-out question. Their clicks are translated
        /// into "Yes" or "No" strings on the view model.
        /// </summary>
        private RadioButton _radioYes;
        private RadioButton _radioNo;

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedState)
        {
            base.OnCreateView(inflater, container, savedState);
            // BindingInflate inflates through the MvvmCross binding context, so bindings declared
            // in the layout attach to the view model. attachToRoot is false because the fragment's
            // container adds the returned view itself.
            var view = this.BindingInflate(Resource.Layout.DataCollectionView, container, false);
            
            // The list is rebuilt on every OnCreateView, so a recreated view never holds
            // references to views from an earlier inflation. It must be complete before ShowErrors
            // runs at the end of this method, because ShowErrorInField and FocusField look fields
            // up here.
            FormFields = new System.Collections.Generic.List<AndroidFormField>();
            // The base class's ShowErrors, ClearAllErrors and CloseErrorsClick all use these three
            // views, so they are assigned before any of those can run.
            ErrorsAndWarnings = view.FindViewById<LinearLayout>(Resource.Id.ErrorAndWarningsBox);
            ErrorsAndWarningsHolder = view.FindViewById<RelativeLayout>(Resource.Id.ErrorAndWarningHolder);
            CloseErrors = view.FindViewById<TextView>(Resource.Id.CloseErrors);

            // Minimise is the same text the expanded branch of CloseErrorsClick sets, so the
            // button starts out labelled for collapsing the box.
            CloseErrors.Text = AppResources.Minimise;
            CloseErrors.Click += CloseErrorsClick;

            //Member information
            var memberInformation = view.FindViewById<TextView>(Resource.Id.MemberInformationTitle);
            memberInformation.Text = AppResources.MemberInfoHeader;
            _meetingDate = view.FindViewById<TextView>(Resource.Id.CollectDataDateValue);
            var dateOfDataCollectionLabel = view.FindViewById<TextView>(Resource.Id.CollectDataDateLabel);
            dateOfDataCollectionLabel.Text = AppResources.DateOfDataCollection;
            // Each name string is matched against FormField.Name in validation errors. If a name
            // does not match, the error still appears in the list, but its field is neither
            // highlighted nor focused.
            FormFields.Add(new AndroidFormField("DateOfDataCollection", _meetingDate, dateOfDataCollectionLabel));
            var membersNowLabel = view.FindViewById<TextView>(Resource.Id.MembersNowLabel);
            var membersNow = view.FindViewById<EditText>(Resource.Id.MembersNowValue);
            membersNowLabel.Text = AppResources.RegisteredMembers;
            FormFields.Add(new AndroidFormField("Members", membersNow, membersNowLabel));
            var registeredWomenLabel = view.FindViewById<TextView>(Resource.Id.RegisteredWomenLabel);
            var registeredWomen = view.FindViewById<EditText>(Resource.Id.RegisteredWomenValue);
            registeredWomenLabel.Text = AppResources.NoOfWomen;
            FormFields.Add(new AndroidFormField("Women", registeredWomen, registeredWomenLabel));

            var attendanceLabel = view.FindViewById<TextView>(Resource.Id.AttendanceLabel);
            attendanceLabel.Text = AppResources.NoOfAttendance;
            var attendance = view.FindViewById<EditText>(Resource.Id.AttendanceValue);
            FormFields.Add(new AndroidFormField("Attendance", attendance, attendanceLabel));
            var dropoutsLabel = view.FindViewById<TextView>(Resource.Id.DropoutsLabel);
            dropoutsLabel.Text = AppResources.Dropout;
            var dropouts = view.FindViewById<EditText>(Resource.Id.DropoutsValue);
            FormFields.Add(new AndroidFormField("Dropouts", dropouts, dropoutsLabel));

            //Loan information
            var loanInformation = view.FindViewById<TextView>(Resource.Id.LoansInformationTitle);
            loanInformation.Text = AppResources.LoansAndSavingsHeader;
            var savingsThisCycleLabel = view.FindViewById<TextView>(Resource.Id.SavingsThisCycleLabel);
            savingsThisCycleLabel.Text = AppResources.Savings;
            var savingsThisCycle = view.FindViewById<EditText>(Resource.Id.SavingsThisCycleValue);
            FormFields.Add(new AndroidFormField("Savings", savingsThisCycle, savingsThisCycleLabel));
            var listValueOfloansOutstandingLabel = view.FindViewById<TextView>(Resource.Id.ValueOfLoansOutstandingLabel);
            listValueOfloansOutstandingLabel.Text = AppResources.LoanOutstanding;
            var listValueOfloansOutstanding = view.FindViewById<EditText>(Resource.Id.ValueOfLoansOutstandingValue);
            FormFields.Add(new AndroidFormField("ValueOfLoansOutstanding", listValueOfloansOutstanding, listValueOfloansOutstandingLabel));
            var noOfLoansOutstandingLabel = view.FindViewById<TextView>(Resource.Id.NoOfLoansOutstandingLabel);
            noOfLoansOutstandingLabel.Text = AppResources.LoansOutstanding;
            var noOfLoansOutstanding = view.FindViewById<EditText>(Resource.Id.NoOfLoansOutstandingValue);
            FormFields.Add(new AndroidFormField("NoOfLoansOutstanding", noOfLoansOutstanding, noOfLoansOutstandingLabel));
            var writeOffsLabel = view.FindViewById<TextView>(Resource.Id.WriteOffLabel);
            writeOffsLabel.Text = AppResources.WriteOff;
            var writeOffs = view.FindViewById<EditText>(Resource.Id.WriteOffValue);
            FormFields.Add(new AndroidFormField("WriteOffs", writeOffs, writeOffsLabel));

            var loanFundInBoxLabel = view.FindViewById<TextView>(Resource.Id.LoanFundInBoxLabel);
            loanFundInBoxLabel.Text = AppResources.LoanFundInBox;
            var loanFundInBox = view.FindViewById<EditText>(Resource.Id.LoanFundInBoxValue);
            FormFields.Add(new AndroidFormField("LoanFund", loanFundInBox, loanFundInBoxLabel));

            //Other assets and liabilities
            var otherInformation = view.FindViewById<TextView>(Resource.Id.OtherInformationTitle);
            otherInformation.Text = AppResources.OtherAssetsLiabilitiesHeader;
            var bankBankBalanceLabel = view.FindViewById<TextView>(Resource.Id.BankBalanceLabel);
            bankBankBalanceLabel.Text = AppResources.BankBalance;
            var bankBankBalance = view.FindViewById<EditText>(Resource.Id.BankBalanceValue);
            FormFields.Add(new AndroidFormField("BankBalance", bankBankBalance, bankBankBalanceLabel));
            var socialFundBalanceLabel = view.FindViewById<TextView>(Resource.Id.SocialFundBalanceLabel);
            socialFundBalanceLabel.Text = AppResources.SocialFundBalance;
            var socialFundBalance = view.FindViewById<EditText>(Resource.Id.SocialFundBalanceValue);
            FormFields.Add(new AndroidFormField("SocialBalance", socialFundBalance, socialFundBalanceLabel));
            var propertyNowLabel = view.FindViewById<TextView>(Resource.Id.PropertyNowLabel);
            propertyNowLabel.Text = AppResources.PropertyNow;
            var propertyNow = view.FindViewById<EditText>(Resource.Id.PropertyNowValue);
            FormFields.Add(new AndroidFormField("PropertyNow", propertyNow, propertyNowLabel));
            var externalDebtLabel = view.FindViewById<TextView>(Resource.Id.ExternalDebtsLabel);
            externalDebtLabel.Text = AppResources.ExternalDebts;
            var externalDebt = view.FindViewById<EditText>(Resource.Id.ExternalDebtsValue);
            FormFields.Add(new AndroidFormField("ExternalDebts", externalDebt, externalDebtLabel));

            //Dividends
            var dividends = view.FindViewById<TextView>(Resource.Id.DividendsAndShareoutTitle);
            dividends.Text = AppResources.DividendsAndShareoutHeader;

            var dividendsPaidOutLabel = view.FindViewById<TextView>(Resource.Id.DividendsPaidLabel);
            dividendsPaidOutLabel.Text = AppResources.DividendsPaidThisCycle;
            var dividendsPaidOut = view.FindViewById<EditText>(Resource.Id.DividendsPaidValue);
            FormFields.Add(new AndroidFormField("Dividends", dividendsPaidOut, dividendsPaidOutLabel));
            var isEndOfCycleSharesOutLabel = view.FindViewById<TextView>(Resource.Id.EndOfCycleShareOutLabel);
            isEndOfCycleSharesOutLabel.Text = AppResources.EndOfCycleShareout;

            // A null input means an error on IsEndOfCycle colours only this label.
            // ShowErrorInField and FocusField both stop before touching the input, so the radio
            // buttons themselves are never styled.
            FormFields.Add(new AndroidFormField("IsEndOfCycle", null, isEndOfCycleSharesOutLabel));

            _meetingDate.Click += MeetingDateOnClick;

            _radioYes = view.FindViewById<RadioButton>(Resource.Id.DialogYes);
            _radioYes.Text = AppResources.Yes;
            _radioNo = view.FindViewById<RadioButton>(Resource.Id.DialogNo);
            _radioNo.Text = AppResources.No;

            _radioYes.Click += RadioButtonOnClick;
            _radioNo.Click += RadioButtonOnClick;

            // Only the exact string "Yes" checks the Yes button; any other stored value, including
            // an empty one, checks No. Outside Edit mode neither button starts checked, and the
            // stored value is left as it is until the user taps one.
            if (DatasetViewModel.Navmode == ViewModelNavType.Edit)
            {
               if(DatasetViewModel.DatasetDataContent.VbtfIsEndCycleDividend.Value == "Yes")
                {
                    _radioYes.Checked = true;
                } else
                {
                    _radioNo.Checked = true;
                }
            }

            // This needs the inflated view. It also applies the Edit-mode hiding, because it ends
            // by calling HidePreviousFields.
            SetupPeviousFields(view);

            // Errors are looked up under the AppResources.Dataset key. They are shown only now,
            // after FormFields and the error box views are in place.
            if (DatasetViewModel.ValidationErrors.ContainsKey(AppResources.Dataset))
                ShowErrors(DatasetViewModel.ValidationErrors[AppResources.Dataset]);

            return view;
        }

        /// <summary>
        /// Looks up the fifteen previous-value TextViews into fields, then calls
        /// HidePreviousFields. The fields stay null until this has run, so HidePreviousFields must
        /// not be called earlier.
        /// </summary>
        private void SetupPeviousFields(Android.Views.View view)
        {
            _prevDateOfDataCollection = view.FindViewById<TextView>(Resource.Id.PrevCollectDataDateValue);
            _prevMembersNow = view.FindViewById<TextView>(Resource.Id.PrevMembersNowValue);
            _prevRegisteredWomen = view.FindViewById<TextView>(Resource.Id.PrevRegisteredWomenValue);
            _prevAttendance = view.FindViewById<TextView>(Resource.Id.PrevAttendanceValue);
            _prevDropouts = view.FindViewById<TextView>(Resource.Id.PrevDropoutsValue);

            _prevSavingsThisCycle = view.FindViewById<TextView>(Resource.Id.PrevSavingsThisCycleValue);
            _prevValueOfLoansOutstanding = view.FindViewById<TextView>(Resource.Id.PrevValueOfLoansOutstandingValue);
            _prevNoOfLoansOutstanding = view.FindViewById<TextView>(Resource.Id.PrevNoOfLoansOutstandingValue);
            _prevWriteOffs = view.FindViewById<TextView>(Resource.Id.PrevWriteOffsValue);
            _prevLoanFundInBox = view.FindViewById<TextView>(Resource.Id.PrevLoanFundInBoxValue);

            _prevBankBalance = view.FindViewById<TextView>(Resource.Id.PrevBankBalanceValue);
            _prevSocialFundBalance = view.FindViewById<TextView>(Resource.Id.PrevSocialFundBalanceValue);
            _prevPropertyNow = view.FindViewById<TextView>(Resource.Id.PrevPropertyNowValue);
            _prevExternalDebts = view.FindViewById<TextView>(Resource.Id.PrevExternalDebtsValue);

            _prevdividendsPaid = view.FindViewById<TextView>(Resource.Id.PrevDividendsPaidValue);

            HidePreviousFields();
        }

        /// <summary>
        /// Gone removes the views from the layout entirely, so their space collapses instead of
        /// leaving gaps. Outside Edit mode the method returns without changing anything.
        /// </summary>
        private void HidePreviousFields()
        {
            if (DatasetViewModel.Navmode != ViewModelNavType.Edit)
                return;

            _prevDateOfDataCollection.Visibility = ViewStates.Gone;
            _prevMembersNow.Visibility = ViewStates.Gone;
            _prevRegisteredWomen.Visibility = ViewStates.Gone;
            _prevAttendance.Visibility = ViewStates.Gone;
            _prevDropouts.Visibility = ViewStates.Gone;

            _prevSavingsThisCycle.Visibility = ViewStates.Gone;
            _prevValueOfLoansOutstanding.Visibility = ViewStates.Gone;
            _prevNoOfLoansOutstanding.Visibility = ViewStates.Gone;
            _prevWriteOffs.Visibility = ViewStates.Gone;
            _prevLoanFundInBox.Visibility = ViewStates.Gone;

            _prevBankBalance.Visibility = ViewStates.Gone;
            _prevSocialFundBalance.Visibility = ViewStates.Gone;
            _prevPropertyNow.Visibility = ViewStates.Gone;
            _prevExternalDebts.Visibility = ViewStates.Gone;

            _prevdividendsPaid.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Both radio buttons share this handler, and the sender's Id tells them apart. A value is
        /// written only when the clicked button ends up checked, and clicks from any other id are
        /// ignored. The strings "Yes" and "No" must match the comparison OnCreateView uses to
        /// restore the choice.
        /// </summary>
        private void RadioButtonOnClick(object sender, EventArgs eventArgs)
        {
            var radioButton = (RadioButton)sender;
            var isChecked = radioButton.Checked;
            var id = radioButton.Id;
            if (id == Resource.Id.DialogNo)
            {
               if(isChecked)
                {
                   DatasetViewModel.DatasetDataContent.VbtfIsEndCycleDividend.Value = "No";
                }
            }
            else if(id == Resource.Id.DialogYes)
            {
                if (isChecked)
                {
                    DatasetViewModel.DatasetDataContent.VbtfIsEndCycleDividend.Value = "Yes";
                }
            }
        }

        private void MeetingDateOnClick(object sender, EventArgs eventArgs)
        {
            // The fragment passes itself as the listener, so the chosen date arrives in GetDate.
            ShowDatePicker(this, AppResources.DateOfDataCollection);
        }

        /// <summary>
        /// Every member that reads the view model goes through this cast. The fragment therefore
        /// expects to be bound to a DatasetViewModel.
        /// </summary>
        DatasetViewModel DatasetViewModel
        {
            get { return (DatasetViewModel)ViewModel; }
        }

        public void GetDate(DateTime date)
        {
            // The "d" format is the current culture's short date pattern, so the stored text
            // follows the device locale and the time of day is dropped.
            this.DatasetViewModel.DatasetDataContent.VbtfDataCollectionDate.Value = date.ToString("d");
        }

        /// <summary>
        /// Cancelling the picker leaves the stored collection date unchanged.
        /// </summary>
        public void CancelButton()
        {
        }
    }
}
