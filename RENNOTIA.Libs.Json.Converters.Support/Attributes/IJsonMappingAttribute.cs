/*
 * Contract for an API column name and an alternate name, redeclaring object's Equals and
 * GetHashCode.
 */
namespace RENNOTIA.Libs.Json.Converters.Support.Attributes
{
    public interface IJsonMappingAttribute
    {
        string ApiColumn { get; set; }

        bool Equals(object obj);

        int GetHashCode();

        string Alternate { get; set; }
    }
}
