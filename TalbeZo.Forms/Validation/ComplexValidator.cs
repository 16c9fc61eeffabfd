/*
 * Evaluates each cross-field rule's NCalc expression text and records an Error for every rule
 * whose result is false. That Error lists each complex field whose GroupName matches the rule's
 * GroupFieldName. All rules are evaluated even after a failure, and any exception, such as a
 * result that is not a boolean, propagates to the caller.
 */
using NCalc;
using TalbeZo.Forms.Rules;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalbeZo.Forms.Validation
{
    public class ComplexValidator
    {
        List<ComplexField> _complexFields;
        List<ComplexRules> _complexRules;
        public List<Error> Errors { get; private set; } = new List<Error>();

        public ComplexValidator(List<ComplexField> complexFields, List<ComplexRules> complexRules)
        {
            _complexFields = complexFields;
            _complexRules = complexRules;
        }

        public bool Validate()
        {
            bool isSuccess = true;
            try
            {
                foreach (var complex in _complexRules)
                {
                    var complexField = _complexFields.Where(item => item.GroupName == complex.GroupFieldName).ToList();

                    // The expression receives no parameters here, so its result comes from the
                    // rule text alone.
                    Expression e = new Expression(complex.Value);

                    object result = e.Evaluate();

                    // The result's text must read True or False; anything else makes bool.Parse
                    // throw.
                    var isValid = bool.Parse(result.ToString());

                    if (!isValid)
                    {
                        isSuccess = false;
                        var error = new Error();
                        error.ErrorMessage = complex.ErrorMessage;
                        error.Fields = new List<FormField>();
                        error.Level = complex.Level;

                        foreach (var item in complexField)
                        {
                            // New fields carrying only the name and IsValid set to false are
                            // added, not the matched field objects.
                            error.Fields.Add(new FormField() { IsValid = false, Name = item.Name });

                        }
                        Errors.Add(error);
                    }
                }

                return isSuccess;
            }
            catch (Exception exc)
            {

                throw exc;
            }

        }
    }
}
