/*
 * Holds a typed value with change notification and validates it on each assignment once
 * CanValidate is set. Validate copies FieldName, Value and ValidationInfo into a new field,
 * replaces Errors with the validator's errors, stores the validator's validity, then raises Errors
 * and IsValid. While CanValidate is false, Validate returns the last stored result, which is true
 * before any run. The constructors only set the decimal count and the field type id.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using TalbeZo.Vsla.Validations.ValidableField;
using TalbeZo.Vsla.Validations.Validations;
using TalbeZo.Vsla.Validations.VslaValidations;

namespace Alnetor.Core.ViewModels.Validation.Validations
{
    /// <summary>
    /// A bindable field, validated through the Vsla Validator, which picks the rules by FieldName.
    /// Amounts and decimal properties are shown with two decimals.
    /// </summary>
    public class ValidableProperty2<T> : IValidableProperty2
    {
        public int _decimals;
        public string _fieldTypeId;
        private T _value;
        private bool _isValid = true;

        public ValidableProperty2()
        {
        }

        /// <summary>
        /// Only the validation type decides the decimals: Amount gives 2 and Default gives 0.
        /// </summary>
        public ValidableProperty2(ValidationType validationType, object validationRules)
        {
            _decimals = validationType == ValidationType.Amount ? 2 : 0;
        }

        public ValidableProperty2(PropertyType propertyType)
        {
            _decimals = 2;
        }

        public ValidableProperty2(int decimals, string fieldTypeId)
        {
            _decimals = decimals;
            _fieldTypeId = fieldTypeId;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string FieldName { get; set; }

        public ValidationInfo ValidationInfo { get; set; } = new ValidationInfo();

        public ObservableCollection<Error> Errors { get; } = new ObservableCollection<Error>();

        public bool CanValidate { get; set; }

        public bool IsValid => _isValid;

        public T Value
        {
            get { return _value; }
            set
            {
                _value = value;
                // Value is raised before validation runs, so bindings see the new value even when
                // it breaks a rule.
                Raise(nameof(Value));
                if (CanValidate)
                    Validate();
            }
        }

        public bool Validate()
        {
            if (!CanValidate)
                return IsValid;
            // The Validator adds its rules to the field it is given, so each run gets a fresh one.
            var field = new ValidableField<T> { FieldName = FieldName, Value = Value, ValidationInfo = ValidationInfo };
            var state = new Validator<T>().Validate(field);
            // Errors is cleared and refilled in place, so bindings to this same collection see the
            // change, and a state with no errors leaves it empty.
            Errors.Clear();
            foreach (var error in state.Errors)
                Errors.Add(error);
            // IsValid changes only here; a Value set while CanValidate is false keeps the earlier
            // result.
            _isValid = state.Isvalid;
            Raise(nameof(Errors));
            Raise(nameof(IsValid));
            return _isValid;
        }

        private void Raise(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
