/*
 * A typed validatable property that raises property-change notifications and takes
 * ValidationRule<T> rules through AddValidation. Validate returns a bool, and the property exposes
 * IsValid and string error messages.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using TalbeZo.Vsla.Validations.Validations;

namespace Alnetor.Core.ViewModels.Validation.Validations
{
    public interface IValidableProperty<T> : INotifyPropertyChanged
    {
        bool IsValid { get; }
        ObservableCollection<string> Errors { get; }
        void AddValidation(ValidationRule<T> rule);
        bool Validate();
    }
}
