namespace TalbeZo.Forms.Rules
{
    public enum FormFieldType
    {
        Text,
        Numeric,
        Date,
        SingleSelect,
        MultiSelect,
        Check,

        // The app's names for the same types; they take the same validators.
        Number = Numeric,
        Integer = Numeric,
        DateTime = Date,
        Select = SingleSelect,
        CheckBox = Check
    }
}
