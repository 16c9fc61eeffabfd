/*
 * Turns screen-field definitions for one screen type (Udf, Sdf or Ndf, with Ndf optionally
 * narrowed to one network id) into a list of DataFieldHolder entries that a form binds to. It also
 * copies stored values into those holders and reads edited values back out as records to save. The
 * calls run in order: LoadFieldsAsync fills ScreenFields, then AsssignValues builds the holders
 * through BuildValidableFieldProperties and copies stored StandardDefinedField or
 * NetworkDefinedFields values onto them. GetData later maps every holder that has a value back to
 * those record types for a parent id, reusing the records AsssignValues kept so their ids carry
 * over. Numbers are stored in en-US form and shown in the current culture, and multi-select values
 * are read back by splitting on commas.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform;
using RENNOTIA.Mobile.DatabaseLib;
using Alnetor.Core.Constants;
using Alnetor.Core.Database.Models.ScreenDefinitions;
using Alnetor.Core.Database.Models.ScreenDefinitions.PrivateNetworks;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.Enums.Screens;
using Alnetor.Core.Extensions;
using Alnetor.Core.Helpers;
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services;
using TalbeZo.Forms;
using Alnetor.Core.Services.SavingsGroups.DataFieldScreens;
using Alnetor.Core.Services.SavingsGroups.DatasetManipulation.PrivateNetworks;
using RENNOTIA.Mobile.HttpLib.Enums;
using TalbeZo.Vsla.Validations;

namespace Alnetor.Core.ViewModels.DatasetManipulation.Contents.ArbitraryScreens
{
    /// <summary>
    /// Form content for a screen of arbitrary data fields, whose field set comes from screen
    /// definitions rather than a fixed model.
    /// </summary>
    public class ScreenDataFieldsContent : DatasetViewModelContentBase
    {
        /// <summary>
        /// Replacing the whole list raises a change notification, but adding to or editing items
        /// inside the list does not.
        /// </summary>
        public List<DataFieldHolder> UiComponents
        {
            get => _uiComponents;
            set
            {
                _uiComponents = value;
                RaisePropertyChanged(() => UiComponents);
            }
        }

        /// <summary>
        /// Built anew on every read, and holds only fields that have a validation level or are
        /// mandatory. An empty or null UiComponents gives an empty list.
        /// </summary>
        public List<FormField> ValidatableFields
        {
            get
            {
                var formFields = new List<FormField>();
                if (UiComponents == null || UiComponents.Count == 0)
                    return formFields;
                foreach (var uiComponent in UiComponents)
                {
                    if (!string.IsNullOrEmpty(uiComponent.Field.ValidationLevel)
                        || uiComponent.Field.Mandatory)
                    {
                        var formField = new FormField();
                        // The name joins the screen type and the field name, so an Sdf field named
                        // Members gives "Sdf-Members".
                        formField.Name = string.Format("{0}-{1}", ScreenType, uiComponent.Field.Name);
                        var unformattedValue = uiComponent.Value.Value;
                        if (uiComponent.FieldType == "enum" || uiComponent.FieldType == "radioGroup")
                        {
                            // Choice fields are checked on the selected option id rather than
                            // their display text; with nothing selected the value is null.
                            unformattedValue = uiComponent.SelectedOptionId?.ToString();
                        }

                        // Percentages are checked on the plain number, without the display
                        // formatting added by FormatValue.
                        if (uiComponent.FieldType == "decimalPercentage" && !string.IsNullOrEmpty(unformattedValue))
                        {
                            unformattedValue = GetUnformattedDecimalString(unformattedValue);
                        }
                        formField.SetValue(unformattedValue);
                        formFields.Add(formField);
                    }
                }
                return formFields;
            }
        }


        /// <summary>
        /// Joins the selected option ids of a multi-select field into the single string that is
        /// saved.
        /// </summary>
        private readonly ContatenationHelper _concatenator = new ContatenationHelper();
        /// <summary>
        /// Fixed en-US culture for writing and parsing stored decimals, so stored numbers use '.'
        /// whatever the device locale; a value shown as "12,5" on such a device is stored as
        /// "12.5".
        /// </summary>
        readonly CultureInfo culture = new CultureInfo("en-US");


        /// <summary>
        /// networkId narrows an Ndf screen to one private network. The list starts empty because
        /// BuildValidableFieldProperties only builds when it finds an empty list.
        /// </summary>
        public ScreenDataFieldsContent(ScreenType screenType, int? networkId = null)
        {
            NetworkId = networkId;
            ScreenType = screenType;
            UiComponents = new List<DataFieldHolder>();
        }

        /// <summary>
        /// Runs only once: it goes on only when UiComponents is an empty list, and returns at once
        /// when it is null or already filled. It walks every list in ScreenFields and keeps fields
        /// whose type equals ScreenType and, when NetworkId is set, whose PnId matches.
        /// ScreenFields must be loaded first, because a null dictionary throws on Keys.
        /// </summary>
        public void BuildValidableFieldProperties()
        {
            if(UiComponents?.Count != 0)
                return;
            var dataFieldHolders = new List<DataFieldHolder>();
            foreach (var screenFieldList in this.ScreenFields.Keys)
            {
                foreach (var screenField in ScreenFields[screenFieldList])
                {
                    if (screenField.ScreenFieldTypeEnum == ScreenType)
                    {
                        int lastIndex;
                        if (NetworkId != null && screenField.PnId != NetworkId)
                            continue;
                        dataFieldHolders.Add(new DataFieldHolder(screenField));
                        // lastIndex points at the holder just added; the steps below, including
                        // the option-loading lambda, fill in that holder.
                        lastIndex = dataFieldHolders.Count - 1;
                        // ModelName is taken from the first matching field and then kept. For Ndf
                        // it is the name of the first matched field's private network, fetched by
                        // blocking on the async call.
                        if (string.IsNullOrEmpty(ModelName))
                        {
                            switch (this.ScreenType)
                            {
                                case ScreenType.Udf:
                                    ModelName = AppResources.DatasetSidePaneButtonUdfData;
                                    break;
                                case ScreenType.Sdf:
                                    ModelName = AppResources.DatasetSidePaneButtonSdfData;
                                    break;
                                case ScreenType.Ndf:
                                    var field = screenField;
                                    ModelName = AsyncHelper.RunSync(async () => (await Mvx.Resolve<IPrivateNetworksService>()
                                        .GetPrivateNetworkAsync(field.PnId)).Name);
                                    break;
                            }
                        }

                        if (this.ScreenType == ScreenType.Ndf)
                        {
                            dataFieldHolders[lastIndex].PrivateNetworkId = screenField.PnId;
                        }

                        // Choice fields get their option list, keyed by option id with display
                        // text, loaded synchronously by the field's server id, so the list is
                        // ready before values are assigned.
                        if (screenField.FieldTypeId == "select" || screenField.FieldTypeId =="enum" || screenField.FieldTypeId == "radioGroup")
                        {
                            var field = screenField;
                            AsyncHelper.RunSync(async () =>
                            {
                                dataFieldHolders[lastIndex].OptionList =
                                    await GetFieldOptionsListAsync(ScreenType, field.IdOnServer);
                            });
                        }

                        // Every holder's value is tagged with the same constant field name.
                        dataFieldHolders[lastIndex].Value.FieldName = FieldName;
                        dataFieldHolders[lastIndex].FieldType = screenField.FieldTypeId;
                        // Copies the definition's limits into the validation definition; a missing
                        // DecimalFractions, Max or Min becomes 0.
                        dataFieldHolders[lastIndex].Value.ValidationInfo.FieldValidationDefinition =
                            new TalbeZo.Vsla.Validations.ValidableField.ValidationInfo.DataFieldDefinition 
                            {
                                DecimalFractions = screenField.DecimalFractions ?? 0,
                                Name = screenField.Name,
                                Mandatory = screenField.Mandatory,
                                Max = screenField.Max ?? 0,
                                Min = screenField.Min ?? 0,
                                FieldTypeId = screenField.FieldTypeId,
                                ValidationLevel = screenField.ValidationLevel,
                                ValidationMessage = screenField.ValidationMessage
                            };

                    }
                }
            }
            // The built list is assigned in one step, so listeners get one change notification,
            // and validation listening is registered after that.
            UiComponents = dataFieldHolders;
            RegisterValidationPropertyChangeListener();
        }

        public ScreenType ScreenType { get; private set; }

        /// <summary>
        /// For Ndf with no NetworkId nothing is loaded and ScreenFields keeps its previous value.
        /// Every other screen type loads the standard fields for that type.
        /// </summary>
        public async Task LoadFieldsAsync()
        {
            if (ScreenType == ScreenType.Ndf)
            {
                if (NetworkId != null)
                    ScreenFields = await DataFieldScreenService.GetPrivateNetworkScreenFieldsAsync(NetworkId.Value);
            }
            else
            {
                ScreenFields = await DataFieldScreenService.GetStandardScreenFieldsAsync(ScreenType);
            }
        }

        public async Task<List<IPrivateNetwork>> GetPrivateNetworksWithFieldsAsync()
        {
            return await Ioc.Resolve<IPrivateNetworksService>().GetPrivateNetworksWithFieldsAsync();
        }

        public Dictionary<string, List<IScreenField>> ScreenFields
        {
            get => _screenFields;
            set
            {
                _screenFields = value;
                RaisePropertyChanged(() => ScreenFields);
            }
        }
        /// <summary>
        /// Resolved from the container on first use and cached for later calls.
        /// </summary>
        private IDataFieldScreensService DataFieldScreenService
        {
            get
            {
                if (_dataFieldScreensService == null)
                {
                    _dataFieldScreensService = Ioc.Resolve<IDataFieldScreensService>();
                }
                return _dataFieldScreensService;
            }
        }

        /// <summary>
        /// Returns IList&lt;NetworkDefinedFields&gt; for Ndf screens and
        /// IList&lt;StandardDefinedField&gt; otherwise; parentId becomes GroupDataId on any record
        /// created here.
        /// </summary>
        public override object GetData(int parentId)
        {
            if (ScreenType == ScreenType.Ndf)
                return GetNetworkDataFields(parentId);
            return GetStandardDataFields(parentId);
        }

        /// <summary>
        /// Nothing to set up: the fields of these screens are built from the screen definitions.
        /// </summary>
        public override void InitializeValidableFields()
        {
        }

        /// <summary>
        /// Only holders with non-empty display text are saved, and null holders or values are
        /// skipped. A choice field whose text is empty is left out even if an option id is set.
        /// </summary>
        List<DataFieldHolder> ValuedItems => UiComponents.Where(a => !string.IsNullOrEmpty(a?.Value?.Value)).ToList();

        public int? NetworkId { get; set; }

        public override string ModelName
        {
            get => _modelName;
            set { _modelName = value; RaisePropertyChanged(() => ModelName); }
        }

        /// <summary>
        /// For each holder with a value, it reuses the record with the same FieldId from the last
        /// AsssignValues call, or creates a new one for this screen type and group data id.
        /// </summary>
        IList<StandardDefinedField> GetStandardDataFields(int groupDataId)
        {
            var standardFields = new List<StandardDefinedField>();
            foreach (var validatableItem in ValuedItems)
            {
                StandardDefinedField standardFieldItem = null;
                if (_standardDefinedFields != null && _standardDefinedFields.Count != 0)
                {
                    foreach (var standardField in _standardDefinedFields)
                    {
                        if (standardField.FieldId != validatableItem.Id) continue;
                        if (validatableItem.FieldType == "date")
                        {
                            standardField.Value = FormatDate(validatableItem, standardField.Value);
                        }
                        standardFieldItem = standardField;
                        break;
                    }
                }
                if (!string.IsNullOrEmpty(validatableItem.Value.Value))
                {
                    if (validatableItem.FieldType == "date")
                    {
                        // The date is rewritten on the holder itself into the ToDFDateFormat form,
                        // and that form is what gets stored.
                        validatableItem.Value.Value = FormatDate(validatableItem, validatableItem.Value.Value);
                    }
                    standardFieldItem = standardFieldItem ?? new StandardDefinedField
                    {
                        FieldId = validatableItem.Id,
                        ScreenTypeEnum = ScreenType,
                        GroupDataId = groupDataId
                    };

                    // A server id of 0 becomes -1; a holder with DataIdOnServer 57 keeps 57, and
                    // one with 0 stores -1.
                    standardFieldItem.IdOnServer = validatableItem.DataIdOnServer == 0 ? -1 : validatableItem.DataIdOnServer;
                    // Only Sdf records carry GroupDataDataFieldId, and it follows the same 0 to -1
                    // rule.
                    if (ScreenType == ScreenType.Sdf)
                        standardFieldItem.GroupDataDataFieldId = validatableItem.GroupDataDataFieldId == 0 ? -1 : validatableItem.GroupDataDataFieldId;
                    if (validatableItem.FieldType == "decimalPercentage")
                    {
                        // The display text is turned into an amount by GetAmountFromString and
                        // written in en-US; an amount of 1250.5 is stored as "1250.5".
                        standardFieldItem.Value = GetAmountFromString(validatableItem.Value.Value).ToString(culture);
                    }
                    else if (validatableItem.FieldType == "select" || validatableItem.FieldType == "enum" 
                        || validatableItem.FieldType == "radioGroup")
                    {
                        if (!string.IsNullOrEmpty(validatableItem.Value.Value))
                        {
                            // A multi-select stores all selected ids joined by the concatenator,
                            // while enum and radioGroup store the one selected id.
                            if (validatableItem.FieldType == "select")
                                standardFieldItem.Value =
                                    _concatenator.Concatenate(validatableItem.SelectedOptions.ToArray());
                            else
                                standardFieldItem.Value = validatableItem.SelectedOptionId.ToString();
                        }
                    }
                    else if (validatableItem.FieldType == "localMoney")
                    {
                        // Money follows the same path as percentages: parsed from display text,
                        // stored in en-US form.
                        standardFieldItem.Value = GetAmountFromString(validatableItem.Value.Value).ToString(culture);
                    }
                    else
                    {
                        // Every other field type is stored as the text the user entered.
                        standardFieldItem.Value = validatableItem.Value.Value;
                    }

                    standardFields.Add(standardFieldItem);
                }
            }
            return standardFields;
        }

        /// <summary>
        /// Parses with the current culture and rewrites the date with ToDFDateFormat. Null or empty
        /// input comes back unchanged, and text that is not a date throws FormatException.
        /// </summary>
        string FormatDate(DataFieldHolder validatableItem, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                value = DateTime.Parse(value).ToDFDateFormat();
            }

            return value;
        }

        /// <summary>
        /// Works like GetStandardDataFields, but matches records kept from AsssignValues for Ndf,
        /// and new records take the holder's PrivateNetworkId. No GroupDataDataFieldId is set here.
        /// </summary>
        IList<NetworkDefinedFields> GetNetworkDataFields(int groupDataId)
        {
            var networkFields = new List<NetworkDefinedFields>();
            foreach (var validatableItem in ValuedItems)
            {
                NetworkDefinedFields networkFieldItem = null;
                if (_networkDefinedFields != null && _networkDefinedFields.Count != 0)
                {
                    foreach (var networkField in _networkDefinedFields)
                    {
                        if (networkField.FieldId != validatableItem.Id) continue;
                        if (validatableItem.FieldType == "date")
                        {
                            validatableItem.Value.Value = FormatDate(validatableItem, validatableItem.Value.Value);
                        }
                        networkFieldItem = networkField;
                        break;
                    }
                }
                if (!string.IsNullOrEmpty(validatableItem.Value.Value))
                {
                    if (validatableItem.FieldType == "date")
                    {
                        validatableItem.Value.Value = FormatDate(validatableItem, validatableItem.Value.Value);
                        
                    }
                    networkFieldItem = networkFieldItem ?? new NetworkDefinedFields
                    {
                        FieldId = validatableItem.Id,
                        PrivateNetworkId = validatableItem.PrivateNetworkId,
                        GroupDataId = groupDataId,
                    };
                    // A server id of 0 becomes -1 here too, so 0 is sent as -1 and any other id is
                    // kept.
                    networkFieldItem.IdOnServer = validatableItem.DataIdOnServer == 0 ? -1 : validatableItem.DataIdOnServer;
                    if (validatableItem.FieldType == "decimalPercentage")
                    {
                        // Percentage and money values are parsed from display text and written in
                        // en-US form, like the standard path.
                        networkFieldItem.Value = GetAmountFromString(validatableItem.Value.Value).ToString(culture);
                    }
                    else if (validatableItem.FieldType == "select" || validatableItem.FieldType == "enum"||
                        validatableItem.FieldType == "radioGroup")
                    {
                        if (!string.IsNullOrEmpty(validatableItem.Value.Value))
                        {
                            // A multi-select stores the joined ids; enum and radioGroup store the
                            // single selected id.
                            if(validatableItem.FieldType == "select")
                                networkFieldItem.Value = _concatenator.Concatenate(validatableItem.SelectedOptions.ToArray());
                            else
                                networkFieldItem.Value = validatableItem.SelectedOptionId.ToString();
                        }
                    }
                    else if (validatableItem.FieldType == "localMoney")
                    {
                        networkFieldItem.Value = GetAmountFromString(validatableItem.Value.Value).ToString(culture);
                    }
                    else
                    {
                        networkFieldItem.Value = validatableItem.Value.Value;
                    }
                    networkFields.Add(networkFieldItem);
                }
            }
            return networkFields;
        }

        /// <summary>
        /// Returns the field's options as option id mapped to display text, resolving the service
        /// on each call.
        /// </summary>
        public async Task<Dictionary<int, string>> GetFieldOptionsListAsync(ScreenType screenType, int fieldId)
        {
            return await Ioc.Resolve<IDataFieldScreensService>().GetFieldOptionListAsync(screenType, fieldId);
        }

        /// <summary>
        /// Builds the holders first, so the screen has its empty fields even when obj is null. It
        /// then copies stored values into them and returns obj unchanged. Any exception from the
        /// cast or parsing is logged and ends the copying; values already copied stay on the
        /// holders.
        /// </summary>
        public override object AsssignValues(object obj)
        {
            BuildValidableFieldProperties();
            if (obj == null)
                return null;
            try
            {
                if (ScreenType == ScreenType.Ndf)
                {
                    // obj must be an IList<NetworkDefinedFields>. It is filtered to NetworkId, so
                    // records of other networks are neither shown nor reused later by
                    // GetNetworkDataFields.
                    _networkDefinedFields = (IList<NetworkDefinedFields>)obj;
                    _networkDefinedFields =
                        _networkDefinedFields.Where(n => n.PrivateNetworkId == NetworkId).ToList();
                    foreach (var networkField in _networkDefinedFields)
                    {
                        foreach (var uiComponent in UiComponents)
                        {
                            // Each record goes to the first holder with the same Id, and the break
                            // stops the search there.
                            if (uiComponent.Id != networkField.FieldId) continue;
                            if (uiComponent.FieldType == "date")
                            {
                                if (!string.IsNullOrEmpty(networkField.Value))
                                {
                                    // Stored dates are shown as a short date without the time
                                    // part.
                                    uiComponent.Value.Value = GetShortDateWithoutTime(DateTime.Parse(networkField.Value));
                                }
                            }
                            else if (uiComponent.FieldType == "enum" || uiComponent.FieldType == "select" || uiComponent.FieldType == "radioGroup")
                            {
                                if (!string.IsNullOrEmpty(networkField.Value))
                                {
                                    if (uiComponent.FieldType == "select")
                                    {
                                        var value = "";
                                        // Stored ids are split on commas and added to
                                        // SelectedOptions without duplicates, so "3,7,3" adds 3
                                        // and 7. A non-numeric part throws FormatException, which
                                        // the outer handler logs.
                                        foreach (var id in networkField.Value.Split(',').Select(int.Parse))
                                        {
                                            if (!uiComponent.SelectedOptions.Contains(id))
                                                uiComponent.SelectedOptions.Add(id);
                                        }
                                        // Display text is built in selection order and joined by
                                        // ", ", so options {3: Cash, 7: Loan} with 3 and 7
                                        // selected show "Cash, Loan". Ids missing from OptionList
                                        // are skipped, and the text is left as it was when there
                                        // are no options.
                                        if (uiComponent.OptionList?.Count > 0)
                                        {
                                            foreach (var id in uiComponent.SelectedOptions)
                                            {
                                                foreach (var option in uiComponent.OptionList)
                                                {
                                                    if (option.Key == id)
                                                    {
                                                        if (string.IsNullOrEmpty(value))
                                                        {
                                                            value = option.Value;
                                                            break;
                                                        }
                                                        value = value + ", " + option.Value;
                                                        break;
                                                    }
                                                }
                                            }
                                            uiComponent.Value.Value = value;
                                        }
                                    }
                                    else
                                    {
                                        // A stored value that is not a number leaves the current
                                        // selection as it is.
                                        int optionId;
                                        if (int.TryParse(networkField.Value, out optionId))
                                            uiComponent.SelectedOptionId = optionId;
                                    }
                                }
                            }
                            else if (!string.IsNullOrWhiteSpace(networkField.Value))
                            {
                                // Other types copy the stored text. Money and percentages are
                                // first parsed as en-US and rewritten in the current culture, so
                                // "1250.5" becomes "1250,5" where the comma is the decimal mark.
                                // Then FormatValue runs, and a formatting failure only leaves the
                                // unformatted number.
                                uiComponent.Value.Value = networkField.Value;
                                if (uiComponent.FieldType == "decimalPercentage" || uiComponent.FieldType == "localMoney")
                                {
                                    uiComponent.Value.Value = decimal.Parse(networkField.Value, culture).ToString();
                                    try
                                    {
                                        FormatValue(uiComponent.Value, CultureInfo.CurrentCulture);
                                    }
                                    catch (Exception e)
                                    {
                                        Logger.Debug(e);
                                    }
                                }
                                
                            } 
                            // Server and network ids are copied back onto the holder so
                            // GetNetworkDataFields sends the same ids again.
                            uiComponent.DataIdOnServer = networkField.IdOnServer;
                            uiComponent.PrivateNetworkId = networkField.PrivateNetworkId;
                            break;
                        }
                    }
                }
                else
                {
                    // Standard records need no network filtering and are kept whole for
                    // GetStandardDataFields to reuse.
                    _standardDefinedFields = (IList<StandardDefinedField>)obj;

                    foreach (var standardField in _standardDefinedFields)
                    {
                        foreach (var uiComponent in UiComponents)
                        {
                            if (uiComponent.Id != standardField.FieldId) continue;
                            if (uiComponent.FieldType == "date")
                            {
                                if (!string.IsNullOrEmpty(standardField.Value))
                                {
                                    // Stored dates are shown as a short date without the time
                                    // part, as on the network path.
                                    uiComponent.Value.Value = GetShortDateWithoutTime(DateTime.Parse(standardField.Value));
                                }
                            }
                            else if (uiComponent.FieldType == "enum" || uiComponent.FieldType == "select" || uiComponent.FieldType == "radioGroup")
                            {
                                if (!string.IsNullOrEmpty(standardField.Value))
                                {
                                    if (uiComponent.FieldType == "select")
                                    {
                                        var value = "";
                                        // Same handling as the network path: comma-separated ids
                                        // are added once each, and the display text is joined with
                                        // ", " from OptionList.
                                        foreach (var id in standardField.Value.Split(',').Select(int.Parse))
                                        {
                                            if (!uiComponent.SelectedOptions.Contains(id))
                                                uiComponent.SelectedOptions.Add(id);
                                        }
                                        if (uiComponent.OptionList?.Count > 0)
                                        {
                                            foreach (var id in uiComponent.SelectedOptions)
                                            {
                                                foreach (var option in uiComponent.OptionList)
                                                {
                                                    if (option.Key == id)
                                                    {
                                                        if (string.IsNullOrEmpty(value))
                                                        {
                                                            value = option.Value;
                                                            break;
                                                        }

                                                        value = value + ", " + option.Value;
                                                        break;
                                                    }
                                                }
                                            }
                                            uiComponent.Value.Value = value;
                                        }
                                    }
                                    else
                                    {
                                        // A stored value that is not a number leaves the current
                                        // selection as it is.
                                        int optionId;
                                        if (int.TryParse(standardField.Value, out optionId))
                                            uiComponent.SelectedOptionId = optionId;
                                    }
                                }
                            }
                            else if (!string.IsNullOrWhiteSpace(standardField.Value))
                            {
                                uiComponent.Value.Value = standardField.Value;
                                if (uiComponent.FieldType == "decimalPercentage" || uiComponent.FieldType == "localMoney")
                                {
                                    // Stored en-US numbers are rewritten in the current culture
                                    // before FormatValue runs; a formatting failure is logged at
                                    // debug level only.
                                    uiComponent.Value.Value = decimal.Parse(standardField.Value, culture).ToString();
                                    try
                                    {
                                        FormatValue(uiComponent.Value, CultureInfo.CurrentCulture);
                                    }
                                    catch (Exception e)
                                    {
                                        Logger.Debug(e);
                                    }
                                }

                            }
                            // The server id is kept so GetStandardDataFields reuses it. Sdf
                            // holders also keep GroupDataDataFieldId.
                            uiComponent.DataIdOnServer = standardField.IdOnServer;
                            if (ScreenType == ScreenType.Sdf)
                                uiComponent.GroupDataDataFieldId = standardField.GroupDataDataFieldId;
                            break;
                        }
                    }
                    
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, true);
            }
            return obj;
        }

        void SetStandardDefinedValues(IList<StandardDefinedField> fields)
        {
            foreach (var field in fields)
            {
                var uiComponent = GetUiComponent(field);
                if (uiComponent == null || uiComponent.Value.Value == null)
                    continue;


                switch (uiComponent.FieldType)
                {
                    case "date":
                        SetDateField(field, uiComponent);
                        break;
                    case "select":
                        SetMultiChoiceField(field, uiComponent);
                        break;
                }
            }
        }

        void SetMultiChoiceField(StandardDefinedField field, DataFieldHolder uiComponent)
        {
            var ids = field.Value.Split(',').Select(int.Parse).ToArray();
            foreach (var id in ids.Where(id => !uiComponent.SelectedOptions.Contains(id)))
            {
                uiComponent.SelectedOptions.Add(id);
            }
            var options = uiComponent.OptionList;
        }

        void SetDateField(StandardDefinedField field, DataFieldHolder uiComponent)
        {
            DateTime date;
            if (DateTime.TryParse(field.Value, out date))
            {
                uiComponent.Value.Value = date.ToString("d");
            }
        }

        DataFieldHolder GetUiComponent(StandardDefinedField field)
        {
            DataFieldHolder dataField = null;
            foreach (var uiComponent in UiComponents)
            {
                if (uiComponent.Id != field.FieldId)
                    continue;
                dataField = uiComponent;
                break;
            }
            return dataField;
        }

        List<DataFieldHolder> _uiComponents;
        /// <summary>
        /// Tag written into every holder's value name by BuildValidableFieldProperties.
        /// </summary>
        private const string FieldName = "DataField";
        /// <summary>
        /// Field definitions grouped by key, as returned by the screen service;
        /// BuildValidableFieldProperties reads every group.
        /// </summary>
        private Dictionary<string, List<IScreenField>> _screenFields;
        /// <summary>
        /// Network records kept from the last AsssignValues, already filtered to NetworkId, and
        /// reused by GetNetworkDataFields.
        /// </summary>
        private IList<NetworkDefinedFields> _networkDefinedFields;
        /// <summary>
        /// Standard records kept from the last AsssignValues and reused by GetStandardDataFields so
        /// existing records keep their ids.
        /// </summary>
        private IList<StandardDefinedField> _standardDefinedFields;
        private IDataFieldScreensService _dataFieldScreensService;
        /// <summary>
        /// Backing value for ModelName, set once from the first matching field by
        /// BuildValidableFieldProperties.
        /// </summary>
        private string _modelName;
    }
}
