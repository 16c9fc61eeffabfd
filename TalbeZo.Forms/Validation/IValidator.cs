/*
 * Two Validate overloads, for one object or a list of FormField, each against FormValidationRules,
 * plus an Error list.
 */
using System.Collections.Generic;
using TalbeZo.Forms.Rules;

namespace TalbeZo.Forms.Validation
{
    public interface IValidator
    {
        bool Validate(object validatableObject, FormValidationRules rules);

        bool Validate(List<FormField> formFields, FormValidationRules rules);

        List<Error> Errors { get; }
    }
}
