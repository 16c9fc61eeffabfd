/*
 * Attribute carrying one destination column name, set by the constructor and still writable
 * afterwards through its public setter.
 */
using System;

namespace RENNOTIA.Libs.Json.Converters.Support.Attributes
{
    public class CopyToAttribute : Attribute, ICopyToAttribute
    {
        public CopyToAttribute
            (
                string destinationColumn
            )
        {
            DestinationColumn = destinationColumn;
        }

        public string DestinationColumn { get; set; }
    }
}
