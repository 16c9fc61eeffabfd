/*
 * Stores key-value settings in the app's default preferences, writing each value as its ToString
 * text and parsing it back when read. Initialize must run first, because every other method uses
 * the preferences it loads.
 */
using Android.Content;
using Android.Preferences;
using Alnetor.Core.Services.SharedPrefs;

namespace Alnetor.Droid.Services.SharedPrefs
{
    /// <summary>
    /// The app's default shared preferences; every value is kept as text.
    /// </summary>
    public class SharedPrefService : ISharedPrefService
    {
        private ISharedPreferences _preferences;

        public void Initialize()
        {
            _preferences = PreferenceManager.GetDefaultSharedPreferences(Setup.AppContext);
        }

        public void Save<T>(string key, T value)
        {
            var editor = _preferences.Edit();
            // A null value is written as a null string, and Apply saves the change asynchronously.
            editor.PutString(key, value?.ToString());
            editor.Apply();
        }

        public string GetString(string key)
        {
            return _preferences.GetString(key, null);
        }

        public bool GetBool(string key, bool defaultValue = false)
        {
            bool result;
            // A missing key, or text other than true or false in any letter case, gives
            // defaultValue; Save(key, true) stores "True", which parses back to true.
            return bool.TryParse(GetString(key), out result) ? result : defaultValue;
        }

        public void Remove(string key)
        {
            var editor = _preferences.Edit();
            editor.Remove(key);
            editor.Apply();
        }
    }
}
