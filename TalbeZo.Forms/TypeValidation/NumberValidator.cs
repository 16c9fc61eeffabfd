/*
 * Checks one numeric field. The constructor decodes the JSON value into a string, and Validate
 * runs the required, parse, minimum, maximum and decimal-place checks in order, stopping at the
 * first failure. Parsing uses the current culture, not a supplied one. Each failure adds one Error
 * naming the field to Errors.
 */
using TalbeZo.Forms.Rules;
using TalbeZo.Forms.Validation;
using System.Collections.Generic;
using System.Globalization;

namespace TalbeZo.Forms.TypeValidation
{
    public class NumberValidator : Basevalidator, ITypeValidator
    {
        public List<Error> Errors { get; } = new List<Error>();
        private string _value;

        public NumberValidator(FormField field, FormFieldRules rule) : base(field, rule)
        {
            GetValue();
        }

        public bool Validate()
        {
            var result = _rule.Required?.Value ?? false;

            if (result)
            {
                if (IsNull(_value))
                {
                    AddToErrors(_rule?.Required?.ErrorMessage, _rule.Required.Level);
                    return false;
                }
            }
            else
            {
                if (IsNull(_value))
                {
                    return true;
                }

            }
            // The parse check must pass first, because ValidateMinimum and ValidateMaximum call
            // decimal.Parse and would throw on unreadable text.
            if (!IsValid())
            {
                return false;
            }
            if (!IsNull(_rule?.Min?.Value) && !ValidateMinimum())
            {
                return false;
            }
            if (!IsNull(_rule?.Max?.Value) && !ValidateMaximum())
            {
                return false;
            }
            // A missing Decimal rule, or one of zero or less, skips this check. The value is
            // parsed again and written in invariant form so that its separator is always a dot.
            if (_rule?.Decimal?.Value > 0)
            {
                var culture = CultureInfo.CurrentCulture.NumberFormat;
                var val = decimal.Parse(_value, culture);

                if (!CheckDecimalPlaces(val.ToString(CultureInfo.InvariantCulture)))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Counts the digits after the dot. "12.345" has 3, so a limit of 2 fails, while "12.34"
        /// passes. Text without a dot, such as "12", always passes. A decimal keeps its trailing
        /// zeros, so "1.50" counts as 2 places.
        /// </summary>
        private bool CheckDecimalPlaces(string value)
        {
            var decimalPlace = (decimal)_rule.Decimal.Value;
            if (value.Contains("."))
            {
                var totalPlaces = value.Split('.')[1].Length;
                var level = _rule?.Decimal?.Level ?? ValidationLevel.Error;
                if (totalPlaces <= decimalPlace)
                {
                    return true;
                }
                AddToErrors(_rule?.Decimal?.ErrorMessage, level);
                return false;


            }
            return true;
        }

        public bool ValidateMinimum()
        {
            var val = decimal.Parse(_value);
            // Bounds are inclusive: with a Min of "10", a value of "10" passes and "9.5" fails. A
            // Min that is not a number throws a FormatException.
            var minVal = decimal.Parse(_rule?.Min?.Value);
            var level = _rule?.Min?.Level ?? ValidationLevel.Error;

            if (val >= minVal)
            {
                return true;
            }
            AddToErrors(_rule?.Min?.ErrorMessage, level);
            return false;
        }

        public bool ValidateMaximum()
        {
            var val = decimal.Parse(_value);
            var maxVal = decimal.Parse(_rule.Max.Value);
            var level = _rule?.Max?.Level ?? ValidationLevel.Error;

            if (val <= maxVal)
            {
                return true;
            }
            AddToErrors(_rule?.Max?.ErrorMessage, level);
            return false;
        }

        public bool IsValid()
        {
            decimal num;
            // Uses the current culture, so in a culture that writes the decimal separator as a
            // comma, "1,5" reads as one and a half.
            var valid = decimal.TryParse(_value, out num);
            if (!valid)
            {
                AddToErrors("Invalid number", ValidationLevel.Error);
            }

            return valid;
        }

        public void AddToErrors(string message, ValidationLevel level)
        {
            var fields = new List<FormField>();
            fields.Add(_field);
            Errors.Add(new Error() { ErrorMessage = message, Fields = fields, Level = level });
        }

        public void GetValue()
        {
            _value = GetValue<string>(_field.Value);
        }
    }
}
