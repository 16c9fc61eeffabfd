/*
 * Builds a data-entry screen at runtime from the field list of one screen in the dataset view
 * model, and writes the user's input back into that model. OnCreateView reads the screen name and
 * type from the fragment arguments and picks the matching screen content. It then groups the
 * fields by category and inflates a header plus one widget per field, choosing the widget from the
 * field's type string. Each widget registers its bindings on one shared binding set, which is
 * applied only after every widget exists; radio buttons are wired after that. Choice-list and date
 * widgets open dialogs, and the clicked field's index is kept in fields (and in saved state) so
 * the dialog callbacks know which field to update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V7.AppCompat.Widget;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;
using Alnetor.Core;
using Alnetor.Core.Converters;
using Alnetor.Core.Database;
using Alnetor.Core.Database.Models.ScreenDefinitions;
using Alnetor.Core.Enums;
using Alnetor.Core.Enums.Screens;
using Alnetor.Core.ViewModels.DatasetManipulation;
using Alnetor.Core.ViewModels.DatasetManipulation.Contents.ArbitraryScreens;
using Alnetor.Droid.Views.UiComponents;

namespace Alnetor.Droid.Views.DatasetManipulation
{
    public class DynamicScreenFragment: DatasetFragmentBase, OptionListDialogFragment.IOptionSelected, DatePickerFragment.IDatePickerListener
    {
        /// <summary>
        /// Shared by every label binding; converts the field's validation definition into the
        /// label's text.
        /// </summary>
        private readonly IMvxValueConverter optionalValueConverter = new OptionalFieldLabelValueConverter();

        private LinearLayout _mainContent;

        private ScreenDataFieldsContent _dataFieldsContent;

        public const string ScreenNameBundleKey =  "ScreenNameBundleKey";

        public const string CurrentScreenTypeBundleKey = "CurrentScreenTypeBundleKey";

        /// <summary>
        /// Key used to save and restore the single-choice field index across recreation; its string
        /// value differs from the constant's name.
        /// </summary>
        public const string ClickedSingleChoiceFieldIndexBundleKey = "ClickedMultipleChoiceFieldIndexBundleKey";

        private const string ClickedDateFieldIndexBundleKey = "ClickedDateFieldIndexBundleKey";

        private MvxFluentBindingDescriptionSet<DynamicScreenFragment, DatasetViewModel> _bindingSet;

        /// <summary>
        /// Index into the screen's component list of the single-choice field whose option dialog is
        /// open; -1 until one is clicked, and read later by OptionSelected.
        /// </summary>
        private int _clickedSingleChoiceFieldIndex = -1;

        /// <summary>
        /// Same role as the single-choice index but for the date picker, read later by GetDate.
        /// </summary>
        private int _clickedDateFieldIndex = -1;

        /// <summary>
        /// Copied from the view model's CurrentIndex and used as the screen index in every binding
        /// path and model lookup.
        /// </summary>
        private int _screenIndex = -1;

        /// <summary>
        /// Filled while widgets are built and consumed by FinalizeRadioButtonSetup once bindings
        /// are applied; rebuilt on each AddUiWidgets call.
        /// </summary>
        private Dictionary<DataFieldHolder, MvxAppCompatRadioGroup> _radios;

        private string _screenName;

        private string _screenType;

        private IFormatingService _formattingService;

        /// <summary>
        /// The percentage box that last gained focus, so choice, date and radio clicks can clear
        /// its focus and let its blur handler restore the '%' sign.
        /// </summary>
        private EditText _currentPercentageField;

        private DatasetViewModel DatasetViewModel => (DatasetViewModel) ViewModel;

        /// <summary>
        /// Resolved from the Mvx container on first access and cached for later calls.
        /// </summary>
        public IFormatingService FormattingService
        {
            get
            {
                if (_formattingService == null)
                {
                    _formattingService = Mvx.Resolve<IFormatingService>();
                }
                return _formattingService;
            }
        }

        /// <summary>
        /// Only these two type strings produce a number-entry widget; any other type returns false.
        /// </summary>
        private bool IsANumericField(string fieldType)
        {
            switch (fieldType)
            {
                case "localMoney":
                case "decimalPercentage":
                    return true;
                default: 
                    return false;
            }
        }

        /// <summary>
        /// Order matters: the binding set is created before widgets are added, because each widget
        /// adds its bindings to it, and Apply runs only after all widgets exist.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedState)
        {
            base.OnCreateView(inflater, container, savedState);

            _bindingSet = this.CreateBindingSet<DynamicScreenFragment, DatasetViewModel>();
            View view = this.BindingInflate(Resource.Layout.DynamicScreenFragment, container, false);

            // Both values come from the arguments bundle, so the caller must supply them under
            // these keys.
            _screenName = Arguments.GetString(ScreenNameBundleKey);
            DatasetViewModel.CurrentScreenType = (ScreenType) Arguments.GetInt(CurrentScreenTypeBundleKey);

            FormFields = new List<AndroidFormField>();
            ErrorsAndWarnings = view.FindViewById<LinearLayout>(Resource.Id.errors_and_warnings);
            ErrorsAndWarningsHolder = view.FindViewById<RelativeLayout>(Resource.Id.errors_and_warnings_holder);
            CloseErrors = view.FindViewById<TextView>(Resource.Id.txt_errors_and_warnings);
            CloseErrors.Text = AppResources.Minimise;
            CloseErrors.Click += CloseErrorsClick;

            // Restores which field had a dialog open, so a dialog callback arriving after
            // recreation still updates the right component.
            if (savedState != null)
            {
                _clickedSingleChoiceFieldIndex = savedState.GetInt(ClickedSingleChoiceFieldIndexBundleKey);
                _clickedDateFieldIndex = savedState.GetInt(ClickedDateFieldIndexBundleKey);
            }

            var screenTypeToCheck = _screenType;

            // Network screens are matched by type and model name, since several network screens
            // can share the Network type; their validation errors are keyed by the screen name
            // instead of the type.
            if (DatasetViewModel.CurrentScreenType == ScreenType.Network)
            {
                screenTypeToCheck = _screenName;

                _dataFieldsContent = DatasetViewModel.DfScreensContent.Find(x => x.ScreenType == ScreenType.Network && x.ModelName == _screenName);

                // The network id is copied to the view model only when the matched screen content
                // carries one.
                if (_dataFieldsContent.NetworkId != null)
                {
                    DatasetViewModel.PrivateNetworkId = (int)_dataFieldsContent.NetworkId;
                }
            }
            else
            {
                // Other screen types are matched by type alone, and Find returns the first
                // matching entry.
                _dataFieldsContent =
                DatasetViewModel.DfScreensContent.Find(x => x.ScreenType == DatasetViewModel.CurrentScreenType);

                // For example, a screen of type Network named by its model name looks up errors
                // under that name, while any other screen looks up errors under its type's name.
                screenTypeToCheck = _dataFieldsContent.ScreenType.ToString();
            }

            _screenIndex = DatasetViewModel.CurrentIndex;

            _screenType = _dataFieldsContent.ScreenType.ToString();

            _mainContent = view.FindViewById<LinearLayout>(Resource.Id.main_content);

            AddUiWidgets(_dataFieldsContent.UiComponents);

            // Applying here also lets each radio group's ItemsSource binding create its buttons,
            // which FinalizeRadioButtonSetup then needs.
            _bindingSet.Apply();

            FinalizeRadioButtonSetup();

            // Errors are shown only when the view model holds an entry for this screen's key.
            if (DatasetViewModel.ValidationErrors.ContainsKey(screenTypeToCheck))
            {
                ShowErrors(DatasetViewModel.ValidationErrors[screenTypeToCheck]);
            }

            return view;
        }

        private void AddCategoryHeader(string categoryName)
        {
            var categoryHeader = (LinearLayout)LayoutInflater.FromContext(Activity)
                .Inflate(Resource.Layout.DynamicScreenCategoryHeader, _mainContent, false);

            // The header layout is expected to have its TextView as the first child.
            var txtCategoryHeader = (TextView) categoryHeader.GetChildAt(0);
            txtCategoryHeader.Text = categoryName;

            _mainContent.AddView(categoryHeader);
        }

        /// <summary>
        /// Linear search by Id over the screen's components; returns the position of the first
        /// match, or -1 when no component has that Id. The position is then used to index
        /// DfScreensContent[_screenIndex].UiComponents in bindings.
        /// </summary>
        private int GetFieldIndex(DataFieldHolder field)
        {
            int fieldIndex = -1;

            for (int i = 0; i < _dataFieldsContent.UiComponents.Count; i++)
            {
                if (@field.Id == _dataFieldsContent.UiComponents[i].Id)
                {
                    fieldIndex = i;
                    break;
                }
            }

            return fieldIndex;
        }

        /// <summary>
        /// Clearing focus fires the percentage box's focus-change handler, which appends '%' again;
        /// the reference is then dropped.
        /// </summary>
        private void CurrentPercentageFieldClearFocus()
        {
            _currentPercentageField?.ClearFocus();
            _currentPercentageField = null;
        }

        /// <summary>
        /// Only decimalPercentage fields get this handler, so the '%' sign is hidden while the user
        /// types and shown otherwise.
        /// </summary>
        private void RegisterPercentagesForFormatting(EditText editText, DataFieldHolder field)
        {

            if (field.FieldType != "decimalPercentage")
            {
                return;
            }

            editText.FocusChange += (sender, e) =>
            {
                // On focus the box is remembered and its '%' removed, e.g. "12.5%" becomes "12.5"
                // for editing.
                if (e.HasFocus)
                {
                    _currentPercentageField = editText;
                    editText.Text = editText.Text?.Replace("%", "");
                    return;
                }

                // Add the percentage point back to the number
                if (editText.Text != null && !editText.Text.Contains("%"))
                {
                    // On blur "12.5" becomes "12.5%"; text that already contains '%' is left alone
                    // so the sign is not doubled.
                    editText.Text = editText.Text + "%";
                }
            };

        }

        /// <summary>
        /// Expects the inflated layout to hold the label, edit box and previous-data view as
        /// children 0, 1 and 2.
        /// </summary>
        private void AddNumberEntryWidget(DataFieldHolder field)
        {
            var fieldIndex = GetFieldIndex(field);

            var numberEnterWidget = (LinearLayout)LayoutInflater.FromContext(Activity)
                .Inflate(Resource.Layout.DynamicScreenNumberEntryWidget, _mainContent, false);

            var txtLabel = (TextView) numberEnterWidget.GetChildAt(0);

            var editText = (EditText) numberEnterWidget.GetChildAt(1);

            RegisterPercentagesForFormatting(editText, field);

            // Form field key is the screen type and field name joined by a hyphen, e.g. type
            // "Personal" and field "Income" give "Personal-Income"; it ties the widgets to
            // validation messages.
            var key = $"{_screenType}-{field.Field.Name}";

            FormFields.Add(new AndroidFormField(key, editText, txtLabel));

            var previousDataView = (TextView) numberEnterWidget.GetChildAt(2);

            // Runs before the bindings are applied, so a value it writes into the model appears in
            // the edit box once Apply runs.
            ShowPreviousData(previousDataView, field, fieldIndex);

            _bindingSet.Bind(txtLabel).To(vm =>vm.DfScreensContent[_screenIndex].UiComponents[fieldIndex].Value.ValidationInfo.FieldValidationDefinition).WithConversion(optionalValueConverter);

            _bindingSet.Bind(editText).To(vm => vm.DfScreensContent[_screenIndex].UiComponents[fieldIndex].Value.Value);

            _mainContent.AddView(numberEnterWidget);
        }

        /// <summary>
        /// Same layout contract and bindings as the number widget, but without percentage
        /// formatting.
        /// </summary>
        private void AddTextEntryWidget(DataFieldHolder field)
        {
            var fieldIndex = GetFieldIndex(field);

            var textEnterWidget = (LinearLayout)LayoutInflater.FromContext(Activity).Inflate(Resource.Layout.DynamicScreenTextEntryWidget, _mainContent, false);
            var txtLabel = (TextView) textEnterWidget.GetChildAt(0);
            var editText = (EditText) textEnterWidget.GetChildAt(1);

            var key = $"{_screenType}-{field.Field.Name}";

            FormFields.Add(new AndroidFormField(key, editText, txtLabel));
            var previousDataView = (TextView)textEnterWidget.GetChildAt(2);
            ShowPreviousData(previousDataView, field, fieldIndex);
            
            
            _bindingSet.Bind(txtLabel).To(vm => vm.DfScreensContent[_screenIndex].UiComponents[fieldIndex].Value.ValidationInfo.FieldValidationDefinition).WithConversion(optionalValueConverter);

            _bindingSet.Bind(editText).To(vm => vm.DfScreensContent[_screenIndex].UiComponents[fieldIndex].Value.Value);

            _mainContent.AddView(textEnterWidget);
        }

        /// <summary>
        /// Fetches the field's previous value and either shows it beside the widget or copies it
        /// into the field as a prefill, depending on the field's ValueLocation.
        /// </summary>
        private void ShowPreviousData(TextView previousView, DataFieldHolder field, int fieldIndex)
        {

            if (DatasetViewModel.Navmode == ViewModelNavType.UserSearch)
            {
                previousView.Visibility = global::Android.Views.ViewStates.Gone;
            }

            var value = DatasetViewModel.GetPreviousDataValue(field);

            // No previous value hides the view and leaves the field's current value untouched.
            if (value == null)
            {
                previousView.Visibility = global::Android.Views.ViewStates.Gone;
                return;
            }

            // Enum values are stored as option keys, so the key text is turned into the option's
            // name; a non-numeric key or a missing key yields an empty string.
            if (field.FieldType == "enum")
            {
                value = GetOptionName(value, field.OptionList);
            }

            // "Outside" shows the previous value as a hint next to the input.
            if (field.Field.ValueLocation == "Outside")
            {
                previousView.Text = value;
                
            }
            else
            {
                previousView.Visibility =
                    global::Android.Views.ViewStates.Gone;

                // Any other location hides the hint and writes the value into the component
                // itself, so it becomes the field's current value.
                DatasetViewModel.DfScreensContent[_screenIndex].UiComponents[fieldIndex].Value.Value = value;
            }
            
            
        }

        /// <summary>
        /// Single-choice fields show their value in a TextView that opens an option dialog when
        /// clicked, rather than a spinner.
        /// </summary>
        private void AddSingleChoiceListField(DataFieldHolder field)
        {
            var fieldIndex = GetFieldIndex(field);

            var singleChoiceFieldLayout =
                (LinearLayout)LayoutInflater.FromContext(Activity)
                    .Inflate(Resource.Layout.DynamicScreenSingleChoicePolyfill, _mainContent, false);
            var txtLabel = (TextView) singleChoiceFieldLayout.GetChildAt(0);
            var txtValue = (TextView) singleChoiceFieldLayout.GetChildAt(1);

            var key = $"{_screenType}-{field.Field.Name}";

            FormFields.Add(new AndroidFormField(key, txtValue, txtLabel));

            var previousDataView = (TextView)singleChoiceFieldLayout.GetChildAt(2);

            ShowPreviousData(previousDataView, field, fieldIndex);

            // The component index is stored in the view's Tag so the shared click handler can tell
            // which field was clicked.
            txtValue.Tag = fieldIndex;

            _bindingSet.Bind(txtLabel).To(vm => vm.DfScreensContent[_screenIndex].UiComponents[fieldIndex].Value.ValidationInfo.FieldValidationDefinition).WithConversion(optionalValueConverter);

            _bindingSet.Bind(txtValue).To(vm => vm.DfScreensContent[_screenIndex].UiComponents[fieldIndex].Value.Value);




            txtValue.Click += SingleChoiceListOnClick;
            _mainContent.AddView(singleChoiceFieldLayout);
        }

        /// <summary>
        /// Builds one checkable row per option inside the field's layout and seeds the selection
        /// from previous data; the form field has no input view, only the label.
        /// </summary>
        private void AddMultiChoiceListField(DataFieldHolder field)
        {
            var fieldIndex = GetFieldIndex(field);

            var inflater = LayoutInflater.FromContext(Activity);
            var multiChoiceField =
                (LinearLayout) inflater.Inflate(Resource.Layout.DynamicScreenMultipleChoicePolyfill, _mainContent,
                    false);

            var txtFieldLabel = (TextView) multiChoiceField.GetChildAt(0);

            var key = $"{_screenType}-{field.Field.Name}";

            FormFields.Add(new AndroidFormField(key, null, txtFieldLabel));

            _bindingSet.Bind(txtFieldLabel).To(vm => vm.DfScreensContent[_screenIndex].UiComponents[fieldIndex].Value.ValidationInfo.FieldValidationDefinition).WithConversion(optionalValueConverter);

            var optionList = DatasetViewModel.DfScreensContent[_screenIndex].UiComponents[fieldIndex].OptionList;

            // Split the comma separated previous option list for the current option and add that to the options
            var previousOptionList = DatasetViewModel.GetPreviousDataValue(field);

            // Previous data is a comma-separated key list; for example "1,3,x" parses to keys 1
            // and 3, and "x" is skipped because it is not an integer.
            if (!String.IsNullOrEmpty(previousOptionList))
            {

                var possiblePreviousOptions = previousOptionList.Split(',').ToList();

                var previousOptions = new List<int>();
                
                foreach (var possiblePreviousOption in possiblePreviousOptions)
                {
                    int possiblePrevOptionInt;

                    if (int.TryParse(possiblePreviousOption, out possiblePrevOptionInt))
                    {
                        previousOptions.Add(possiblePrevOptionInt);
                    }

                }
                
                foreach (var opt in previousOptions)
                {
                    // Keys already selected are not added again, so rebuilding the screen does not
                    // duplicate selections.
                    if (!DatasetViewModel.DfScreensContent[_screenIndex].UiComponents[fieldIndex].SelectedOptions.Contains(opt))
                    {
                        DatasetViewModel.DfScreensContent[_screenIndex].UiComponents[fieldIndex].SelectedOptions.Add(opt);
                    }
                }
            }

            // Get the selected options
            var selectedOptions = DatasetViewModel.DfScreensContent[_screenIndex].UiComponents[fieldIndex].SelectedOptions;

            var checkBoxPolyfillIndex = 0;
            foreach (var option in optionList)
            {
                // Passing multiChoiceField as root attaches the inflated row and returns
                // multiChoiceField itself, so the row for option n is child n+1, after the label
                // at child 0.
                var parentLayout = (LinearLayout)inflater.Inflate(Resource.Layout.ListPolyfillControl, multiChoiceField);
                var checkedView = (CheckedTextView) parentLayout.GetChildAt(checkBoxPolyfillIndex + 1);
                checkedView.Text = option.Value;
                // Each row's Tag holds the component index, and the row starts checked when its
                // option key is already selected.
                checkedView.Tag = fieldIndex;

                checkedView.Click += OptionViewOnClick;

                checkedView.Checked = selectedOptions.Contains(option.Key);
                checkBoxPolyfillIndex++;
            }

            _mainContent.AddView(multiChoiceField);
        }

        /// <summary>
        /// Toggles the clicked row and mirrors the change in the component's SelectedOptions.
        /// </summary>
        private void OptionViewOnClick(object sender, EventArgs eventArgs)
        {
            CurrentPercentageFieldClearFocus();

            var checkedTextView = (CheckedTextView)sender;

            // The checked state is flipped by hand here before it is read below.
            checkedTextView.Checked = !checkedTextView.Checked;

            var fieldIndex = (int)checkedTextView.Tag;

            var optionText = checkedTextView.Text;

            var optionList = DatasetViewModel.DfScreensContent[_screenIndex].UiComponents[fieldIndex].OptionList;

            var optionKey = -1;

            // Options are matched by display text; the first option with equal text wins, and -1
            // is used when none matches.
            foreach (var opt in optionList)
            {
                if (opt.Value == optionText)
                {
                    optionKey = opt.Key;
                    break;
                }
            }

            if (checkedTextView.Checked)
            {
                DatasetViewModel.DfScreensContent[_screenIndex].UiComponents[fieldIndex].SelectedOptions.Add(optionKey);
            }
            else
            {
                DatasetViewModel.DfScreensContent[_screenIndex].UiComponents[fieldIndex].SelectedOptions.Remove(optionKey);
            }
        }

        /// <summary>
        /// Opens the option dialog for the clicked field; the chosen option arrives later through
        /// OptionSelected.
        /// </summary>
        private void SingleChoiceListOnClick(object sender, EventArgs eventArgs)
        {
            CurrentPercentageFieldClearFocus();

            var clickedView = (TextView) sender;
            // Kept in a field because the dialog result comes back in a separate callback.
            _clickedSingleChoiceFieldIndex = (int) clickedView.Tag;
            var field = _dataFieldsContent.UiComponents[_clickedSingleChoiceFieldIndex];

            // The component's option dictionary is copied into KeyValue items, keeping its order,
            // for the dialog.
            var options = new List<KeyValue>();
            foreach (var opt in field.OptionList)
            {
                var keyVal = new KeyValue
                {
                    Key = opt.Key,
                    Value = opt.Value
                };
                options.Add(keyVal);
            }

            ShowOptionList(options, field.Value.ValidationInfo.FieldValidationDefinition.Name, this);
        }

        /// <summary>
        /// Date fields use a clickable TextView that opens a date picker; the picked date arrives
        /// later through GetDate.
        /// </summary>
        private void AddDateField(DataFieldHolder field)
        {
            var fieldIndex = GetFieldIndex(field);

            var dateSingleChoiceFieldLayout =
                (LinearLayout)LayoutInflater.FromContext(Activity)
                    .Inflate(Resource.Layout.DynamicScreenDateEntryWidget, _mainContent, false);
            var txtLabel = (TextView) dateSingleChoiceFieldLayout.GetChildAt(0);
            var txtValue = (TextView) dateSingleChoiceFieldLayout.GetChildAt(1);

            var key = $"{_screenType}-{field.Field.Name}";

            FormFields.Add(new AndroidFormField(key, txtValue, txtLabel));

            var previousDataView = (TextView) dateSingleChoiceFieldLayout.GetChildAt(2);

            ShowPreviousData(previousDataView, field, fieldIndex);

            txtValue.Tag = fieldIndex;

            _bindingSet.Bind(txtLabel).To(vm => vm.DfScreensContent[_screenIndex].UiComponents[fieldIndex].Value.ValidationInfo.FieldValidationDefinition).WithConversion(optionalValueConverter);

            _bindingSet.Bind(txtValue).To(vm => vm.DfScreensContent[_screenIndex].UiComponents[fieldIndex].Value.Value);

              txtValue.Click += DateFieldOnClick;
            _mainContent.AddView(dateSingleChoiceFieldLayout);
        }

        /// <summary>
        /// Inflated through the binding-aware inflater so the MvxAppCompatRadioGroup can take an
        /// ItemsSource binding, which builds its buttons from the option list.
        /// </summary>
        private void AddRadioGroupField(DataFieldHolder field)
        {
            var fieldIndex = GetFieldIndex(field);

            var radioChoiceField =
                (LinearLayout)MvvmCross.Binding.Droid.BindingContext.MvxBindingContextOwnerExtensions.BindingInflate
                    (this, Resource.Layout.DynamicScreenRadioButtonGroup, _mainContent, false);

            var txtFieldLabel = (TextView) radioChoiceField.GetChildAt(0);

            var key = $"{_screenType}-{field.Field.Name}";

            FormFields.Add(new AndroidFormField(key, null, txtFieldLabel));

            var radioGroup = (MvxAppCompatRadioGroup) radioChoiceField.GetChildAt(1);

            _bindingSet.Bind(txtFieldLabel).To(vm => vm.DfScreensContent[_screenIndex].UiComponents[fieldIndex].Value.ValidationInfo.FieldValidationDefinition).WithConversion(optionalValueConverter);

            _bindingSet.Bind(radioGroup).For(v => v.ItemsSource).To(vm => vm.DfScreensContent[_screenIndex].UiComponents[fieldIndex].OptionList);

            // Stored for FinalizeRadioButtonSetup, since the buttons do not exist until the
            // binding set is applied.
            _radios.Add(field, radioGroup);

            _mainContent.AddView(radioChoiceField);
        }

        /// <summary>
        /// Must run after _bindingSet.Apply; before that the radio groups have no child buttons to
        /// wire.
        /// </summary>
        private void FinalizeRadioButtonSetup()
        {
            foreach (var radio in _radios)
            {
                SetupFieldRadioButtons(radio.Key, radio.Value);
            }
        }

        /// <summary>
        /// Tags each button of the group with the field's index, hooks its click, and checks the
        /// button of the field's selected option.
        /// </summary>
        private void SetupFieldRadioButtons(DataFieldHolder field, MvxAppCompatRadioGroup radioGroup)
        {
            var fieldIndex = GetFieldIndex(field);
            var component = DatasetViewModel.DfScreensContent[_screenIndex].UiComponents[fieldIndex];
            // SelectedOptionId is turned into its option name, and buttons are then matched to it
            // by their text.
            var selectedName = GetOptionName(component.SelectedOptionId.ToString(), component.OptionList);
            for (var i = 0; i < radioGroup.ChildCount; i++)
            {
                var radioButton = (RadioButton) radioGroup.GetChildAt(i);
                radioButton.Tag = fieldIndex;
                radioButton.Click += RadioButtonOnClick;
                radioButton.Checked = radioButton.Text == selectedName;
            }
        }

        /// <summary>
        /// Looks up the option name for a numeric key held as text, e.g. "2" returns the name
        /// stored under key 2; non-numeric text or an unknown key gives an empty string.
        /// </summary>
        private string GetOptionName(string keyText, Dictionary<int, string> options)
        {
            var optionName = string.Empty;

            int id;

            if (!int.TryParse(keyText, out id))
            {
                return optionName;
            }

            foreach (var kvPair in options)
            {
                if (kvPair.Key == id)
                {
                    optionName = kvPair.Value;
                    break;
                }
            }

            return optionName;
        }

        /// <summary>
        /// Maps the clicked button's text back to its option key and stores it as the field's
        /// selected option; nothing changes when no option text matches.
        /// </summary>
        private void RadioButtonOnClick(object sender, EventArgs eventArgs)
        {
            CurrentPercentageFieldClearFocus();

            var clickedRadioButton = (RadioButton) sender;

            var textValue = clickedRadioButton.Text;
            var fieldIndex = (int) clickedRadioButton.Tag;
            foreach (var kvPair in _dataFieldsContent.UiComponents[fieldIndex].OptionList)
            {
                if (kvPair.Value == textValue)
                {
                    DatasetViewModel.DfScreensContent[_screenIndex].UiComponents[fieldIndex].SelectedOptionId = kvPair.Key;
                    break;
                }
            }
        }

        /// <summary>
        /// Finds the category whose screen fields include one with this server id, returning that
        /// category's key or an empty string when none matches.
        /// </summary>
        private string GetFieldCategory(int fieldId)
        {
            var category = string.Empty;

            foreach (var screenCategory in _dataFieldsContent.ScreenFields)
            {
                foreach (IScreenField screenField in screenCategory.Value)
                {
                    if (screenField.IdOnServer == fieldId)
                    {
                        category = screenCategory.Key;
                        break;
                    }
                }
            }
            return category;
        }

        /// <summary>
        /// Skips null entries and entries without a Field; each type string adds at most one
        /// widget, and unknown types add nothing.
        /// </summary>
        private void AddCategoryFields(List<DataFieldHolder> categoryFields)
        {
            foreach (var uiComponent in categoryFields)
            {
                if (uiComponent == null || uiComponent.Field == null)
                {
                    continue;
                }

                if (IsANumericField(uiComponent.FieldType))
                {
                    AddNumberEntryWidget(uiComponent);
                }

                if (uiComponent.FieldType == "text")
                {
                    AddTextEntryWidget(uiComponent);
                }

                if (uiComponent.FieldType == "enum")
                {
                    AddSingleChoiceListField(uiComponent);
                }

                if (uiComponent.FieldType == "select")
                {
                    AddMultiChoiceListField(uiComponent);
                }

                if (uiComponent.FieldType == "date")
                {
                    AddDateField(uiComponent);
                }

                if (uiComponent.FieldType == "radioGroup")
                {
                    AddRadioGroupField(uiComponent);
                }
            }
        }

        /// <summary>
        /// Clears the content and the radio map, then groups fields by CategoryId in order of each
        /// category's first appearance. For each group it adds a header, named from the group's
        /// first field, then the group's fields.
        /// </summary>
        private void AddUiWidgets(List<DataFieldHolder> screenFields)
        {
            _radios = new Dictionary<DataFieldHolder, MvxAppCompatRadioGroup>();

            _mainContent.RemoveAllViews();

            var groups = from u in screenFields
                         group u by u.CategoryId into grp
                         select grp.ToList();

            foreach (var fieldGroup in groups.ToList())
            {
                var fieldCategoryName = GetFieldCategory(fieldGroup[0].Id);

                AddCategoryHeader(fieldCategoryName);

                AddCategoryFields(fieldGroup);
            }
        }

        /// <summary>
        /// Stores the clicked date field's index, then opens the picker titled with the field's
        /// definition name.
        /// </summary>
        private void DateFieldOnClick(object sender, EventArgs eventArgs)
        {
            CurrentPercentageFieldClearFocus();

            var clickedView = (TextView) sender;
            _clickedDateFieldIndex = (int) clickedView.Tag;

            var dateLabel = DatasetViewModel.DfScreensContent[_screenIndex].UiComponents[_clickedDateFieldIndex].Value.ValidationInfo.FieldValidationDefinition.Name;  // using Name not Label because I want it to say 'Date on DL' not 'My reminder on...'
            ShowDatePicker(this, dateLabel);
        }

        /// <summary>
        /// Dialog callback: writes the chosen key into the single-choice field recorded when the
        /// list was opened.
        /// </summary>
        public void OptionSelected(KeyValue selectedOption)
        {
            DatasetViewModel.DfScreensContent[_screenIndex].UiComponents[_clickedSingleChoiceFieldIndex].SelectedOptionId = selectedOption.Key;
        }

        /// <summary>
        /// Stores the date as text in the current culture's short date pattern ("d") in the field
        /// recorded when the picker was opened.
        /// </summary>
        public void GetDate(DateTime date)
        {
            var selectedDate = date.ToString("d");

            DatasetViewModel.DfScreensContent[_screenIndex].UiComponents[_clickedDateFieldIndex].Value.Value = selectedDate;
        }

        /// <summary>
        /// Cancelling the picker leaves the field's value unchanged.
        /// </summary>
        public void CancelButton()
        {}

        /// <summary>
        /// Saves both clicked-field indices, -1 when none was clicked, so OnCreateView can restore
        /// them after recreation.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            outState.PutInt(ClickedSingleChoiceFieldIndexBundleKey, _clickedSingleChoiceFieldIndex);
            outState.PutInt(ClickedDateFieldIndexBundleKey, _clickedDateFieldIndex);
        }
    }
}
