/*
 * String constants for field types; being consts they are compiled into callers, so changing a
 * value needs those callers rebuilt.
 */
namespace Alnetor.Core.Enums.Screens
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
