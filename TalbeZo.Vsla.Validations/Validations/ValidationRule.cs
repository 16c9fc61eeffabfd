/*
 * Base class for field rules. Subclasses supply Check and a float comparison. Execute chooses
 * between that comparison, a date comparison and a caller-supplied formula, fetching compare
 * values from ValidationInfo.CompareData by name, and lets a rule pass when its compare data is
 * missing. Helpers parse numbers, strip a trailing percent sign and read amounts.
 */
using TalbeZo.Vsla.Validations.ValidableField;
using System;
using System.Collections.Generic;

namespace TalbeZo.Vsla.Validations.Validations
{
    public abstract class ValidationRule<T> : IValidationRule<T>
    {
        public string ValidationFieldName { get; set; }
        public bool CheckUnique { get; set; }
        public bool IsConditional { get; set; }
        public List<string> CompareFieldNames { get; set; }
        /// <summary>
        /// Receives the checked value, the compare-data delegates and the compare field names;
        /// Execute uses it whenever the single-field comparison does not apply.
        /// </summary>
        public Func<object, Dictionary<string, Func<string, object>>, List<string>, bool> ValidationFormular { get; set; }
        public abstract bool Check(T value, object compareValue);
        public abstract bool ValidationCompareMethod(float value, float compareValue);
        public Error ValidationError { get; set; }
        public virtual bool ValidationDateCompareMethod(DateTime value, DateTime comareValue)
        {
            // True when value is equal to or later than comareValue.
            var o = DateTime.Compare(value, comareValue);
            return o >= 0;
        }
        protected ValidationRule()
        {
        }
        public float GetFloat(object value)
        {
            float floatValue;
            // Matches any boxed int; other non-string values reach TryParse as null, fail and
            // throw.
            if (value is int?)
            {
                floatValue = Convert.ToSingle(value);
                return floatValue;
            }
            // Parses with the current culture, so "12.5" gives 12.5 where the decimal separator is
            // a period.
            if (float.TryParse(value as string, out floatValue))
            {
                return floatValue;
            }
            throw new Exception($"Unacceptable value {value}");
        }
        public bool HasValue(T value)
        {
            if (typeof(T) == typeof(string)) return !string.IsNullOrEmpty(value as string);
            // Any non-null int? counts as present, zero included.
            if (typeof(T) == typeof(int?)) return value != null && !value.Equals(default(T));
            return value != null;
        }
        public bool IsCompareDataAvailable(ValidationInfo validationInfo)
        {
            var Isvalid = true;
            // When compare data is optional it is always treated as available; a null info falls
            // through to the else branch and yields false.
            if (validationInfo != null && !validationInfo.CompareDataMandatory)
            {
                return true;
            }
            if (validationInfo != null && CompareFieldNames.Count > 0)
            {
                foreach (var name in CompareFieldNames)
                {
                    // Each named entry must exist, and its delegate, called with its own name,
                    // must return something whose text is not empty; the first name that fails
                    // stops the loop.
                    if (validationInfo.CompareData != null &&
                        validationInfo.CompareData[name] != null
                        && validationInfo.CompareData[name](name) != null &&
                        validationInfo.CompareData[name](name).ToString() != "")
                    {
                        continue;
                    }
                    Isvalid = false;
                    break;
                }
            }
            else
            {
                Isvalid = false;
            }

            return Isvalid;
        }
        public virtual bool Execute(object value, object validationInfor)
        {
            var validationInfo = (ValidationInfo)validationInfor;
            if (IsCompareDataAvailable(validationInfo))
            {
                // The direct comparison applies only to exactly one compare field on a
                // non-conditional rule; all other cases go to the formula.
                if (CompareFieldNames.Count == 1 && !IsConditional)
                {
                    try
                    {
                        var leftValue = GetFloat(value);
                        var rightValue = GetFloat(validationInfo.CompareData[CompareFieldNames[0]](CompareFieldNames[0]));
                        return ValidationCompareMethod(leftValue, rightValue);
                    }
                    catch (Exception)
                    {
                        try
                        {
                            DateTime leftDateTime;
                            if (DateTime.TryParse(value as string, out leftDateTime))
                            {
                                var rightValue = DateTime.Parse(validationInfo.CompareData[CompareFieldNames[0]](CompareFieldNames[0]) as string);
                                return ValidationDateCompareMethod(leftDateTime, rightValue);
                            }
                        }
                        catch (Exception)
                        {
                            // Any failure in the date step, such as a right-hand value that is not
                            // a date, becomes this exception.
                            throw new Exception("Value cannot be parsed to a date");
                        }
                    }

                }
                return HandleValidationFormular(value, validationInfo);
            }
            // Missing compare data counts as a pass.
            return true;
        }
        private bool HandleValidationFormular(object value, ValidationInfo validationInfo)
        {
            if (ValidationFormular != null)
                return ValidationFormular.Invoke(value, validationInfo.CompareData, CompareFieldNames);
            else
                throw new Exception("Missing validation formular");
        }
        public static string RemovePercentageIfPresent(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                if (text.Contains("%"))
                    if (text.LastIndexOf("%", StringComparison.CurrentCulture) == (text.Length - 1))
                    {
                        text = text.Substring(0, text.Length - 1);
                    }
                return text;
            }
            return text;
        }
        public decimal GetAmountFromString(string text)
        {
            // An empty string yields 0; other text goes to Decimal.Parse, which throws
            // FormatException for non-numeric text.
            if (text.Length == 0) return 0;

            return Decimal.Parse(text);
        }
    }
}
