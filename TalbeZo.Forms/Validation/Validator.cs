using TalbeZo.Forms.Attributes;
using TalbeZo.Forms.Rules;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TalbeZo.Forms.Validation
{
    /// <summary>
    /// Errors accumulate across calls except through the object overload, which clears them first.
    /// </summary>
    public class Validator : IValidator
    {
        private List<Error> _errors = new List<Error>();
        public CultureInfo Culture { get; set; }
        private bool _isValid = true;

        internal Validator(CultureInfo cultureInfo)
        {
            Culture = cultureInfo;
        }

        /// <summary>
        /// Validate an object against rules
        /// </summary>
        /// <param name="validatableObject">Object that contain all data fields using data annotation attribute </param>
        /// <returns></returns>
        public bool Validate(Object validatableObject, FormValidationRules rules)
        {
            _errors.Clear();

            //convert the object to form
            var formConverter = new FormConverter(validatableObject);
            var form = formConverter.GetForm();

            // A form-name mismatch returns false with no error recorded, so Errors stays empty.
            if (form.Name != rules.FormName)
                return false;


            // using SimplevValidator to validate all simple field
            var simpleValidator = new SimpleValidator(form.SimpleFields, rules, Culture);
            var simpleValidatorResult = simpleValidator.Validate();
            if (!simpleValidatorResult)
            {
                foreach (var error in simpleValidator.Errors)
                {
                    Errors.Add(error);
                }
            }
            // using ComplexValidator to validate all complex fields
            var complexValidator = new ComplexValidator(form.ComplexFields, rules.ComplexRules);
            var complexValidatorResult = complexValidator.Validate();
            if (!complexValidatorResult)
            {
                foreach (var error in complexValidator.Errors)
                {
                    Errors.Add(error);
                }
            }

            return simpleValidatorResult && complexValidatorResult;
        }
        /// <summary>
        /// Validate a list of form fields against rules
        /// </summary>
        /// <param name="formFields">Fields to validate</param>
        /// <returns></returns>
        public bool Validate(List<FormField> formFields, FormValidationRules rules)
        {
            // using SimplevValidator to validate all simple field
            var simpleValidator = new SimpleValidator(formFields, rules, Culture);
            var simpleValidatorResult = simpleValidator.Validate();
            if (!simpleValidatorResult)
            {
                foreach (var error in simpleValidator.Errors)
                {
                    Errors.Add(error);
                }
            }
           

            // Same result as the simple validator, read back from the IsValid flags it set.
            return formFields.All(a => a.IsValid);
        }

        public List<Error> Errors
        {
            get
            {
                return _errors;
            }
        }
    }
}
