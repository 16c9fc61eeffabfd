/*
 * Checks a text or check field, decoded from JSON into a string. Validate enforces only Required:
 * blank required text fails with the rule's message and level, and blank optional text passes. Any
 * non-blank text passes, since IsValid accepts everything.
 */
using TalbeZo.Forms.Rules;
using TalbeZo.Forms.Validation;
using System.Collections.Generic;

namespace TalbeZo.Forms.TypeValidation
{
    public class TextValidator : Basevalidator, ITypeValidator
    {
        public List<Error> Errors { get; } = new List<Error>();
        private string _value;

        public TextValidator(FormField field, FormFieldRules rule)
            : base(field, rule)
        {
            GetValue();
        }

        public bool Validate()
        {
            if (_rule.Required?.Value ?? false)
            {
                if (IsNull(_value))
                {
                    // Required.Level is read only after Required.Value was true, so Required is
                    // not null here.
                    AddToErrors(_rule.Required?.ErrorMessage, _rule.Required.Level);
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

            if (!IsValid())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Not called by Validate; bounds are not checked for text, and calling this throws
        /// NotSupportedException.
        /// </summary>
        public bool ValidateMinimum()
        {
            throw new System.NotSupportedException();
        }

        public bool ValidateMaximum()
        {
            throw new System.NotSupportedException();
        }

        public bool IsValid()
        {
            return true;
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
