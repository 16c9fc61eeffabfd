/*
 * A rule exposes the error it reports and a boolean check.
 */
namespace TalbeZo.Vsla.Validations.Validations
{
    public interface IValidationRule<T>
    {
        Error ValidationError { get; set; }
        bool Check(T value, object compareValue);
    }
}
