/*
 * Builds a full-screen dialog that summarizes the DashboardViewModel's SyncRecords. It shows total
 * error and warning counts at the top, then appends one inflated cell per record to the content
 * holder. For each record, PopulateList sorts its failure messages and joins them into
 * newline-separated error and warning texts stored through AddDisplayInfo. DisplayInfo then reads
 * those texts, plus group name, a second field and status, from the record's DisplayInfo.
 * PopulateList has to run first for each record, because DisplayInfo decides whether to show the
 * error and warning rows by whether those keys exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V4;
using Alnetor.Core;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.Enums.Syncing;
using Alnetor.Core.Services.Syncing.UpSync;
using Alnetor.Core.Services.Synchronization.Upload;
using Alnetor.Core.ViewModels.OnBoarding;

namespace Alnetor.Droid.Views.Sync
{
    public class SyncWarningAndErrorsFragment : MvxDialogFragment
    {
        Button _btnHide;
        LinearLayout _contentHolderLayout;
        LinearLayout _optionalLinearLayout;
        TextView _errorsCountView;
        TextView _warningsCountTextView;

        string warningMessage;
        string errorMessage;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = this.BindingInflate(Resource.Layout.SyncWarningsAndErrors, container, false);
            _btnHide = view.FindViewById<Button>(Resource.Id.btnHide);
            _contentHolderLayout = view.FindViewById<LinearLayout>(Resource.Id.contentHolderLayout);
            _optionalLinearLayout = view.FindViewById<LinearLayout>(Resource.Id.optionalLinearLayout);
            _errorsCountView = view.FindViewById<TextView>(Resource.Id.errorsCountView);
            _warningsCountTextView= view.FindViewById<TextView>(Resource.Id.warningsCountTextView);
            _btnHide.Click += CloseDialog;

            var vm = (DashboardViewModel)ViewModel;

            //Calculate Message Map
            var messageMap = vm
                .SyncRecords.ToArray()
                .Select(a => a.FailureMessages)
                .Select(a => new
                {
                    ErrorCount = a.ToArray().Count(b => b.FailureLevel ==RecordFailureLevels.Error),
                    WarningCount = a.ToArray().Count(b => b.FailureLevel == RecordFailureLevels.Warning)
                })
                .ToList();


            // Only Error and Warning levels are counted, so messages at any other level add to
            // neither total; records with 2 and 1 errors give errorValue 3.
            int errorValue = messageMap.Sum(a => a.ErrorCount);
            int warningValue = messageMap.Sum(a => a.WarningCount);

            // Exactly one uses the singular word and more use the plural; at zero the count view
            // is hidden and the message stays unset, so its text becomes "0 ".
            if (errorValue == 1) errorMessage = "Error";
            else if (errorValue > 0) errorMessage = "Errors";
            else if (errorValue == 0) _errorsCountView.Visibility = ViewStates.Gone;

            if (warningValue == 1) warningMessage = "Warning";
            else if (warningValue > 0) warningMessage = "Warnings";
            else if (warningValue == 0) _warningsCountTextView.Visibility = ViewStates.Gone;

            _errorsCountView.Text = $"{errorValue} {errorMessage}";
            _warningsCountTextView.Text = $"{warningValue} {warningMessage}";

            // Records are shown in list order, each appended below the previous one.
            ShowSyncResults(vm.SyncRecords);

            return view;
        }

        private void ShowSyncResults(List<SyncRecordInfo> syncRecords)
        {
            foreach (var syncRecord in syncRecords)
            {
                //Add the failure messages to the display info
                PopulateList(syncRecord);

                //Display the Info
                DisplayInfo(syncRecord);
            }
        }

        private void PopulateList(SyncRecordInfo recordInfo)
        {
            // A record without messages gets no error or warning entries, so DisplayInfo hides
            // both of those rows for it.
            if (recordInfo.FailureMessages == null || recordInfo.FailureMessages.Count == 0)
                return;

            //Order by failure level and rank
            recordInfo.FailureMessages = recordInfo.FailureMessages
                .ToArray()
                .OrderByDescending(a => (int)a.FailureLevel)
                .ThenBy(b => b.Rank)
                .ToList();

            string error = string.Empty;
            string warning = string.Empty;

            // Any level other than Error ends up in the warning text, and a newline goes only
            // between messages, so "a" and "b" become "a", newline, "b".
            foreach (var message in recordInfo.FailureMessages)
            {
                if (message.FailureLevel == RecordFailureLevels.Error)
                {
                    if (!string.IsNullOrEmpty(error))
                        error += Environment.NewLine;

                    error += message.Message;
                }
                else
                {
                    if (!string.IsNullOrEmpty(warning))
                        warning += Environment.NewLine;

                    warning += message.Message;
                }
            }

            // The SyncScreenErrors and SyncScreenWarnings keys written here are the ones
            // DisplayInfo checks to decide which rows to show.
            if (!string.IsNullOrEmpty(error))
                recordInfo.AddDisplayInfo(AppResources.SyncScreenErrors, error);

            if (!string.IsNullOrEmpty(warning))
                recordInfo.AddDisplayInfo(AppResources.SyncScreenWarnings, warning);
        }

        private void DisplayInfo(SyncRecordInfo recordInfo)
        {
            // The cell is inflated without a parent and attached to _contentHolderLayout only at
            // the end of the method.
            var ll = Android.Views.LayoutInflater
                          .FromContext(Activity)
                          .Inflate(Resource.Layout.SyncWarningsAndErrorsCell, null);

            var valGroupLabel = ll.FindViewById<TextView>(Resource.Id.syncLblValueLabel);
            var valGroupValue = ll.FindViewById<TextView>(Resource.Id.syncLblValueValue);
            var valSecondLabel = ll.FindViewById<TextView>(Resource.Id.syncLblValue2Label);
            var valSecondValue = ll.FindViewById<TextView>(Resource.Id.syncLblValue2Value);
            var valStatusLabel = ll.FindViewById<TextView>(Resource.Id.syncStatusLabel);
            var valStatusValue = ll.FindViewById<TextView>(Resource.Id.syncStatusValue);
            var valErrorLabel = ll.FindViewById<TextView>(Resource.Id.syncErrorLabel);
            var valErrors = ll.FindViewById<TextView>(Resource.Id.syncErrors);
            var valWarningLabel = ll.FindViewById<TextView>(Resource.Id.syncWarningLabel);
            var valWarning = ll.FindViewById<TextView>(Resource.Id.syncWarning);

            // The second row depends on the record type: group number for a SavingsGroup,
            // collection date for anything else.
            bool resourceIsSavingsGroup = recordInfo.Record is SavingsGroup;

            valGroupLabel.Text = AppResources.GroupName;
            // Group name and status are always read, while the error and warning rows depend on
            // whether PopulateList added their keys.
            valGroupValue.Text = recordInfo.DisplayInfo[AppResources.GroupName];

            if (resourceIsSavingsGroup)
            {
                valSecondLabel.Text = AppResources.SyncInfoGroupNumber;
                valSecondValue.Text = recordInfo.DisplayInfo[AppResources.SyncInfoGroupNumber];

                // For a savings group that has errors, the group number row is hidden.
                if (recordInfo.DisplayInfo.ContainsKey(AppResources.SyncScreenErrors))
                {
                    valSecondLabel.Visibility = ViewStates.Gone;
                    valSecondValue.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                valSecondLabel.Text = AppResources.SyncInfoCollectionDate;
                valSecondValue.Text = recordInfo.DisplayInfo[AppResources.SyncInfoCollectionDate];
            }

            valStatusLabel.Text = AppResources.SyncInfoSyncStatus;
            valStatusValue.Text = recordInfo.DisplayInfo[AppResources.SyncInfoSyncStatus];

            if (recordInfo.DisplayInfo.ContainsKey(AppResources.SyncScreenErrors))
            {
                valErrorLabel.Text = AppResources.SyncScreenErrors;
                valErrors.Text = recordInfo.DisplayInfo[AppResources.SyncScreenErrors];
            }
            else
            {
                valErrorLabel.Visibility = ViewStates.Gone;
                valErrors.Visibility = ViewStates.Gone;
            }

            if (recordInfo.DisplayInfo.ContainsKey(AppResources.SyncScreenWarnings))
            {
                valWarningLabel.Text = AppResources.SyncScreenWarnings;
                valWarning.Text = recordInfo.DisplayInfo[AppResources.SyncScreenWarnings];
            }
            else
            {
                valWarningLabel.Visibility = ViewStates.Gone;
                valWarning.Visibility = ViewStates.Gone;
            }

            _contentHolderLayout.AddView(ll);
        }

        /// <summary>
        /// Inflates one cell per failure message, filling only the group name and number from the
        /// record cast to SavingsGroup.
        /// </summary>
        void PopulateListPrev(SyncRecordInfo syncRecord)
        {
            string errors = string.Empty;
            string warnings = string.Empty;

            foreach(var message in syncRecord.FailureMessages)
            {
                var ll = Android.Views.LayoutInflater
                          .FromContext(Activity)
                          .Inflate(Resource.Layout.SyncWarningsAndErrorsCell, null);

                var valGroupLabel = ll.FindViewById<TextView>(Resource.Id.syncLblValueLabel);
                var valGroupValue = ll.FindViewById<TextView>(Resource.Id.syncLblValueValue);
                var valSecondLabel = ll.FindViewById<TextView>(Resource.Id.syncLblValue2Label);
                var valSecondValue = ll.FindViewById<TextView>(Resource.Id.syncLblValue2Value);
                var valStatusLabel = ll.FindViewById<TextView>(Resource.Id.syncStatusLabel);
                var valStatusValue = ll.FindViewById<TextView>(Resource.Id.syncStatusValue);

                var grp = ((SavingsGroup)syncRecord.Record);
                valGroupValue.Text = grp.GroupName;
                valSecondValue.Text = grp.GroupNo.ToString();

                _contentHolderLayout.AddView(ll);
            }
        }

        /// <summary>
        /// The dialog window is only hidden here, not dismissed, so the fragment stays added.
        /// </summary>
        void CloseDialog(object sender, EventArgs e)
        {
            Dialog.Hide();
        }

        public override Dialog OnCreateDialog(Bundle savedState)
        {
            Dialog dialog = base.OnCreateDialog(savedState);
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            // Full-width and full-height layout is requested when the dialog is created.
            dialog.Window.SetLayout(WindowManagerLayoutParams.MatchParent, WindowManagerLayoutParams.MatchParent);
            return dialog;
        }
    }
}
