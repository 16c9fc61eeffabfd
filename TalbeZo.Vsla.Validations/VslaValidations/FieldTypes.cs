/*
 * Public const strings naming field input kinds in lowercase camel case; callers get the values
 * compiled in and can use them as switch labels.
 */
namespace TalbeZo.Vsla.Validations.VslaValidations
{
    public class FieldTypes
    {
        public const string LocalMoney = "localMoney";
        public const string DecimalPercentage = "decimalPercentage";
        public const string Select = "select";
        public const string Text = "text";
        public const string Enum = "enum";
        public const string Date = "date";
        public const string RadioGroup = "radioGroup";
    }
}
