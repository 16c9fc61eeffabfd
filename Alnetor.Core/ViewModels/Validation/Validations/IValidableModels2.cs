/*
 * A group of validatable models that exposes combined validity, a Validate call and a changed
 * flag.
 */
namespace Alnetor.Core.ViewModels.Validation.Validations
{
    public interface IValidableModels2
    {
        bool IsValid { get; }
        bool Validate();
        bool HasChanged { get; }
    }
}
