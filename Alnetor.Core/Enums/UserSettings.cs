namespace Alnetor.Core.Enums
{
    /// <summary>
    /// Setting names; the ones in use are the strings in Config.SettingKeys.
    /// </summary>
    public enum UserSettings
    {
    }
}
