/*
 * Exposes the form validation rules for a saving group as a read-only property.
 */
using TalbeZo.Forms.Rules;

namespace Alnetor.Core.Services.Validation
{
    internal interface IValidationService
    {
        FormValidationRules SavingGroup { get; }
    }
}
