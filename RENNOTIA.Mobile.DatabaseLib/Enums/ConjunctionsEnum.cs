namespace RENNOTIA.Mobile.DatabaseLib.Enums
{
    /// <summary>
    /// How a criterion or bracket joins what comes before it. None, or the first item of a group, joins with nothing.
    /// </summary>
    public enum ConjunctionsEnum
    {
        None,
        And,
        Or,
        AndOperator = And
    }
}
