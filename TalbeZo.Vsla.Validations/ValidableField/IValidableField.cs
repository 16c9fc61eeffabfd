/*
 * Contract for a field that collects validation rules and reports its validity.
 */
using TalbeZo.Vsla.Validations.Validations;

namespace TalbeZo.Vsla.Validations.ValidableField
{
    public interface IValidableField<T>
    {
        void BuildValidations(ValidationRule<T> validationRule);
        ValidityState Validate();
    }
}
