/*
 * Runs a data-entry screen as an Android activity that shows a list of screens through a sliding
 * window of three tab titles. The list always starts with two fixed fragments, and dynamic screens
 * taken from ViewModel.DfScreensContent are appended after them. Each tab title's text is the key
 * that LoadTab matches against the screen list before it swaps that screen's fragment into
 * MainContentHolder under a single tag. The back and next buttons shift the window one screen at a
 * time, and validation errors recolour whichever tabs currently show a screen with errors. On
 * rotation or process recreation, OnSaveInstanceState writes field values, the window and the
 * errors to the bundle as JSON, and OnCreate rebuilds a fresh view model and then replays them
 * into it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platform;
using Newtonsoft.Json;
using TalbeZo.Forms.Rules;
using TalbeZo.Forms.Validation;
using AppResources = Alnetor.Core.AppResources;

namespace Alnetor.Droid.Views.DatasetManipulation
{
    /// <summary>
    /// Sets the parent activity for up-navigation, locks the screen to portrait and leaves the soft
    /// keyboard state unchanged on entry.
    /// </summary>
    [Activity(
        ParentActivity = typeof(Alnetor.Droid.Views.SavingsGroups.SavingsGroupListingView),
        WindowSoftInputMode = SoftInput.StateUnchanged,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class DatasetView : BaseViewActivity<Core.ViewModels.DatasetManipulation.DatasetViewModel>, IPageLoader, DatasetFragmentBase.IErrorsBox
    {
        /// <summary>
        /// Every fragment swap uses this tag, so FindFragmentByTag with it always returns the
        /// fragment currently shown in MainContentHolder.
        /// </summary>
        private const string MainContentFragmentTag = "MainContentFragmentTag";
        /// <summary>
        /// OnSaveInstanceState writes under these key strings and OnCreate reads them back, so a
        /// write and its matching read must use the same constant.
        /// </summary>
        private const string ViewModelNavTypeBundleKey = "ViewModelNavTypeBundleKey";
        private const string GroupIdOnServerBundleKey = "GroupIdOnServerBundleKey";
        private const string CycleIdOnServerBundleKey = "CycleIdOnServerBundleKey";
        private const string DatasetIdOnServerBundleKey = "DatasetIdOnServerBundleKey";
        private const string NavFromModelBundleKey = "NavFromModelBundleKey";
        private const string CurrentScreenNameBundleKey = "CurrentScreenNameBundleKey";
        private const string VisibleScreensBundleKey = "VisibleScreensBundleKey";
        private const string CycleDataValuesBundleKey = "CycleDataContentBundleKey";
        private const string DatasetValuesBundleKey = "DatasetDataContentBundleKey";
        private const string DfScreenFieldValuesBundleKey = "DfScreenFieldValuesBundleKey";
        private const string InputsEnabledBundleKey = "InputsEnabledBundleKey";
        private const string CycleDataConfirmedBundleKey = "CycleDataConfirmedBundleKey";
        private const string ErrorsAndWarningsBundleKey = "ErrorsAndWarningsBundleKey";

        private View _nextPageButton;
        private View _backPageButton;
        private View _tab3Holder;
        private Button _saveButton;
        /// <summary>
        /// Index i here pairs with index i in _tabIndicatorViews, so both lists must keep the same
        /// order.
        /// </summary>
        private List<TextView> _tabTitleViews;
        private List<View> _tabIndicatorViews;
        /// <summary>
        /// Holds every screen in display order, with the two fixed screens first and then any
        /// addable dynamic screens; the tab titles show three consecutive names from this list.
        /// </summary>
        private List<TabFragmentItem> _screens;
        /// <summary>
        /// Holds the name of the screen whose fragment is shown now. LoadTab returns early when
        /// asked for this same name.
        /// </summary>
        private string _currentScreenName;
        private Core.ViewModels.DatasetManipulation.Contents.ArbitraryScreens.ScreenDataFieldsContent _sdfDataFieldsContent;
        private Core.ViewModels.DatasetManipulation.Contents.ArbitraryScreens.ScreenDataFieldsContent _udfDataFieldsContent;
        private List<Core.ViewModels.DatasetManipulation.Contents.ArbitraryScreens.ScreenDataFieldsContent> _privateNetworkScreens;
        /// <summary>
        /// Becomes true when the first dynamic screen is appended. Only that first screen writes
        /// its name into the third tab, and the Add methods use the flag to decide whether to hide
        /// the paging controls.
        /// </summary>
        private bool _dynamicScreenAdded;
        private TextView _tab1Title;
        private TextView _tab2Title;
        private TextView _tab3Title;

        /// <summary>
        /// Called by the view model through ActionShowDasetSaveResultToast, which is wired up in
        /// OnCreate. The message names the group in Add mode and the collection date in any other
        /// mode.
        /// </summary>
        public void ShowDasetSaveResultToast()
        {
            string message;

            if (ViewModel.Navmode == Core.Enums.ViewModelNavType.Add)
            {
                message = string.Format(AppResources.SaveDatasetSuccess, ViewModel.SavingsGroup.GroupName);
            }
            else
            {
                // The "d" format gives the short date pattern of the current culture.
                message = string.Format(AppResources.DatasetChangesSaved, ViewModel.GroupData.CollectionDate.ToString("d"));
            }

            Toast.MakeText(this, message, ToastLength.Long).Show();
        }

        protected override void OnCreate(Bundle inState)
        {
            base.OnCreate(inState);

            SetContentView(Resource.Layout.DatasetView);

            ViewModel.AnalyticsService.AnalyticsProvider = new Services.Analytics.AnalyticsProvider(this);

            // On recreation, a new view model is built from the saved ids and replaces the one
            // MvvmCross provided. The saved field values can only be replayed after Init,
            // ReloadState and Start have run, because the restore methods index into its Fields
            // and DfScreensContent collections.
            if (inState != null)
            {
                var viewModel = new Core.ViewModels.DatasetManipulation.DatasetViewModel();
                var navMode = (Core.Enums.ViewModelNavType)inState.GetInt(ViewModelNavTypeBundleKey);
                var groupIdOnServer = inState.GetInt(GroupIdOnServerBundleKey);
                var cycleIdOnServer = inState.GetInt(CycleIdOnServerBundleKey);
                var datasetIdOnServer = inState.GetInt(DatasetIdOnServerBundleKey);
                var navFromModel = (Core.Enums.NavFromModel)inState.GetInt(NavFromModelBundleKey);
                var cycleDataConfirmed = inState.GetBoolean(CycleDataConfirmedBundleKey);
                var inputsEnabled = inState.GetBoolean(InputsEnabledBundleKey);
                // Uses the same contract resolver as OnSaveInstanceState, so the JSON reads back
                // with the settings it was written with.
                var jsonSerializerSettings = new JsonSerializerSettings { ContractResolver = new Core.Services.Json.WritablePropertiesOnlyResolver() };
                var cycleDataValues = JsonConvert.DeserializeObject<List<string>>(inState.GetString(CycleDataValuesBundleKey), jsonSerializerSettings);
                var datasetValues = JsonConvert.DeserializeObject<List<string>>(inState.GetString(DatasetValuesBundleKey), jsonSerializerSettings);
                var dfScreenValues = JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(inState.GetString(DfScreenFieldValuesBundleKey), jsonSerializerSettings);

                viewModel.Init(navMode, groupIdOnServer, cycleIdOnServer, datasetIdOnServer, navFromModel);
                viewModel.ReloadState(null);
                viewModel.Start();
                ViewModel = viewModel;
                RestoreCycleDataValues(cycleDataValues);
                RestoreDatasetValues(datasetValues);
                RestoreDfScreensValues(dfScreenValues);
                // These two flags are set after the field values are replayed, so the final state
                // matches what was saved.
                ViewModel.CycleData.InputsEnabled = inputsEnabled;
                ViewModel.CycleData.CycleDataConfirmed = cycleDataConfirmed;
            }

            string actionBarTitle;

            // This check runs on recreation too, so the add-dataset analytics event is logged
            // again each time the activity is rebuilt in Add mode.
            if (ViewModel.Navmode == Core.Enums.ViewModelNavType.Add)
            {
                actionBarTitle = string.Format("{0} - {1}", Core.AppResources.AddDataset, ViewModel.SavingsGroup.GroupName);
                ViewModel.AnalyticsService.AnalyticsProvider.LogEvent("screen_add_dataset");
            }
            else
            {
                actionBarTitle = string.Format("{0} - {1}", Core.AppResources.EditDataset, ViewModel.SavingsGroup.GroupName);
            }

            AddToolBar(actionBarTitle);

            _tab1Title = FindViewById<TextView>(Resource.Id.Tab1Title);
            _tab2Title = FindViewById<TextView>(Resource.Id.Tab2Title);
            _tab3Title = FindViewById<TextView>(Resource.Id.Tab3Title);
            _tab1Title.Text = AppResources.CycleData;
            _tab2Title.Text = AppResources.Dataset;
            // The third title is overwritten with a screen name when a dynamic screen is added. If
            // none is added, this text matches no screen and the tab loads nothing.
            _tab3Title.Text = AppResources.Sdf;
            _tabTitleViews = new List<TextView> { _tab1Title, _tab2Title, _tab3Title };
            _tabIndicatorViews = new List<View>
            {
                FindViewById(Resource.Id.Tab1Indicator),
                FindViewById(Resource.Id.Tab2Indicator),
                FindViewById(Resource.Id.Tab3Indicator),
            };

            // A tab click loads whatever screen name the title currently shows, so rewriting a
            // title's text changes which screen that tab opens.
            foreach (var tabTitleView in _tabTitleViews)
            {
                tabTitleView.Click += TabOnClick;
            }

            _tab3Holder = FindViewById(Resource.Id.Tab3Holder);
            _saveButton = FindViewById<Button>(Resource.Id.toolbarButton);
            _saveButton.Visibility = ViewStates.Visible;
            _saveButton.Text = AppResources.Save;
            _nextPageButton = FindViewById(Resource.Id.ReturnToIdle);
            _nextPageButton.Click += NextPageButtonOnClick;
            _backPageButton = FindViewById(Resource.Id.Back);
            _backPageButton.Click += BackPageButtonOnClick;
            _saveButton.Click += SaveButtonOnClick;

            var bindingSet = this.CreateBindingSet<DatasetView, Core.ViewModels.DatasetManipulation.DatasetViewModel>();
            bindingSet.Bind(Dialogs).For(dialogsHolder => dialogsHolder.Dialogs)
                .To(viewModel => viewModel.CoreDialogs);

            // The save button's Enabled state follows the view model's CycleData flags through
            // these bindings. SaveButtonOnClick also sets Enabled directly.
            bindingSet.Bind(_saveButton).For(button => button.Enabled)
                .To(vm => vm.CycleData.CycleDataConfirmed);

            bindingSet.Bind(_saveButton).For(button => button.Enabled)
                .To(vm => vm.CycleData.InputsEnabled);

            Dialogs.DialogConfiguration.DialogContext = this;
            ViewModel.ActionShowDasetSaveResultToast = ShowDasetSaveResultToast;

            bindingSet.Apply();

            // The same fragment instances are reused on every tab switch, and each one shares this
            // activity's view model.
            _screens = new List<TabFragmentItem>
            {
                new TabFragmentItem(AppResources.CycleData, new CycleDataFragment { ViewModel = ViewModel }),
                new TabFragmentItem(AppResources.Dataset, new DatasetFragment { ViewModel = ViewModel })
            };

            // With no dynamic screen content, OnCreate returns here. No tab is loaded and no saved
            // tab titles or errors are read back.
            if (ViewModel.DfScreensContent == null)
            {
                return;
            }

            _privateNetworkScreens = new List<Core.ViewModels.DatasetManipulation.Contents.ArbitraryScreens.ScreenDataFieldsContent>();

            // Entries are sorted by type. A later Sdf or Udf entry overwrites an earlier one of
            // the same type, and types not listed are ignored.
            foreach (var screenContent in ViewModel.DfScreensContent)
            {
                switch (screenContent.ScreenType)
                {
                    case Core.Enums.Screens.ScreenType.Sdf:
                        _sdfDataFieldsContent = screenContent;
                        break;

                    case Core.Enums.Screens.ScreenType.Udf:
                        _udfDataFieldsContent = screenContent;
                        break;

                    case Core.Enums.Screens.ScreenType.Pn:
                        _privateNetworkScreens.Add(screenContent);
                        break;
                }
            }

            // The call order fixes the order of dynamic screens in _screens and decides which
            // addable screen first claims the third tab title.
            AddSdfScreen();
            AddUdfScreen();
            AddPnScreens();

            // A fresh start opens the screen named in the first tab. A restore instead rebuilds
            // the three titles, the error colours and the last shown fragment.
            if (inState == null)
            {
                LoadTab(0);
            }
            else
            {
                var lastScreenName = inState.GetString(CurrentScreenNameBundleKey);
                // This list was written with exactly three entries by OnSaveInstanceState, one for
                // each tab title.
                var visibleScreens = JsonConvert.DeserializeObject<List<string>>(inState.GetString(VisibleScreensBundleKey));
                _tabTitleViews[0].Text = visibleScreens[0];
                _tabTitleViews[1].Text = visibleScreens[1];
                _tabTitleViews[2].Text = visibleScreens[2];
                var errorsAndWarnings = JsonConvert.DeserializeObject<
                    Dictionary<string, List<Error>>>(inState.GetString(ErrorsAndWarningsBundleKey));
                // The errors are restored before RestoreLastFragment so that HighlightTab can look
                // them up.
                ViewModel.ValidationErrors = errorsAndWarnings;

                foreach (var screenErrors in errorsAndWarnings)
                {
                    IndicateError(screenErrors.Key);
                }

                RestoreLastFragment(lastScreenName);
            }
        }

        /// <summary>
        /// Restores values by position, so the saved list must have at least as many entries as
        /// Fields, in the same order as when it was saved.
        /// </summary>
        private void RestoreDatasetValues(List<string> datasetValues)
        {
            for (var i = 0; i < ViewModel.DatasetDataContent.Fields.Count; i++)
            {
                ViewModel.DatasetDataContent.Fields[i].Value = datasetValues[i];
            }
        }

        private void RestoreCycleDataValues(List<string> cycleDataValues)
        {
            for (var i = 0; i < ViewModel.CycleData.Fields.Count; i++)
            {
                ViewModel.CycleData.Fields[i].Value = cycleDataValues[i];
            }
        }

        /// <summary>
        /// Matches saved values to screens by ModelName. Screens with an empty name or no saved
        /// entry are left untouched.
        /// </summary>
        private void RestoreDfScreensValues(Dictionary<string, List<string>> dfScreenValues)
        {
            foreach (var screen in ViewModel.DfScreensContent)
            {
                var modelName = screen.ModelName;

                if (!string.IsNullOrEmpty(modelName) && dfScreenValues.ContainsKey(modelName))
                {
                    var screenValues = dfScreenValues[modelName];

                    // Values are matched by position within each screen's UiComponents list.
                    for (var i = 0; i < screen.UiComponents.Count; i++)
                    {
                        var holder = screen.UiComponents[i];
                        holder.Value.Value = screenValues[i];

                        if (!string.IsNullOrEmpty(screenValues[i]))
                        {
                            // For these field types the saved string is the selected option id
                            // that OnSaveInstanceState wrote, so it is parsed back into
                            // SelectedOptionId. A value that is not an integer leaves the
                            // selection unset.
                            if (holder.FieldType == "radioGroup" || holder.FieldType == "enum")
                            {
                                if (int.TryParse(screenValues[i], out var selectedOption))
                                {
                                    holder.SelectedOptionId = selectedOption;
                                }
                            }

                            // A saved select value is a comma-separated list of ids. The parsed
                            // ids are appended to SelectedOptions without clearing it first.
                            if (holder.FieldType == "select")
                            {
                                var selectedOptions = GetSelectedOptions(screenValues[i]);

                                foreach (var selectedOption in selectedOptions)
                                {
                                    holder.SelectedOptions.Add(selectedOption);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Splits the input on commas and keeps only the parts that parse as integers. For example,
        /// "4, 9,,x" gives [4, 9], because int.TryParse accepts the leading space and skips the
        /// empty part and "x". The only caller passes non-empty strings.
        /// </summary>
        private List<int> GetSelectedOptions(string commaSeparatedIds)
        {
            var selectedOptions = new List<int>();

            try
            {
                var splitList = commaSeparatedIds.Split(',');

                foreach (var selectedOption in splitList)
                {
                    if (int.TryParse(selectedOption, out var selectedOptionInt))
                    {
                        selectedOptions.Add(selectedOptionInt);
                    }
                }

                return selectedOptions;
            }
            catch (JsonReaderException e)
            {
                Logger.Debug(e);
                return selectedOptions;
            }
        }

        /// <summary>
        /// After recreation, the fragment manager brings back the last shown fragment under the
        /// main tag. It is given the new view model and put back into the holder. If no fragment is
        /// found, nothing is highlighted and _currentScreenName stays unset.
        /// </summary>
        private void RestoreLastFragment(string lastScreenName)
        {
            var currentFragment = SupportFragmentManager.FindFragmentByTag(MainContentFragmentTag) as MvvmCross.Droid.Support.V4.MvxFragment;

            if (currentFragment == null)
            {
                return;
            }

            currentFragment.ViewModel = ViewModel;
            var fragmentTransaction = SupportFragmentManager.BeginTransaction();
            fragmentTransaction.Replace(Resource.Id.MainContentHolder, currentFragment, MainContentFragmentTag);
            fragmentTransaction.Commit();
            // HighlightTab and UpdateButtonsVisibility work from screenName and the tab texts, not
            // from _currentScreenName, so setting that field afterwards does not change them.
            HighlightTab(lastScreenName);
            UpdateButtonsVisibility();
            _currentScreenName = lastScreenName;
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            outState.PutInt(ViewModelNavTypeBundleKey, (int)ViewModel.Navmode);
            outState.PutInt(GroupIdOnServerBundleKey, ViewModel.GroupIdOnServer);
            outState.PutInt(CycleIdOnServerBundleKey, ViewModel.CycleIdOnServer);
            outState.PutInt(DatasetIdOnServerBundleKey, ViewModel.DatasetIdOnServer);
            outState.PutInt(NavFromModelBundleKey, (int)ViewModel.NavFromModel);
            outState.PutString(CurrentScreenNameBundleKey, _currentScreenName);
            outState.PutBoolean(InputsEnabledBundleKey, ViewModel.CycleData.InputsEnabled);
            outState.PutBoolean(CycleDataConfirmedBundleKey, ViewModel.CycleData.CycleDataConfirmed);
            var jsonSerializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new Core.Services.Json.WritablePropertiesOnlyResolver()
            };

            // Field values are saved as plain lists in Fields order, which the Restore methods
            // read back by position.
            var cycleDataValues = new List<string>();

            foreach (var cycleDataEntryHolder in ViewModel.CycleData.Fields)
            {
                cycleDataValues.Add(cycleDataEntryHolder.Value);
            }

            var cycleDataValuesJson = JsonConvert.SerializeObject(cycleDataValues, jsonSerializerSettings);
            outState.PutString(CycleDataValuesBundleKey, cycleDataValuesJson);

            var datasetValues = new List<string>();

            foreach (var datasetEntryHolder in ViewModel.DatasetDataContent.Fields)
            {
                datasetValues.Add(datasetEntryHolder.Value);
            }

            var datasetValuesJson = JsonConvert.SerializeObject(datasetValues, jsonSerializerSettings);
            outState.PutString(DatasetValuesBundleKey, datasetValuesJson);

            var dfScreens = ViewModel.DfScreensContent;

            var dfScreenValues = new Dictionary<string, List<string>>();

            // Screens with a null ModelName are skipped. Names must be unique among the rest,
            // because Dictionary.Add throws on a duplicate key. Restore also skips empty names, so
            // values saved under an empty name are never read back.
            foreach (var screen in dfScreens)
            {
                if (screen.ModelName != null)
                {
                    var screenInputsEntry = new List<string>();

                    foreach (var holder in screen.UiComponents)
                    {
                        var screenInput = holder.Value.Value;

                        // For enum and radio fields, the selected id replaces the raw value when
                        // one is set; for example, SelectedOptionId 3 is saved as "3". Select
                        // fields keep their raw value, which restore then parses as
                        // comma-separated ids.
                        if ((holder.FieldType == "enum" || holder.FieldType == "radioGroup") && holder.SelectedOptionId != null)
                        {
                            screenInput = holder.SelectedOptionId.ToString();
                        }

                        screenInputsEntry.Add(screenInput);
                    }

                    dfScreenValues.Add(screen.ModelName, screenInputsEntry);
                }
            }

            var dfScreenValuesJson = JsonConvert.SerializeObject(dfScreenValues, jsonSerializerSettings);
            outState.PutString(DfScreenFieldValuesBundleKey, dfScreenValuesJson);

            // Saves the current three-tab window so that OnCreate can show the same screens in the
            // same positions.
            var visibleScreens = new List<string> { _tabTitleViews[0].Text, _tabTitleViews[1].Text, _tabTitleViews[2].Text };
            var visibleScreensJson = JsonConvert.SerializeObject(visibleScreens);
            outState.PutString(VisibleScreensBundleKey, visibleScreensJson);

            var validationErrorsJson = JsonConvert.SerializeObject(ViewModel.ValidationErrors);
            outState.PutString(ErrorsAndWarningsBundleKey, validationErrorsJson);
        }

        /// <summary>
        /// Disables the button first so a second tap cannot start another save. It stays disabled
        /// after a successful save, and also when a failed save reported no validation entries.
        /// </summary>
        private void SaveButtonOnClick(object sender, EventArgs eventArgs)
        {
            _saveButton.Enabled = false;
            // The current button text is passed through. ShowErrors switches that text between
            // Save and AcceptAndSave.
            var saved = ViewModel.ValidateAndSaveDataset(_saveButton.Text);

            if (saved)
            {
                return;
            }

            if (ViewModel.ValidationErrors == null || ViewModel.ValidationErrors.Count == 0)
            {
                return;
            }

            // The errors dictionary is known to be non-empty here, which ShowErrors relies on when
            // it calls First.
            _saveButton.Enabled = true;
            ShowErrors(ViewModel.ValidationErrors);
        }

        /// <summary>
        /// Puts every tab back to the default indicator and title colours before error colours are
        /// reapplied.
        /// </summary>
        private void ResetErrorStates()
        {
            foreach (var tabIndicatorView in _tabIndicatorViews)
            {
                tabIndicatorView.SetBackgroundResource(Resource.Color.AlnetorBluejeans);
            }

            foreach (var tabTitleView in _tabTitleViews)
            {
                var colour = GetColour(Resource.Color.AlnetorSodalite);
                tabTitleView.SetTextColor(colour);
            }
        }

        /// <summary>
        /// Returns true if any entry at any screen is Error level. The break only leaves the inner
        /// loop, which does not change the result. For example, a dictionary holding only warnings
        /// returns false.
        /// </summary>
        private bool HasError(Dictionary<string, List<Error>> errors)
        {
            var hasError = false;

            foreach (var screenErrors in errors)
            {
                foreach (var error in screenErrors.Value)
                {
                    if (error.Level == ValidationLevel.Error)
                    {
                        hasError = true;
                        break;
                    }
                }
            }

            return hasError;
        }

        private void ShowErrors(Dictionary<string, List<Error>> errorsAndWarnings)
        {
            // With only warnings, the button reads AcceptAndSave; with any error, it reads Save.
            if (!HasError(errorsAndWarnings))
            {
                _saveButton.Text = AppResources.AcceptAndSave;
            }
            else
            {
                _saveButton.Text = AppResources.Save;
            }

            var currentFragment = SupportFragmentManager.FindFragmentByTag(MainContentFragmentTag) as IErrorDisplayFragment;

            if (currentFragment == null)
            {
                return;
            }

            // If the screen on display has entries, they are shown in place. Otherwise the current
            // tab's colours are reset, its fragment is cleared, and the view moves to the first
            // screen in the dictionary's enumeration order.
            if (errorsAndWarnings.ContainsKey(_currentScreenName))
            {
                var errors = errorsAndWarnings[_currentScreenName];
                currentFragment.ShowErrors(errors);
            }
            else
            {
                var currentIndex = GetTabIndex(_currentScreenName);
                _tabIndicatorViews[currentIndex].SetBackgroundResource(Resource.Color.AlnetorBluejeans);
                var colour = GetColour(Resource.Color.AlnetorSodalite);
                _tabTitleViews[currentIndex].SetTextColor(colour);
                currentFragment.ClearAllErrors();
                var firstScreenErrors = errorsAndWarnings.First();
                var tabIndex = GetTabIndex(firstScreenErrors.Key);

                // If that screen is already among the three tabs, it loads directly. Otherwise
                // JumpToScreen slides the window until the screen is visible.
                if (tabIndex >= 0)
                {
                    LoadTab(tabIndex);
                }
                else
                {
                    JumpToScreen(firstScreenErrors.Key);
                }
            }

            // Runs last, so every visible tab is recoloured after any change to the window.
            RedrawErrorStates();
        }

        /// <summary>
        /// Tries windows of three consecutive screens, starting at the first screen, and shows the
        /// first window that contains the target. For example, with screens [CycleData, Dataset,
        /// Sdf, Udf, P1] and target Udf, the window at i=0 misses and the one at i=1 gives titles
        /// [Dataset, Sdf, Udf]. With fewer than three screens, or an unknown name, nothing changes.
        /// </summary>
        private void JumpToScreen(string screenName)
        {
            var visibleScreenNames = new[] { string.Empty, string.Empty, string.Empty };

            for (var i = 0; i < _screens.Count - 2; i++)
            {
                visibleScreenNames[0] = _screens[i].ScreenName;
                visibleScreenNames[1] = _screens[i + 1].ScreenName;
                visibleScreenNames[2] = _screens[i + 2].ScreenName;

                if (visibleScreenNames.Contains(screenName))
                {
                    _tabTitleViews[0].Text = visibleScreenNames[0];
                    _tabTitleViews[1].Text = visibleScreenNames[1];
                    _tabTitleViews[2].Text = visibleScreenNames[2];
                    LoadTab(screenName);
                    break;
                }
            }
        }

        /// <summary>
        /// Does not call the base method, so the activity is not finished here; the view model's
        /// cancel prompt decides what happens next.
        /// </summary>
        public override void OnBackPressed()
        {
            ViewModel.ShowCancelDataEntryPrompt = true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Every menu item, including the toolbar's up arrow, only raises the cancel prompt and
            // reports the item as handled.
            ViewModel.ShowCancelDataEntryPrompt = true;

            return true;
        }

        /// <summary>
        /// Paging controls are shown whenever any entries of this type exist, even if none of them
        /// pass CanAddDynamicScreen. Each addable entry becomes a screen named by its ModelName.
        /// </summary>
        private void AddPnScreens()
        {
            if (_privateNetworkScreens.Count > 0)
            {
                _nextPageButton.Visibility = ViewStates.Visible;
                _tab3Holder.Visibility = ViewStates.Visible;
            }

            foreach (var screenContent in _privateNetworkScreens)
            {
                if (CanAddDynamicScreen(screenContent))
                {
                    if (!_dynamicScreenAdded)
                    {
                        _dynamicScreenAdded = true;
                        _tabTitleViews[2].Text = screenContent.ModelName;
                    }

                    var screenFragment = new DynamicScreenFragment { ViewModel = ViewModel };
                    // The fragment gets the screen's model name and type as arguments, stored
                    // under these string keys.
                    var bundle = new Bundle();
                    bundle.PutString("ScreenNameBundleKey", screenContent.ModelName);
                    bundle.PutInt("CurrentScreenTypeBundleKey", (int)Core.Enums.Screens.ScreenType.Pn);
                    screenFragment.Arguments = bundle;
                    _screens.Add(new TabFragmentItem(screenContent.ModelName, screenFragment));
                }
            }
        }

        /// <summary>
        /// Runs first among the Add methods. When there is nothing to add and no dynamic screen
        /// exists yet, the next button and third tab are hidden; later Add calls may show them
        /// again.
        /// </summary>
        private void AddSdfScreen()
        {
            if (!CanAddDynamicScreen(_sdfDataFieldsContent))
            {
                if (_dynamicScreenAdded)
                {
                    return;
                }

                _dynamicScreenAdded = false;
                _nextPageButton.Visibility = ViewStates.Gone;
                _tab3Holder.Visibility = ViewStates.Gone;
            }
            else
            {
                if (!_dynamicScreenAdded)
                {
                    _dynamicScreenAdded = true;
                    // The third tab text must be exactly the screen name "Sdf" added below,
                    // because LoadTab matches names exactly; this overwrites the resource text set
                    // in OnCreate.
                    _tabTitleViews[2].Text = "Sdf";
                }

                var screenFragment = new DynamicScreenFragment { ViewModel = ViewModel };
                var bundle = new Bundle();
                bundle.PutInt("CurrentScreenTypeBundleKey", (int)Core.Enums.Screens.ScreenType.Sdf);
                bundle.PutString("ScreenNameBundleKey", _sdfDataFieldsContent.ModelName);
                screenFragment.Arguments = bundle;
                // The screen is listed under the literal name "Sdf", while the fragment arguments
                // carry the content's ModelName.
                _screens.Add(new TabFragmentItem("Sdf", screenFragment));
                _nextPageButton.Visibility = ViewStates.Visible;
                _tab3Holder.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Follows the same pattern as AddSdfScreen. The third tab only takes "Udf" when no Sdf
        /// screen was added before it.
        /// </summary>
        private void AddUdfScreen()
        {
            if (!CanAddDynamicScreen(_udfDataFieldsContent))
            {
                if (_dynamicScreenAdded)
                {
                    return;
                }

                _dynamicScreenAdded = false;
                _nextPageButton.Visibility = ViewStates.Gone;
                _tab3Holder.Visibility = ViewStates.Gone;
            }
            else
            {
                if (!_dynamicScreenAdded)
                {
                    _dynamicScreenAdded = true;
                    _tabTitleViews[2].Text = "Udf";
                }

                _dynamicScreenAdded = true;
                var screenFragment = new DynamicScreenFragment { ViewModel = ViewModel };
                var bundle = new Bundle();
                bundle.PutInt("CurrentScreenTypeBundleKey", (int)Core.Enums.Screens.ScreenType.Udf);
                bundle.PutString("ScreenNameBundleKey", _udfDataFieldsContent.ModelName);
                screenFragment.Arguments = bundle;
                _screens.Add(new TabFragmentItem("Udf", screenFragment));
                _nextPageButton.Visibility = ViewStates.Visible;
                _tab3Holder.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Only content with a non-empty UiComponents list becomes a screen; null content or a null
        /// list counts as empty.
        /// </summary>
        private bool CanAddDynamicScreen(Core.ViewModels.DatasetManipulation.Contents.ArbitraryScreens.ScreenDataFieldsContent screenContent)
        {
            if (screenContent == null)
            {
                return false;
            }

            if (screenContent.UiComponents == null)
            {
                return false;
            }

            if (screenContent.UiComponents.Count == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The clicked title's text is the screen name. The analytics event is logged even when
        /// LoadTab does nothing because that screen is already shown.
        /// </summary>
        private void TabOnClick(object sender, EventArgs eventArgs)
        {
            var textView = (TextView)sender;
            LoadTab(textView.Text);
            HandleTabAnalytics(textView.Text);
        }

        private void HandleTabAnalytics(string text)
        {
            // Spaces become underscores; for example, a tab titled "Cycle Data" logs
            // "select_Cycle_Data_tab".
            var replaceSpace = text.Replace(' ', '_');
            ViewModel.AnalyticsService.AnalyticsProvider.LogEvent("select_" + replaceSpace + "_tab");
        }

        /// <summary>
        /// The index refers to tab positions 0 to 2, not to positions in _screens.
        /// </summary>
        private void LoadTab(int index)
        {
            LoadTab(_tabTitleViews[index].Text);
        }

        /// <summary>
        /// Matches names exactly and case-sensitively, unlike GetScreenIndex. Unknown, empty or
        /// already shown names are ignored.
        /// </summary>
        private void LoadTab(string screenName)
        {
            if (_currentScreenName == screenName || string.IsNullOrEmpty(screenName))
            {
                return;
            }

            Android.Support.V4.App.Fragment tabContent = null;

            foreach (var item in _screens)
            {
                if (item.ScreenName == screenName)
                {
                    tabContent = item.Fragment;
                    break;
                }
            }

            if (tabContent == null)
            {
                return;
            }

            var fragmentTransaction = SupportFragmentManager.BeginTransaction();
            // Replace swaps in the fragment under the shared tag, so later calls to
            // FindFragmentByTag see the new screen.
            fragmentTransaction.Replace(Resource.Id.MainContentHolder, tabContent, MainContentFragmentTag);
            fragmentTransaction.Commit();
            _currentScreenName = screenName;
            HighlightTab(screenName);
            UpdateButtonsVisibility();
        }

        /// <summary>
        /// Back shows when the leftmost tab is not the first screen. Next hides when the rightmost
        /// tab is the last screen. For example, with 5 screens and window [Dataset, Sdf, Udf],
        /// Dataset at index 1 shows back, and Udf at index 3 (not 4) leaves next visible.
        /// </summary>
        private void UpdateButtonsVisibility()
        {
            if (GetScreenIndex(_tabTitleViews[0].Text) > 0)
            {
                _backPageButton.Visibility = ViewStates.Visible;
            }
            else
            {
                _backPageButton.Visibility = ViewStates.Gone;
            }

            if (GetScreenIndex(_tabTitleViews[2].Text) == _screens.Count - 1)
            {
                _nextPageButton.Visibility = ViewStates.Gone;
            }
            else
            {
                // With no dynamic screen, the third title matches no screen, so GetScreenIndex
                // gives -1 and control reaches here. The next button keeps the Gone state set
                // earlier.
                if (!_dynamicScreenAdded)
                {
                    return;
                }

                _nextPageButton.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// The screen must be showing in one of the tabs; otherwise GetTabIndex gives -1 and
        /// indexing the lists throws. Callers shift the window before calling LoadTab so that this
        /// holds.
        /// </summary>
        private void HighlightTab(string screenName)
        {
            foreach (var tabIndicatorView in _tabIndicatorViews)
            {
                tabIndicatorView.Visibility = ViewStates.Invisible;
            }

            var tabIndex = GetTabIndex(screenName);

            _tabIndicatorViews[tabIndex].Visibility = ViewStates.Visible;
            _tabTitleViews[tabIndex].Text = screenName;

            // ValidationErrors is read here without a null check, so it must be set before any tab
            // loads.
            if (ViewModel.ValidationErrors.ContainsKey(screenName))
            {
                IndicateError(screenName);
            }
        }

        /// <summary>
        /// Screens not currently in a tab are skipped. The colour comes from the first entry's
        /// level alone, so the list must be non-empty, and a list of [Warning, Error] is coloured
        /// as a warning.
        /// </summary>
        private void IndicateError(string screenName)
        {
            var index = GetTabIndex(screenName);

            if (index < 0)
            {
                return;
            }

            var colourResourceId = Resource.Color.AlnetorUnityDark;

            if (ViewModel.ValidationErrors[screenName][0].Level == ValidationLevel.Warning)
            {
                colourResourceId = Resource.Color.AlnetorTangyTangerine;
            }

            _tabIndicatorViews[index].SetBackgroundResource(colourResourceId);
            var colour = GetColour(colourResourceId);
            _tabTitleViews[index].SetTextColor(colour);
        }

        /// <summary>
        /// Compares names ignoring case and returns -1 when there is no match. The name must not be
        /// null.
        /// </summary>
        private int GetScreenIndex(string screenName)
        {
            var index = -1;

            for (var i = 0; i < _screens.Count; i++)
            {
                if (_screens[i].ScreenName.ToLowerInvariant() == screenName.ToLowerInvariant())
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// Returns -1 at the last screen; for example, with 5 screens, index 4 gives -1 and index 2
        /// gives 3. An unknown name gives index -1, so it returns 0.
        /// </summary>
        private int GetNextScreenIndex(string currentScreen)
        {
            var index = GetScreenIndex(currentScreen);

            if (index >= _screens.Count - 1)
            {
                return -1;
            }

            return index + 1;
        }

        /// <summary>
        /// Returns -1 at the first screen. An unknown name gives -2, which callers also treat as
        /// negative.
        /// </summary>
        private int GetPreviousScreenIndex(string currentScreen)
        {
            var index = GetScreenIndex(currentScreen);

            if (index == 0)
            {
                return -1;
            }

            return index - 1;
        }

        /// <summary>
        /// Finds which of the three tabs shows the name, or -1 if the name is outside the current
        /// window.
        /// </summary>
        private int GetTabIndex(string screenName)
        {
            var index = -1;

            for (var i = 0; i < _tabTitleViews.Count; i++)
            {
                if (_tabTitleViews[i].Text == screenName)
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        private void BackPageButtonOnClick(object sender, EventArgs eventArgs)
        {
            var prevScreenIndex = GetPreviousScreenIndex(_currentScreenName);

            if (prevScreenIndex < 0)
            {
                return;
            }

            // The window shifts before LoadTab, so HighlightTab can find the new screen among the
            // tabs.
            var prevScreenName = _screens[prevScreenIndex].ScreenName;
            ShiftTabsBackward(prevScreenIndex);
            LoadTab(prevScreenName);
        }

        private void NextPageButtonOnClick(object sender, EventArgs eventArgs)
        {
            var nextScreenIndex = GetNextScreenIndex(_currentScreenName);

            if (nextScreenIndex < 0)
            {
                return;
            }

            var nextScreenName = _screens[nextScreenIndex].ScreenName;
            ShiftTabsForward(nextScreenIndex);
            LoadTab(nextScreenName);
        }

        /// <summary>
        /// Shifts only when the current screen is in the leftmost tab; otherwise the previous
        /// screen is already visible to its left. Titles move one place right and the rightmost
        /// drops off. For example, [Dataset, Sdf, Udf] becomes [CycleData, Dataset, Sdf].
        /// </summary>
        private void ShiftTabsBackward(int prevScreenIndex)
        {
            var currentIndex = GetTabIndex(_currentScreenName);

            if (currentIndex > 0)
            {
                return;
            }

            var newScreenName = _screens[prevScreenIndex].ScreenName;
            var screen0Text = _tabTitleViews[0].Text;
            _tabTitleViews[0].Text = newScreenName;

            var screen1Text = _tabTitleViews[1].Text;
            _tabTitleViews[1].Text = screen0Text;

            _tabTitleViews[2].Text = screen1Text;

            // Error colours belong to tab positions, not names, so they must be redrawn after
            // titles move.
            RedrawErrorStates();
        }

        private void ShiftTabsForward(int nextScreenIndex)
        {
            // Screens 0 to 2 are always visible together, so no shift is needed for them, nor for
            // a screen already shown in a tab.
            if (nextScreenIndex <= 2 || GetTabIndex(_screens[nextScreenIndex].ScreenName) >= 0)
            {
                return;
            }

            // Titles move one place left and the new screen enters on the right. For example,
            // [CycleData, Dataset, Sdf] with next index 3 becomes [Dataset, Sdf, Udf].
            var newScreenName = _screens[nextScreenIndex].ScreenName;
            var screen2Text = _tabTitleViews[2].Text;
            _tabTitleViews[2].Text = newScreenName;

            var screen1Text = _tabTitleViews[1].Text;
            _tabTitleViews[1].Text = screen2Text;

            _tabTitleViews[0].Text = screen1Text;

            RedrawErrorStates();
        }

        /// <summary>
        /// Resets every tab, then recolours each tab whose screen has entries in ValidationErrors.
        /// Screens outside the window are skipped by IndicateError.
        /// </summary>
        private void RedrawErrorStates()
        {
            ResetErrorStates();

            foreach (var screenErrors in ViewModel.ValidationErrors)
            {
                IndicateError(screenErrors.Key);
            }
        }

        /// <summary>
        /// Page numbers are tab positions 0 to 2, passed to LoadTab(int).
        /// </summary>
        public void LoadPage(int page)
        {
            LoadTab(page);
        }

        /// <summary>
        /// Affects only the next button and the second and third tab titles; the first tab and the
        /// back button stay usable.
        /// </summary>
        public void EnablePaging(bool enable)
        {
            _nextPageButton.Enabled = enable;
            _tabTitleViews[1].Enabled = enable;
            _tabTitleViews[2].Enabled = enable;
        }

        public void LogEvent(string eventName)
        {
            ViewModel.AnalyticsService.AnalyticsProvider.LogEvent(eventName);
        }

        /// <summary>
        /// Pairs a screen name with its fragment instance. LoadTab and the paging methods look
        /// screens up by this name.
        /// </summary>
        private class TabFragmentItem
        {
            public string ScreenName { get; }
            public Android.Support.V4.App.Fragment Fragment { get; }

            public TabFragmentItem(string scrrenName, Android.Support.V4.App.Fragment fragment)
            {
                ScreenName = scrrenName;
                Fragment = fragment;
            }
        }
    }
}
