/*
 * Builds a field label from a field definition, adding a suffix when the field is not mandatory.
 */
using System;
using System.Globalization;
using MvvmCross.Platform.Converters;
using static TalbeZo.Vsla.Validations.ValidableField.ValidationInfo;

namespace Alnetor.Core.Converters
{
    public class OptionalFieldLabelValueConverter : MvxValueConverter<DataFieldDefinition, string>
    {
        protected override string Convert(DataFieldDefinition fieldDefinition, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            if (fieldDefinition.Mandatory)
                return fieldDefinition.Name;

            // For example, the name "Age" becomes "Age (optional)". The suffix is fixed English
            // text, and a null definition throws.
            return $"{fieldDefinition.Name} (optional)";
        }
    }
}
