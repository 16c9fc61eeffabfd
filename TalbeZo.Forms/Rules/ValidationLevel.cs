/*
 * Two validation levels, Error and Warning; Error is the default value 0.
 */
namespace TalbeZo.Forms.Rules
{
    public enum ValidationLevel
    {
        Error,
        Warning
    }
}
