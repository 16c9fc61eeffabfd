/*
 * Dispatches a field to its validation method by name. It looks up a method on VslaValidations<T>
 * named FieldNames.FieldValidationMethodNamePrefix plus the field name, invokes it on a new
 * instance with the field as argument, and turns any failure into an invalid result.
 */
using TalbeZo.Vsla.Validations.ValidableField;
using TalbeZo.Vsla.Validations.Validations;
using System;
using System.Collections.ObjectModel;
using System.Reflection;

namespace TalbeZo.Vsla.Validations.VslaValidations
{
    public class Validator<T>
    {
        public Validator()
        {
        }
        public ValidityState Validate(ValidableField<T> validationObject)
        {
            try
            {
                var validationType = typeof(VslaValidations<T>);
                // GetDeclaredMethod returns null for an unknown name, so the Invoke below throws
                // and the catch reports it.
                var methodInfo = validationType.GetTypeInfo().GetDeclaredMethod(FieldNames.FieldValidationMethodNamePrefix + validationObject.FieldName);
                var methodInvoke = new object[] { validationObject };
                var response = (ValidityState)methodInfo.Invoke(new VslaValidations<T>(), methodInvoke);
                return response;
            }
            catch (Exception exception)
            {
                var response = new ValidityState { Isvalid = false, Errors = new ObservableCollection<Error>() };
                var error = new Error
                {
                    ErrorCode = Validations.Enum.ErrorCode.Invalid,
                    ErrorMessage = exception.InnerException == null ? exception.Message : exception.InnerException.Message,
                    Seveirity = Validations.Enum.Seveirity.Error,
                    Exception = exception
                };
                response.Errors.Add(error);
                return response;
            }

        }
    }
}
