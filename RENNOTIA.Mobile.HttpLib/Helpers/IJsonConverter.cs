/*
 * JSON conversion contract; ServerResponse.GetObject calls Deserialize on the raw body.
 */
namespace RENNOTIA.Mobile.HttpLib.Helpers
{
    public interface IJsonConverter
    {
        string Serialize(object obj);

        T Deserialize<T>(string json) where T : class, new();
    }
}
