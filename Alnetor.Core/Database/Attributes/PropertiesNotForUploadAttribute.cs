/*
 * Attribute carrying an array of property names to leave out of uploads, kept as the array
 * reference it was given.
 */
using System;

namespace Alnetor.Core.Database.Attributes
{
    public class PropertiesNotForUploadAttribute : Attribute
    {
        public string[] IgnoredProperties { get; set; }

        public PropertiesNotForUploadAttribute(string[] ignoredProperties)
        {
            this.IgnoredProperties = ignoredProperties;
        }
    }
}
