/*
 * Base for dataset content view models. Subclasses provide data building, value assignment and
 * validation setup through the abstract members. The base class offers shared helpers. Amount and
 * decimal formatting go to a FormatingService owned by each instance. Date display uses an
 * extension method. Loosely typed collections become typed lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Binding.ExtensionMethods;
using Alnetor.Core.Database.Models.SavingsGroups.Interfaces;
using Alnetor.Core.Extensions;
using Alnetor.Core.ViewModels.Validation.Validations;

namespace Alnetor.Core.ViewModels.DatasetManipulation.Contents
{
    public abstract class DatasetViewModelContentBase : BaseViewModel2, IValidatableDatasetDataContent
    {
        private readonly FormatingService formatingService = new FormatingService();
        #region abstract methods

        public const int FourDecimals = 4;
        public abstract object GetData(int parentId);
        public abstract object AsssignValues(object obj);
        public abstract void InitializeValidableFields();

        #endregion

        #region public properties

        public ISavingsGroup SavingsGroup { get; set; }

        public List<TType> GetTypedList<TType>(object obj)
        {
            // A non-null object that is not enumerable makes this cast throw InvalidCastException;
            // null passes and yields an empty list.
            var list = (System.Collections.IEnumerable)obj;
            var typedList = new List<TType>();
            if (list != null)
            {
                // An object that already implements IList<object> is used as is; anything else is
                // copied into a new list first.
                System.Collections.IEnumerable systemCollsIEnumerable = list as IList<object> ?? list.Cast<object>().ToList();
                for (var i = 0; i < systemCollsIEnumerable.Count(); i++)
                    typedList.Add((TType)systemCollsIEnumerable.ElementAt(i));
            }
            return typedList;
        }

        public string GetUnformattedDecimalString(string text)
        {
            return formatingService.GetUnformattedDecimalString(text);
        }

        public decimal GetAmountFromString(string text)
        {
            return formatingService.GetAmountFromString(text);
        }

        public void FormatValue(ValidableProperty2<string> validableProperty, System.Globalization.CultureInfo culture)
        {
            // Overwrites the property's text in place, using the decimals and field type stored in
            // that property.
            validableProperty.Value = formatingService.FormatValue(validableProperty.Value, validableProperty._fieldTypeId, validableProperty._decimals, culture);
        }
        #endregion

        private IValidableModel2 CurrentValidableModel { get; set; }

        public string GetShortDateWithoutTime(DateTime datetime)
        {
            return datetime.ToDisplayDateFormat();
        }
    }
}
