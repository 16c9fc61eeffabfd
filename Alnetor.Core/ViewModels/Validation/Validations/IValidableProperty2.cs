/*
 * An untyped validatable property that raises property-change notifications and has a settable
 * CanValidate switch. It reports IsValid and holds Error objects rather than plain strings.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using TalbeZo.Vsla.Validations.Validations;

namespace Alnetor.Core.ViewModels.Validation.Validations
{
    public interface IValidableProperty2 : INotifyPropertyChanged
    {
        bool CanValidate { get; set; }
        bool IsValid { get; }
        ObservableCollection<Error> Errors { get; }
        bool Validate();
    }
}
