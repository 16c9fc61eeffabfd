/*
 * Checks a single- or multi-select field, whose value is decoded from JSON into a comma-separated
 * string. Validate enforces only Required: a blank required value fails with the rule's message
 * and level, and a blank optional one passes. A non-blank value goes on to the private IsValid.
 * The bound checks and the parameterless IsValid throw NotSupportedException.
 */
using TalbeZo.Forms.Rules;
using TalbeZo.Forms.Validation;
using System;
using System.Collections.Generic;

namespace TalbeZo.Forms.TypeValidation
{
    public class MultiSelectValidator : Basevalidator, ITypeValidator
    {
        public List<Error> Errors { get; } = new List<Error>();
        private string _value;

        public MultiSelectValidator(FormField field, FormFieldRules rule) : base(field, rule)
        {
            GetValue();
        }

        public bool Validate()
        {
           var isRequired = _rule.Required?.Value ?? false;

            if (isRequired)
            {
                if (IsNull(_value))
                {
                    // isRequired is only true when Required is non-null, so its Level can be read
                    // directly.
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
            if (!IsValid(isRequired))
            {
                return false;
            }
           
            return true;
        }

        private bool IsValid(bool required)
        {
            try
            {
                // Splitting on commas gives at least one part for any text: "a,b" gives two parts
                // and "a" gives one, so non-blank input is accepted here.
                if (_value.Split(',').Length != 0)
                {
                    return true;
                }
                if (!required)
                {
                    return true;
                }
                var validationLevel = _rule.Required.Level;
                AddToErrors(_rule?.Required?.ErrorMessage, validationLevel);

                return false;
            }
            catch (Exception)
            {
                // Any exception during the split is recorded as an invalid-field error named after
                // the field instead of being thrown.
                AddToErrors($"Invalid {_field.Name}", ValidationLevel.Error);
                return false;
            }


        }

        /// <summary>
        /// Not called by Validate; min and max bounds do not apply to selections.
        /// </summary>
        public bool ValidateMinimum()
        {
            throw new NotSupportedException();
        }

        public bool ValidateMaximum()
        {
            throw new NotSupportedException();
        }

        public bool IsValid()
        {
            throw new NotSupportedException();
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
