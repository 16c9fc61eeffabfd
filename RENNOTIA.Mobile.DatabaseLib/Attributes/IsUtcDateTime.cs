using System;

namespace RENNOTIA.Mobile.DatabaseLib.Attributes
{
    /// <summary>
    /// Marks a DateTime property whose value already is UTC: it is stored as it is, not shifted from local time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IsUtcDateTime : Attribute
    {
    }
}
