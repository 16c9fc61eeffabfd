/*
 * Wraps one screen field definition, copying its server id, decimal count, field type and
 * category, and keeps the entered text in a ValidableProperty2<string> built from that decimal
 * count and field type. For a single choice, setting SelectedOptionId looks the id up in
 * OptionList and writes the matching option text into Value. Setting OptionList repeats that
 * lookup for an id already chosen, so id and list can be assigned in either order. For multiple
 * choices, each change to SelectedOptions rewrites Value as the comma-joined ids. Both choice
 * paths raise SelectedOptionIdChanged.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using MvvmCross.Platform;
using Alnetor.Core.Database.Models.ScreenDefinitions;
using Alnetor.Core.Services.Json;
using Alnetor.Core.ViewModels.Validation.Validations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alnetor.Core.ViewModels.DatasetManipulation.Contents.ArbitraryScreens
{
    internal class ContatenationHelper {
        public string Concatenate(int[] items)
        {
            // A null array gives an empty string, and { 3, 7 } gives "3,7".
            if (items == null) return string.Empty;
            return string.Join(",", items);
        }
    }

    public class DataFieldHolder : IValidatableItem
	{
		// Fields
		public int Decimals;
		public string FieldtypeId;
		private ObservableCollection<int> _selectedOptions;
		private int? _selectedOptionId;
		private Dictionary<int, string> _optionList;
		private ValidableProperty2<string> _value;
		private ContatenationHelper _concatenator = new ContatenationHelper();
		// Events
		public event EventHandler SelectedOptionIdChanged;
		public event EventHandler OptionListChanged;

		// Methods
		public DataFieldHolder(IScreenField field)
		{
			Id = field.IdOnServer;
			// A null DecimalFractions becomes 0 decimals.
			Decimals = field.DecimalFractions.GetValueOrDefault();
			FieldtypeId = field.FieldTypeId;
			Value = new ValidableProperty2<string>(Decimals, FieldtypeId);
			CategoryId = field.CategoryId;
		    Field = field;
        }

		// Properties

		public int Id
        {
            get;
            set;
        }

		public int DataIdOnServer { get; set; }

		public string FieldType
        {
            get;
            set;
        }

        public int PrivateNetworkId { get; set; }

        public int GroupDataDataFieldId { get; set; }

		public int? SelectedOptionId
		{
			get
			{
                return _selectedOptionId;
			}
			set
			{

			    _selectedOptionId = value;
					// Value keeps its old text when the list is null or empty, or when no key
					// equals the id (a null id never matches an int key).
					if (OptionList?.Count > 0)
					{
					    var matchingOptions = OptionList?.Where(option => option.Key == _selectedOptionId);


					        // Dictionary keys are unique, so at most one option is written.
					        foreach (var item in matchingOptions)
					        {
					            Value.Value = item.Value;
					        }
					}

				    SelectedOptionIdChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public ObservableCollection<int> SelectedOptions
		{
			get
			{
				// The handler is attached once, when the collection is first created, and the
				// property has no setter to replace that instance.
				if (_selectedOptions == null)
				{
					_selectedOptions = new ObservableCollection<int>();
					_selectedOptions.CollectionChanged += SelectedOptionsOnCollectionChanged;
				}
				return _selectedOptions;
			}
		}

		private void SelectedOptionsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			var j = Mvx.Resolve<ICoreJsonService>();
			// Adding 2 and then 5 gives "2,5"; clearing the collection gives an empty string.
			Value.Value = this._concatenator.Concatenate(SelectedOptions.ToArray());
			
			if (SelectedOptionIdChanged != null)
			{
				SelectedOptionIdChanged(this, EventArgs.Empty);
			}
		}

		public Dictionary<int, string> OptionList
		{
			get
			{
				return _optionList;
			}
			set
			{
				_optionList = value;
				// Re-applies the lookup only when an id was set before the options arrived.
				if (value != null && value.Count > 0 && _selectedOptionId.HasValue)
				{
                    if (_optionList?.Count > 0)
                    {
                        var matchingOptions = _optionList?.Where(option => option.Key == _selectedOptionId);

                        foreach (var item in matchingOptions)
                        {
                            Value.Value = item.Value;
                        }
                    }
                }

                // Raised on every assignment, including null or empty lists.
                OptionListChanged?.Invoke(this, EventArgs.Empty);
			}
		}

	    public ValidableProperty2<string> Value { get; set; }

        public int CategoryId { get; }

        public IScreenField Field { get; }
    }
}
