/*
 * Contract: a parameterless Validate giving a bool, and a list of Error.
 */
using System.Collections.Generic;
using TalbeZo.Forms.Validation;

namespace TalbeZo.Forms.TypeValidation
{
    public interface ITypeValidator
    {
        bool Validate();

        List<Error> Errors { get; }
    }
}
