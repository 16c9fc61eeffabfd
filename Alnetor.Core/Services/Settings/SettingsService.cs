/*
 * Reads and writes named settings stored as database rows, finding each by its Name column and
 * keeping its value as text. The enum overloads pass the enum member's name on to the string
 * overloads. Writes share one semaphore, so on this instance each read-then-save runs alone and
 * two writes cannot both create the same row.
 */
using RENNOTIA.Mobile.DatabaseLib.Enums;
using RENNOTIA.Mobile.DatabaseLib.Services.Database.Querying;
using Alnetor.Core.Database.Models.Settings;
using System;
using System.Threading.Tasks;

namespace Alnetor.Core.Services.Settings
{
    public class SettingsService : ServicesBase, ISettingsService
    {
        public async Task<Setting> ReadAsync(Enums.UserSettings settingName)
        {
            var result = await ReadAsync(settingName.ToString());

            return result;
        }
        public async Task<Setting> ReadAsync(string settingName)
        {
            // The name is matched with a single And criterion, and one row is expected back.
            var result = await DatabaseService.GetSingleAsync<Setting>(
                CriteriaBuilder.New().Add(nameof(Setting.Name), settingName.ToString(), ConjunctionsEnum.And));

            return result;
        }

        /// <summary>
        /// Holds one slot, so only one write at a time passes; it is per instance, not shared
        /// across instances.
        /// </summary>
        private System.Threading.SemaphoreSlim writeSettingSemaphoreSlim = new System.Threading.SemaphoreSlim(1);
        public async Task<Setting> WriteAsync(Enums.UserSettings settingName, object value)
        {
            var result = await WriteAsync(settingName.ToString(), value);

            return result;
        }

        /// <summary>
        /// Write value for a setting
        /// </summary>
        public async Task<Setting> WriteAsync(string settingName, object value)
        {
            /// Note: 
            /// When inserting/updating setting value,
            /// our app will throw exception.
            /// So in these lines, we try to protect our app from crashing!
            await writeSettingSemaphoreSlim.WaitAsync();

            try
            {
                // Reading inside the lock keeps the existence check and the save from interleaving
                // with another write.
                var settingItem = await ReadAsync(settingName);

                if (settingItem == null)
                {
                    settingItem = new Setting();
                    settingItem.Name = settingName;
                }

                // For example, 5 is stored as "5" and true as "True"; a null value throws here
                // before anything is saved.
                settingItem.Value = value.ToString();

                var result = await DatabaseService.SaveAsync(settingItem);

                return result;
            }
            catch (SQLite.Net.SQLiteException)
            {
                throw;
            }
            finally
            {
                // Releasing in finally means a failed read or save does not leave later writes
                // waiting forever.
                writeSettingSemaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Check if the setting again exists in storage or not
        /// </summary>
        /// <param name="settingName">setting name</param>
        public async Task<bool> CheckSettingExistsAsync(Enums.UserSettings settingName)
        {
            var item = await ReadAsync(settingName);

            // A row whose Id is the empty Guid counts as not existing.
            return item != null && item.Id != default(Guid);
        }
    }
}
