namespace RENNOTIA.Mobile.DatabaseLib.Enums
{
    public enum Operators
    {
        Equals,
        NotEquals,
        GreaterThan,
        /// <summary>
        /// The value is a string[] of the allowed values.
        /// </summary>
        In,
        Equal = Equals
    }
}
