/*
 * Declares reading and writing of settings by either a UserSettings enum value or a plain string
 * name. Writes accept any object as the value and return the resulting Setting.
 */
using System.Threading.Tasks;
using Alnetor.Core.Database.Models.Settings;
using Alnetor.Core.Enums;

namespace Alnetor.Core.Services.Settings
{
    internal interface ISettingsService
    {
        Task<Setting> ReadAsync(UserSettings settingName);
        Task<Setting> ReadAsync(string settingName);
        Task<Setting> WriteAsync(UserSettings settingName, object value);
        Task<Setting> WriteAsync(string settingName, object value);
        Task<bool> CheckSettingExistsAsync(UserSettings settingName);
    }
}
