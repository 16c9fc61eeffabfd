/*
 * Declares a validatable model. It exposes IsValid, HasChanged, an Errors sequence, a Validate
 * call, its IValidableProperty2 list and a ModelName, plus a change event paired with
 * RegisterValidationPropertyChangeListener.
 */
using System;
using System.Collections.Generic;

namespace Alnetor.Core.ViewModels.Validation.Validations
{
    public interface IValidableModel2
    {
        event EventHandler ModelHasChangedListener;
        bool IsValid { get; }
        bool HasChanged { get; }
        IEnumerable<TalbeZo.Vsla.Validations.Validations.Error> Errors { get; }
        List<IValidableProperty2> GetValidableProperties();
        bool Validate();
        void RegisterValidationPropertyChangeListener();
        string ModelName { get; set; }
    }
}
