/*
 * Turns a screen field definition into form validation rules. GetFieldRules builds the required
 * rule, then SetFieldType maps the field type, SetDecimalCheck adds a decimal-places rule, and
 * SetRange runs twice: first with the numeric Min and Max, then with MinDate and MaxDate. SetRange
 * stops once Min or Max is set, so a numeric range takes precedence and the date range is used
 * only when the numeric one produced no rule. Every rule gets the warning level when the field
 * asks for it and the error level otherwise.
 */
using System;
using System.Linq;
using Alnetor.Core.Database.Models.ScreenDefinitions;
using TalbeZo.Forms.Rules;
using System.Globalization;
using Alnetor.Core.Services.Validation.Exceptions;

namespace Alnetor.Core.Services.Validation
{
    public class ScreenFieldsValidationHelper
    {
        private const string FieldTypeLocalMoney = "localMoney";
        private const string FieldTypeDecimalPercentage = "decimalPercentage";
        private const string FieldTypeEnum = "enum";
        private const string FieldTypeSelect = "select";
        private const string FieldTypeDate = "date";
        private const string FieldTypeRadioGroup = "radioGroup";
        private const string FieldTypeText = "text";

        private const string ValidationLevelError = "error";
        private const string ValidationLevelWarning = "warning";

        /// <summary>
        /// Returns null when the field is neither mandatory nor given a validation level, so such
        /// fields get no rules; otherwise a Required rule is always present, carrying Mandatory as
        /// its value.
        /// </summary>
        public FormFieldRules GetFieldRules(IScreenField field)
        {
            if (string.IsNullOrEmpty(field.ValidationLevel) && !field.Mandatory)
            {
                return null;
            }

            // Only the exact text "warning" lowers the level; an empty, "error" or unknown value
            // keeps Error.
            ValidationLevel level = ValidationLevel.Error;
            if (field.ValidationLevel == ValidationLevelWarning)
            {
                level = ValidationLevel.Warning;
            }

            // The field name joins the field type enum and the name with a hyphen. The message
            // falls back to the FieldRequired resource filled in with the field name.
            var rule = new FormFieldRules
            {
                FieldName = $"{field.ScreenFieldTypeEnum}-{field.Name}",
                Required = new RuleInfo<bool>
                {
                    ErrorMessage = string.IsNullOrEmpty(field.ValidationMessage)
                        ? string.Format(AppResources.FieldRequired, field.Name)
                        : field.ValidationMessage,
                    Value = field.Mandatory,
                    Level = level,
                },
            };

            SetFieldType(rule, field.FieldTypeId);
            SetDecimalCheck(rule, field);
            SetRange(rule, field, field.Min, field.Max);
            SetRange(rule, field, field.MinDate, field.MaxDate);

            return rule;
        }

        /// <summary>
        /// Accepts only decimal? or DateTime? as the range type and throws
        /// UnsupportedRangeTypeException for anything else before looking at the values. A null
        /// bound, or one that yields an empty string, gives no rule for that side.
        /// </summary>
        private void SetRange<TRangeType>(FormFieldRules rule, IScreenField field, TRangeType minValue, TRangeType maxValue)
        {
            // An earlier call already set a bound, so this call must not overwrite it.
            if (rule.Max != null || rule.Min != null)
            {
                return;
            }

            ValidationLevel level = ValidationLevel.Error;
            if (field.ValidationLevel == ValidationLevelWarning)
            {
                level = ValidationLevel.Warning;
            }

            RuleInfo<string> maxRule = null;
            RuleInfo<string> minRule = null;

            if (!new[] { typeof(decimal?), typeof(DateTime?) }.Contains(typeof(TRangeType)))
            {
                throw new UnsupportedRangeTypeException(field, typeof(TRangeType));
            }

            decimal maxDec = default(decimal);
            decimal minDec = default(decimal);
            DateTime minDateTime = default(DateTime);
            DateTime maxDateTime = default(DateTime);

            string minString = string.Empty;
            string maxString = string.Empty;

            if (maxValue != null) // Has a max value
            {
                maxString = string.Empty;
                if (typeof(TRangeType) == typeof(decimal?))
                {
                    // The decimal goes through text in the current culture, and maxString is what
                    // both the rule value and the error message show; for example, a max of 10
                    // gives "10".
                    if (decimal.TryParse(maxValue.ToString(), out maxDec))
                    {
                        maxString = maxDec.ToString();
                    }
                }
                else if (typeof(TRangeType) == typeof(DateTime?))
                {
                    // A value that cannot be formatted as a date gives null, so no max rule is
                    // added.
                    maxString = GetDateParsed(maxValue);
                    maxDateTime = (DateTime)(object)maxValue;
                }
                else
                {
                    throw new UnsupportedRangeTypeException(field, typeof(TRangeType));
                }

                if (!string.IsNullOrEmpty(maxString))
                {
                    maxRule = new RuleInfo<string>
                    {
                        Value = maxString,
                        ErrorMessage = string.Format(AppResources.ValidationErrorMax, maxString),
                        Level = level
                    };
                }
            }

            if (minValue != null)
            {
                minString = string.Empty;
                if (typeof(TRangeType) == typeof(decimal?))
                {
                    if (decimal.TryParse(minValue.ToString(), out minDec))
                    {
                        minString = minDec.ToString();
                    }
                }
                else if (typeof(TRangeType) == typeof(DateTime?))
                {
                    minString = GetDateParsed(minValue);
                    minDateTime = (DateTime)(object)minValue;
                }
                else
                {
                    throw new UnsupportedRangeTypeException(field, typeof(TRangeType));
                }

                if (!string.IsNullOrEmpty(minString))
                {
                    minRule = new RuleInfo<string>
                    {
                        Value = minString,
                        ErrorMessage = string.Format(AppResources.ValidationErrorMin, minString),
                        Level = level
                    };
                }
            }

            // The order check runs only when both sides produced a rule: Min 5 with Max 3 throws
            // InvalidRangeException, while Min 5 alone is kept without any comparison.
            if (minRule != null && maxRule != null)
            {
                if (typeof(TRangeType) == typeof(decimal?))
                {
                    if (minDec > maxDec)
                    {
                        throw new InvalidRangeException(field, minString, maxString);
                    }
                }
                else if (typeof(TRangeType) == typeof(DateTime?))
                {
                    if (minDateTime > maxDateTime)
                    {
                        throw new InvalidRangeException(field, minString, maxString);
                    }
                }
            }

            // Both are assigned here even when null, so a call that found no bounds leaves Min and
            // Max null and the next SetRange call still runs.
            rule.Max = maxRule;
            rule.Min = minRule;
        }

        /// <summary>
        /// Returns the value as yyyy-MM-dd, the only form the date validator reads for Min and Max,
        /// or null if it is not a date.
        /// </summary>
        private string GetDateParsed<TRangeType>(TRangeType value)
        {
            try
            {
                // The cast throws for a value that is not a DateTime, and the catch turns that
                // into null.
                var parsedDateTime = (DateTime)(object)value;
                return parsedDateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Adds a decimal-places rule only for decimalPercentage and localMoney fields whose
        /// DecimalFractions is set and not negative; zero is accepted.
        /// </summary>
        private void SetDecimalCheck(FormFieldRules rule, IScreenField field)
        {
            ValidationLevel level = ValidationLevel.Error;
            if (field.ValidationLevel == ValidationLevelWarning)
            {
                level = ValidationLevel.Warning;
            }

            int number = field.DecimalFractions ?? 0;

            if (field.DecimalFractions == null || number < 0)
            {
                return;
            }

            if (field.FieldTypeId == FieldTypeDecimalPercentage || field.FieldTypeId == FieldTypeLocalMoney)
            {
                rule.Decimal = new RuleInfo<int>
                {
                    Value = number,
                    ErrorMessage = string.Format(AppResources.DecimalFractionsMessage, number),
                    Level = level,
                };
            }
        }

        /// <summary>
        /// Radio groups, percentages, money and enums are all marked Integer; date, select and text
        /// map to their own types, and any other type or null falls back to Text.
        /// </summary>
        private void SetFieldType(FormFieldRules rule, string screenFieldType)
        {
            switch (screenFieldType)
            {
                case FieldTypeRadioGroup:
                case FieldTypeDecimalPercentage:
                case FieldTypeLocalMoney:
                case FieldTypeEnum:
                    rule.Type = FormFieldType.Integer;
                    break;
                case FieldTypeDate:
                    rule.Type = FormFieldType.DateTime;
                    break;
                case FieldTypeSelect:
                    rule.Type = FormFieldType.Select;
                    break;
                case FieldTypeText:
                    rule.Type = FormFieldType.Text;
                    break;
                default:
                    rule.Type = FormFieldType.Text;
                    break;

            }
        }
    }
}
