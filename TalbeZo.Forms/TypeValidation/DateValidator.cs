/*
 * Checks one date field. The constructor decodes the field's JSON value into a string, and
 * Validate then runs the required, parse, minimum, maximum and exclusion checks in that order,
 * stopping at the first failure. The field value is parsed with the supplied culture, while the
 * rule bounds use a fixed yyyy-MM-dd format. Each failure appends one Error naming the field to
 * Errors, which the caller reads after Validate returns false.
 */
using TalbeZo.Forms.Rules;
using TalbeZo.Forms.Validation;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TalbeZo.Forms.TypeValidation
{
    public class DateValidator : Basevalidator, ITypeValidator
    {
        public List<Error> Errors { get; } = new List<Error>();
        private string _value;
        private CultureInfo _cultureInfo;
        /// <summary>
        /// Format the Min and Max rule values must use; the field value itself follows the culture
        /// instead.
        /// </summary>
        private string _serverDateFormat = "yyyy-MM-dd";

        public DateValidator(FormField field, FormFieldRules rule, CultureInfo cultureInfo) : base(field, rule)
        {
            _cultureInfo = cultureInfo;
            // The value is decoded once here, so later changes to the field's Value are not seen
            // by Validate.
            GetValue();
        }

        public bool Validate()
        {
            // A missing Required rule counts as not required; a blank optional value then passes
            // without any further checks.
            if (_rule.Required?.Value ?? false )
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
            // The parse check comes before Min and Max because those call DateTime.Parse, which
            // throws on text it cannot read.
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
            if (_rule?.Unique?.Value != null && !ValidateUniqueType())
            {
                return false;
            }
            return true;
        }

        public bool ValidateMinimum()
        {
            var val = DateTime.Parse(_value,_cultureInfo);
            DateTime minVal;
            // A bound that is not exactly in yyyy-MM-dd form is reported with the Min message, the
            // same as a value below it.
            var result = DateTime.TryParseExact(_rule?.Min?.Value, _serverDateFormat, null, DateTimeStyles.None, out minVal);
            var level = _rule?.Min?.Level ?? ValidationLevel.Error;
            if(!result)
            {
                AddToErrors(_rule?.Min?.ErrorMessage, level);
                return false;
            }

            // Equal dates pass; only a value earlier than the bound fails.
            if (DateTime.Compare(val, minVal) < 0)
            {
                AddToErrors(_rule?.Min?.ErrorMessage, level);
                return false;
            }
            return true;
        }

        public bool ValidateMaximum()
        {
            var val = DateTime.Parse(_value, _cultureInfo);
            DateTime maxVal;
            var result = DateTime.TryParseExact(_rule.Max.Value, _serverDateFormat, null, DateTimeStyles.None, out maxVal);
            var level = _rule?.Max?.Level ?? ValidationLevel.Error;
            if (!result)
            {
                AddToErrors(_rule?.Max?.ErrorMessage, level);
                return false;
            }

            // Equal dates pass; only a value later than the bound fails.
            if (DateTime.Compare(val, maxVal) > 0)
            {
                AddToErrors(_rule?.Max?.ErrorMessage, level);
                return false;
            }
            return true;
        }

        public bool ValidateUniqueType()
        {
            // An empty exclusion list accepts every date.
            if (_rule.Unique.Value.Count() == 0)
            {
                return true;
            }

            string[] uniqueVal = _rule.Unique.Value;
            var val = DateTime.Parse(_value, _cultureInfo);

            // Rewrites the value as invariant MM/dd/yyyy text so it can be compared with the list
            // entries as strings; a list entry written any other way never matches.
            _value = val.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);


            if (uniqueVal.Any(d => d == _value))
            {
                // Uses Error severity whatever the Unique rule's Level is.
                AddToErrors(_rule.Unique.ErrorMessage, ValidationLevel.Error);

                return false;
            }

            return true;
        }

        public bool IsValid()
        {
            DateTime date;
            var valid = ParseDate(_value, out date);
            if (!valid)
            {
                // The message is fixed here, not taken from the rule.
                AddToErrors("Invalid date format", ValidationLevel.Error);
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

        public bool ParseDate(string value, out DateTime date)
        {
            try
            {
                // TryParse reports unreadable text as false; the catch only wraps an exception
                // thrown from inside the call, adding the value and the culture name.
                if (DateTime.TryParse(value, _cultureInfo, System.Globalization.DateTimeStyles.None, out date))
                {
                    return true;
                }

                return false;
            }
            catch (Exception exc)
            {

                throw new Exception($"Unable to parse date {value}, using Culture: {_cultureInfo.DisplayName}, DateTimeStyles.None", exc);
            }
        }
    }
}
