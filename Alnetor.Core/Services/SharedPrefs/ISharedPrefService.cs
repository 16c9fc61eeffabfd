/*
 * Declares a key-value preference store with an Initialize step, a generic save, string and
 * boolean reads, and removal.
 */
namespace Alnetor.Core.Services.SharedPrefs
{
    public interface ISharedPrefService
    {
        void Initialize();
        void Save<T>(string key, T value);
        string GetString(string key);
        /// <summary>
        /// Returns false for a missing key unless the caller passes another default.
        /// </summary>
        bool GetBool(string key, bool defaultValue = false);
        void Remove(string key);
    }
}
