/*
 * Contract for a read-write destination column name, which CopyToAttribute implements.
 */
namespace RENNOTIA.Libs.Json.Converters.Support.Attributes
{
    public interface ICopyToAttribute
    {
        string DestinationColumn { get; set; }
    }
}
