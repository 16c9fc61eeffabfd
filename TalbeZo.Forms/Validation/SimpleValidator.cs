/*
 * Validates each simple field against the rule whose FieldName equals the field's Name, choosing a
 * type validator from the rule's Type. Each field's IsValid is set from its own result, and a
 * failing validator's errors are copied into Errors, so every field is checked even after one
 * fails. Validate returns true only when every field is valid, which also holds for an empty list.
 */
using TalbeZo.Forms.Rules;
using TalbeZo.Forms.TypeValidation;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TalbeZo.Forms.Validation
{
    public class SimpleValidator
    {
        private List<FormField> _simpleFields;
        private CultureInfo _cultureInfo;
        public List<Error> Errors { get; private set; } = new List<Error>();
        private FormValidationRules _rules;
        private bool _isValid = true;

        public SimpleValidator(List<FormField> simpleFields, FormValidationRules rules, CultureInfo cultureInfo)
        {
            _cultureInfo = cultureInfo;
            _simpleFields = simpleFields;
            _rules = rules;
        }

        public bool Validate()
        {
            foreach (var field in _simpleFields)
            {
                // List.Find returns the first rule with a matching name, so later rules with the
                // same name are ignored.
                var formFieldRule = _rules.FieldRules.Find(item =>
                    item.FieldName == field.Name
                );

                field.IsValid = ValidateField(field, formFieldRule);
            }

            return _simpleFields.All(a => a.IsValid);
        }

        private bool ValidateField(FormField field, FormFieldRules rule)
        {

            // A field with no matching rule fails with a generic error instead of being skipped.
            if (rule == null)
            {
                var error = new Error();
                error.ErrorMessage = "Invalid validation rule";
                error.Fields = new List<FormField>();
                error.Fields.Add(field);
                error.Level = ValidationLevel.Error;
                this.Errors.Add(error);

                return false;
            }
            ITypeValidator validator = null;
            switch (rule.Type)
            {
                case FormFieldType.Date:
                    // Only dates get the supplied culture; the number validator parses with the
                    // current culture.
                    validator = new DateValidator(field, rule, _cultureInfo);
                    _isValid = validator.Validate();
                    break;
                case FormFieldType.SingleSelect:
                // Single- and multi-select fields share one validator, as do text and check
                // fields.
                case FormFieldType.MultiSelect:
                    validator = new MultiSelectValidator(field, rule);
                    _isValid = validator.Validate();
                    break;
                case FormFieldType.Numeric:
                    validator = new NumberValidator(field, rule);
                    _isValid = validator.Validate();
                    break;
                case FormFieldType.Text:
                case FormFieldType.Check:
                    validator = new TextValidator(field, rule);
                    _isValid = validator.Validate();
                    break;

                default:
                    break;
            }

            // Errors are copied only when the validator returned false.
            if (!_isValid && validator != null)
                foreach (var error in validator.Errors)
                {
                    Errors.Add(error);
                }

            return _isValid;
        }
    }
}
