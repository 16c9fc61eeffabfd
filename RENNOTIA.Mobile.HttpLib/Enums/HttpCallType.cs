namespace RENNOTIA.Mobile.HttpLib.Enums
{
    public enum HttpCallType
    {
        GET,
        POST,
        Get = GET,
        Post = POST,
        // A GET whose parameters travel in QueryParams.
        GetByQueryString = GET
    }
}
