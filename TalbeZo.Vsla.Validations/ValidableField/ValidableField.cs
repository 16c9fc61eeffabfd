/*
 * Holds one field's name and value with its list of rules. Callers add rules through
 * BuildValidations, then Validate runs each rule against Value and refills the Errors collection.
 */
using TalbeZo.Vsla.Validations.Validations;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace TalbeZo.Vsla.Validations.ValidableField
{
    public class ValidableField<T> : IValidableField<T>
    {
        private ValidationInfo _validationInfo;
        private List<ValidationRule<T>> _validationRules;
        public ValidableField()
        {
            _validationRules = new List<ValidationRule<T>>();
            Errors = new ObservableCollection<Error>();
        }
        public string FieldName { get; set; }
        public T Value { get; set; }
        public ValidationInfo ValidationInfo
        {
            // With no info set, each read yields a fresh default ValidationInfo that is not
            // stored.
            get { return _validationInfo ?? new ValidationInfo(); }
            set { _validationInfo = value; }
        }
        public List<ValidationRule<T>> ValidationRules
        {
            get { return _validationRules; }
            set { _validationRules = value; }
        }
        public ObservableCollection<Error> Errors { get; private set; }
        public ValidityState Validate()
        {
            // Lazy query: the rules run only when the loop below enumerates it, which happens
            // after Errors is cleared.
            var errors = _validationRules
                .Where(v => !v.Check(Value, ValidationInfo))
                .Select(v => v.ValidationError);
            Errors.Clear();
            foreach (var error in errors)
            {
                Errors.Add(error);
            }
            // The returned state shares this field's Errors collection, so a later Validate call
            // changes it too.
            var validity = new ValidityState { Isvalid = !Errors.Any(), Errors = Errors };
            return validity;
        }
        public void BuildValidations(ValidationRule<T> validationRule)
        {
            ValidationRules.Add(validationRule);
        }
    }
}
