namespace RENNOTIA.Mobile.HttpLib.Enums
{
    /// <summary>
    /// Call timeouts in milliseconds.
    /// </summary>
    public enum ApiTimeoutEnum
    {
        Normal = 30000,
        NORMAL = Normal
    }
}
