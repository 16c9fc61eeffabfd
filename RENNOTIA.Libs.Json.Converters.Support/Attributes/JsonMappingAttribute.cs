/*
 * Attribute pairing an API column name with an optional alternate name, both writable after
 * construction.
 */
using System;

namespace RENNOTIA.Libs.Json.Converters.Support.Attributes
{
    public class JsonMappingAttribute : Attribute, IJsonMappingAttribute
    {
        public JsonMappingAttribute(string apiColumn, string alternate = "")
        {
            ApiColumn = apiColumn;
            // When the caller omits the argument, Alternate gets the parameter's default rather
            // than null.
            Alternate = alternate;
        }

        public string ApiColumn { get; set; }
        public string Alternate { get; set; }

    }
}
