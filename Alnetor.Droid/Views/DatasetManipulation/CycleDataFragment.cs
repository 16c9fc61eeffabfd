/*
 * Shows one step of a dataset form where the user edits or confirms a savings cycle's details:
 * cycle number, savings start date, group status, trainer, member count, reinvested savings and
 * property. OnCreateView inflates the layout and registers each input with its error label as a
 * form field. It also wires the option-list and date-picker clicks, decides whether the inputs
 * start locked behind a "use previous cycle" panel, and binds two properties to the view model's
 * CycleData. The setters of those two properties react to binding updates by unlocking inputs,
 * hiding the panel and driving the host's page loader. Choices from the option list and date
 * picker are written back into CycleData, and _clickedOptionsList records which field opened the
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Platform;
using Alnetor.Core;
using Alnetor.Core.Database.Models.Trainers;
using Alnetor.Core.Enums;
using Alnetor.Core.Services.OnBoarding.Users;
using Alnetor.Core.ViewModels.DatasetManipulation;
using Alnetor.Droid.Views.UiComponents;
using static Alnetor.Droid.Views.UiComponents.DatePickerFragment;

namespace Alnetor.Droid.Views.DatasetManipulation
{
    public class CycleDataFragment : DatasetFragmentBase, IDatePickerListener, OptionListDialogFragment.IOptionSelected
    {
        
        /// <summary>
        /// Holds the view Id of the field whose click last opened the option list, because
        /// OptionSelected receives only the chosen option and must switch on this Id to know where
        /// to store it.
        /// </summary>
        private int                 _clickedOptionsList;
        private EditText _cycleNumber;
        private TextView _savingsStartDate;
        private TextView _groupStatus;
        private TextView _groupTrainer;
        private EditText _mebersCount;
        private EditText _savingsReinvested;
        private EditText _property;
        private IPageLoader _pageLoader;
        private RelativeLayout _usePrevious;
        private bool _inputsEnabled;
        private bool _cycleDataConfirmed;

        /// <summary>
        /// Bound to CycleData.InputsEnabled. The early return on an unchanged value keeps repeated
        /// binding pushes from re-running EnableInputViews, which also toggles paging. Turning
        /// inputs on hides the use-previous panel, while turning them off leaves the panel as it
        /// is.
        /// </summary>
        public bool InputsEnabled
        {
            get { return _inputsEnabled; }
            set
            {
                if(value == InputsEnabled)
                    return;
                _inputsEnabled = value;
                EnableInputViews(value);
                if(value)
                    _usePrevious.Visibility = ViewStates.Gone;
            }
        }
        /// <summary>
        /// Bound to CycleData.CycleDataConfirmed. Only a change to true acts: it hides the panel,
        /// loads page 1 and enables paging. If no page loader is attached, the true value is still
        /// stored and nothing else happens, so a later identical push returns early without loading
        /// the page.
        /// </summary>
        public bool CycleDataConfirmed
        {
            get { return _cycleDataConfirmed; }
            set
            {
                if (value == CycleDataConfirmed)
                    return;
                _cycleDataConfirmed = value;
                if(!value)
                    return;
                if (_pageLoader == null)
                    return;
                _usePrevious.Visibility = ViewStates.Gone;
                _pageLoader.LoadPage(1);
                _pageLoader.EnablePaging(true);

            }
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedState)
        {
            base.OnCreateView(inflater, container, savedState);

            View layout = this.BindingInflate(Resource.Layout.CycleDataFragment, container, false);
            
            // Each AndroidFormField pairs a string name with an input view and its error label.
            // The list is rebuilt on every view creation, so it refers only to views of the
            // current layout.
            FormFields = new List<AndroidFormField>();

            CloseErrors = layout.FindViewById<TextView>(Resource.Id.TextView_CloseAllErrors);
            CloseErrors.Text = AppResources.Minimise;
            CloseErrors.Click += CloseErrorsClick;

            ErrorsAndWarnings =
                layout.FindViewById<LinearLayout>(Resource.Id.LinearLayout_ErrorsAndWarnings);
            ErrorsAndWarningsHolder =
                layout.FindViewById<RelativeLayout>(Resource.Id.RelativeLayout_ErrorsAndWarnings);

            TextView instructionsGroup =
                               layout.FindViewById<TextView>(Resource.Id.TextView_Instructions_GroupDetails);
            instructionsGroup.Text = AppResources.AddDatasetGroupNameAndNumber;

            // Cycle number
            _cycleNumber = layout.FindViewById<EditText>(Resource.Id.EditText_CycleNumber);
            TextView errorViewCycleNumber = layout.FindViewById<TextView>(Resource.Id.TextView_Error_CycleNumber);
            // The error label starts out holding the field's descriptive text from AppResources
            // rather than being empty.
            errorViewCycleNumber.Text = AppResources.AddDatasetCycleNumber;
            FormFields.Add(new AndroidFormField("CycleNumber", _cycleNumber, errorViewCycleNumber));

            // Savings start date
            TextView errorViewGroupStartDate =
                            layout.FindViewById<TextView>(Resource.Id.TextView_Error_GroupStartDate);
            _savingsStartDate = layout.FindViewById<TextView>(Resource.Id.TextView_StartDate);
            errorViewGroupStartDate.Text = AppResources.AddDatasetDateSavingsStarted;
            FormFields.Add(new AndroidFormField("DateSavingsStarted", _savingsStartDate, errorViewGroupStartDate));

            // Savings group status
            TextView errorViewGroupStatus =
                             layout.FindViewById<TextView>(Resource.Id.TextView_Error_GroupStatus);
            _groupStatus = layout.FindViewById<TextView>(Resource.Id.TextView_GroupStatus);
            errorViewGroupStatus.Text = AppResources.AddDatasetGroupStatusAtStart;
            FormFields.Add(new AndroidFormField("GroupStatus", _groupStatus, errorViewGroupStatus));

            // Group trainer
            TextView errorViewCreatedBy =
                            layout.FindViewById<TextView>(Resource.Id.TextView_Error_GroupTrainer);
            _groupTrainer = layout.FindViewById<TextView>(Resource.Id.TextView_Trainer);
            errorViewCreatedBy.Text = AppResources.AddDatasetGroupMonitoredBy;
            FormFields.Add(new AndroidFormField("MonitoredBy", _groupTrainer, errorViewCreatedBy));

            // Members count
            TextView errorViewMembersCount =
                layout.FindViewById<TextView>(Resource.Id.TextView_Error_MembersCount);
            _mebersCount = layout.FindViewById<EditText>(Resource.Id.EditText_MembersCount);
            errorViewMembersCount.Text = AppResources.AddDatasetRegisteredMembersWhenSavingsStarted;
            FormFields.Add(new AndroidFormField("MembersAtStart", _mebersCount, errorViewMembersCount));

            // Reinvested savings
            TextView errorViewReinestedSavings =
                            layout.FindViewById<TextView>(Resource.Id.TextView_Error_ReinvestedAmount);
            _savingsReinvested = layout.FindViewById<EditText>(Resource.Id.EditText_ReinvestedAmount);
            errorViewReinestedSavings.Text = AppResources.AddDatasetSavingsReinvestedAtStart;
            FormFields.Add(new AndroidFormField("SeedCapitalAtStart", _savingsReinvested, errorViewReinestedSavings));

            // Property at start
            TextView errorViewPropertyAtStart =
                layout.FindViewById<TextView>(Resource.Id.TextView_Error_Property);
            _property = layout.FindViewById<EditText>(Resource.Id.EditText_Property);
            errorViewPropertyAtStart.Text = AppResources.AddDatasetPropertyAtStart;
            FormFields.Add(new AndroidFormField("PropertyAtStart", _property, errorViewPropertyAtStart));

            var cyclePreviousBtn = layout.FindViewById<Button>(Resource.Id.Button_UsePreviousCycleData);
            cyclePreviousBtn.Text = AppResources.AddDatasetBtnEditCycleData;
            var confirmBtn = layout.FindViewById<Button>(Resource.Id.Button_CycleDataConfirm);
            confirmBtn.Text = AppResources.AddDatasetBtnConfirmCycleData;
            var instructionsDetails = layout.FindViewById<TextView>(Resource.Id.TextView_Instructions_CycleDetails);
            instructionsDetails.Text = AppResources.EditOrConfirmCycleData;


            // Attach click events to fields that must only open option lists
            // on click
            _groupStatus.Click += GroupStatusOnClick;
            _groupTrainer.Click += GroupTrainerOnClick;
            _savingsStartDate.Click += SavingsStartDateOnClick;

            // A spontaneous group's trainer and status start disabled. EnableInputViews only
            // changes these two when the trainer text is non-null and is not "spontaneous".
            _groupTrainer.Enabled = !DatasetViewModel.IsSpontenousGroup;
            _groupStatus.Enabled = !DatasetViewModel.IsSpontenousGroup;

            _usePrevious = layout.FindViewById<RelativeLayout>(Resource.Id.RelativeLayout_UsePreviousCycleData);
           
           // For example, when a latest cycle exists and CycleData is neither confirmed nor
           // enabled, the panel shows and the inputs lock, which also disables paging if a loader
           // is attached. Otherwise the inputs follow InputsEnabled, with touchNavigation false so
           // paging is left unchanged.
           var cycleDataConfirmed = (DatasetViewModel.CycleData.CycleDataConfirmed ||
                                    DatasetViewModel.CycleData.InputsEnabled);
            if (DatasetViewModel.CycleData.LatestCycle != null && !cycleDataConfirmed)
            {
                _usePrevious.Visibility = ViewStates.Visible;
                EnableInputViews(false);
            }
            else
            {
                EnableInputViews(DatasetViewModel.CycleData.InputsEnabled, false);
            }

            // The backing field is set before binding, so when the binding pushes the same value
            // the setter returns early. An already confirmed cycle therefore does not trigger
            // LoadPage(1) again on view creation.
            _cycleDataConfirmed = DatasetViewModel.CycleData.CycleDataConfirmed;
            // Bind fields
            var set = this.CreateBindingSet<CycleDataFragment, DatasetViewModel>();
            set.Bind(this).For(v => v.CycleDataConfirmed).To(vm => vm.CycleData.CycleDataConfirmed);
            set.Bind(this).For(v => v.InputsEnabled).To(vm => vm.CycleData.InputsEnabled);
            set.Apply();

            // In progress navigation the panel is hidden and all inputs are enabled after binding,
            // overriding the choice made above. This also enables paging when a loader is present.
            if (DatasetViewModel.Navmode == ViewModelNavType.ProgressNav)
            {
                _usePrevious.Visibility = ViewStates.Gone;
                EnableInputViews(true);
            }

            // Only the errors stored under the CycleData section key are shown here.
            if (DatasetViewModel.ValidationErrors.ContainsKey(AppResources.CycleData))
                ShowErrors(DatasetViewModel.ValidationErrors[AppResources.CycleData]);
            // Cleared after the bindings and the initial state are applied, so the form starts
            // unmodified each time its view is created.
            DatasetViewModel.IsDirty = false;
         return layout;
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // Null when the host context does not implement IPageLoader, and every use checks for
            // null. Fragments are attached before OnCreateView runs, so the loader is available
            // during view setup.
            _pageLoader = context as IPageLoader;
        }

        /// <summary>
        /// Passing touchNavigation false changes which inputs are editable without changing whether
        /// the host allows paging.
        /// </summary>
        private void EnableInputViews(bool enable, bool touchNavigation = true)
        {
            _cycleNumber.Enabled = enable;
            _savingsStartDate.Enabled = enable;
            // Trainer and status are only toggled when the trainer text is set and, compared in
            // lower case, is not "spontaneous", so those fields keep their current state for a
            // spontaneous group.
            if (_groupTrainer.Text != null && _groupTrainer.Text.ToLower() != "spontaneous")
            {
                _groupStatus.Enabled = enable;
                _groupTrainer.Enabled = enable;
            }
            _mebersCount.Enabled = enable;
            _savingsReinvested.Enabled = enable;
            _property.Enabled = enable;
            if(!touchNavigation)
                return;
            if (_pageLoader == null)
                return;
            _pageLoader.EnablePaging(enable);
        }

        #region OptionList
        /// <summary>
        /// Copies each entry of GroupStatusList into a KeyValue so the shared option dialog can
        /// display it. The sender's Id is stored first so that the selection is later routed to
        /// SelectedGroupStatusId.
        /// </summary>
        private void GroupStatusOnClick(object sender, EventArgs eventArgs)
        {
            var view = (View) sender;
            _clickedOptionsList = view.Id;
               var statusOptions = new List<KeyValue>();
            foreach (var s in DatasetViewModel.CycleData.GroupStatusList)
            {
                var status = new KeyValue
                {
                    Key = s.Key,
                    Value = s.Value
                };
                statusOptions.Add(status);
            }
               var titleGroupStatus = AppResources.AddDatasetGroupStatusAtStart;
               ShowOptionList(statusOptions, titleGroupStatus, this);
        }

        private void GroupTrainerOnClick(object sender, EventArgs eventArgs)
        {
            var view = (View) sender;
            _clickedOptionsList = view.Id;
               var optionList = new List<KeyValue>();
               // The choices are limited to the session trainer's own subtree of the eligible
               // trainers, not the whole list.
               var allTrainers = GetFoFamily(DatasetViewModel.ElligibleDatasetTrainerList);
         
            foreach (var t in allTrainers)
            {
                // The key is the trainer's server id, which OptionSelected stores as
                // SelectedTrainerId.
                var trainer = new KeyValue
                {
                    Key = t.IdOnServer,
                    Value = t.Name
                };
                optionList.Add(trainer);
            }
               var titleTrainers = AppResources.AddDatasetGroupMonitoredBy;
               ShowOptionList(optionList, titleTrainers, this);
        }
           
           
          /// <summary>
          /// Builds a list of the session trainer, their direct reports, and the reports of those
          /// reports, two levels deep and in that order. Example: session trainer A, with B and C
          /// supervised by A and D supervised by B, gives [A, B, C, D]. Trainers three levels down
          /// are not included.
          /// </summary>
          private List<ITrainer> GetFoFamily(List<ITrainer> allTrainers)
          {
              var familyTree = new List<ITrainer>();
              var sessionProvider = Mvx.Resolve<ISessionProvider>();
              var sessionTrainerId = sessionProvider.UserSession.TrainerId;
     
              // Added only when the session trainer is among the given trainers. Otherwise the
              // list starts with the direct reports.
              var fo = allTrainers.Where(t => t.IdOnServer == sessionTrainerId).FirstOrDefault();
              if (fo != null)
                familyTree.Add(fo);
     
              var fos = allTrainers.Where(t => t.SupervisorId == sessionTrainerId).ToList();
              familyTree.AddRange(fos);
     
              var keys = new List<ITrainer>();
     
              // Searches once for each direct report, collecting everyone supervised by that
              // report.
              foreach (var i in fos)
              {
                  var o = allTrainers.Where(t => t.SupervisorId == i.IdOnServer).ToList();
                         keys.AddRange(o);
              }
     
              familyTree.AddRange(keys);
     
              return familyTree;
          }
        #endregion

        private void SavingsStartDateOnClick(object sender, EventArgs eventArgs)
        {
            ShowDatePicker(this, AppResources.AddDatasetDateSavingsStarted);
        }

        
           
           /// <summary>
           /// Casts the bound ViewModel, so binding any other view model type throws
           /// InvalidCastException on first use.
           /// </summary>
           private DatasetViewModel DatasetViewModel
           {
               get { return (DatasetViewModel)ViewModel; }
           }

        #region Listener methods
        /// <summary>
        /// Stores the picked date as a short date string in the current culture's format, so the
        /// stored text depends on device settings.
        /// </summary>
        public void GetDate(DateTime date)
        {
            DatasetViewModel.CycleData.VbtfDateStart.Value = date.ToString("d");
        }

        /// <summary>
        /// Dismissing the picker leaves the stored date unchanged.
        /// </summary>
        public void CancelButton()
        {
          
        }


        /// <summary>
        /// A field Id other than the status or trainer view is ignored, and the selection is
        /// dropped.
        /// </summary>
        public void OptionSelected(KeyValue selectedOption)
        {
            switch (_clickedOptionsList)
            {
                case Resource.Id.TextView_GroupStatus:
                    DatasetViewModel.CycleData.SelectedGroupStatusId = selectedOption.Key;
                    break;
                case Resource.Id.TextView_Trainer:
                    DatasetViewModel.CycleData.SelectedTrainerId = selectedOption.Key;
                    break;
            }
        }
        #endregion

    }
}
