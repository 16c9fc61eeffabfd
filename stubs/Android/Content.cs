// Stand-in for Android: Android.Content (Context, Intent, dialog interfaces), shared preferences kept
// in a file in the app's folder, permissions, settings names, and the app's resources (layout files,
// values, the generated id class) that the host registers at start.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string LocationService = "location";
        public const string ConnectivityService = "connectivity";

        public Resources Resources { get; } = new Resources();
        /// <summary>
        /// Falls back to this context while Application.Context is unset; Android's always gives
        /// the application.
        /// </summary>
        public Context ApplicationContext => Android.App.Application.Context ?? this;

        private static string _package;

        public string GetString(int resId) => Resources.GetString(resId);

        /// <summary>The app's package, as its manifest (beside the app's resources) names it.</summary>
        public string PackageName => _package ??= XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml"))
            .Root.Attribute("package").Value;

        public virtual void StartActivity(Intent intent) => Android.App.Activity.Launch(intent);

        /// <summary>
        /// Only the location and connectivity services are known here, and any other name gives
        /// null, where Android returns the matching system service.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name)
            => name == LocationService ? Android.Locations.LocationManager.Instance
                : name == ConnectivityService ? Android.Net.ConnectivityManager.Instance : (Java.Lang.Object)null;

        /// <summary>The device has granted every permission the app asks for.</summary>
        public Permission CheckSelfPermission(string permission) => Permission.Granted;
    }

    [Flags]
    public enum ActivityFlags
    {
        NoAnimation = 0x10000
    }

    public class Intent : Java.Lang.Object
    {
        /// <summary>
        /// The context is ignored here; Android takes the package name from it to name the
        /// component.
        /// </summary>
        public Intent(Context context, Type type)
        {
            Component = type;
        }

        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri) : this(action)
        {
            Data = uri;
        }

        /// <summary>The device shows the pages the app asked to view since its last screen.</summary>
        public static List<string> Viewed { get; } = new List<string>();

        public Type Component { get; }
        public string Action { get; }
        public Android.Net.Uri Data { get; }
        public ActivityFlags Flags { get; private set; }

        /// <summary>What the MvvmCross presenter hands to the activity it starts (the view model request).</summary>
        internal object Extra { get; set; }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }
    }

    public interface IDialogInterface
    {
        void Dismiss();
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        bool GetBoolean(string key, bool defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor Remove(string key);
        void Apply();
        bool Commit();
    }
}

namespace Android.Preferences
{
    using Android.Content;

    public static class PreferenceManager
    {
        /// <summary>
        /// Android names the default file after the package, as package_preferences.xml. This stub
        /// always uses default_preferences.xml and makes a new object on each call.
        /// </summary>
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) => new FilePreferences();

        /// <summary>Android's own format: shared_prefs/*.xml in the app's folder (Personal = $HOME).</summary>
        private class FilePreferences : ISharedPreferences, ISharedPreferencesEditor
        {
            private static readonly object Gate = new object();

            private static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                "shared_prefs", "default_preferences.xml");

            private static Dictionary<string, XElement> Load()
            {
                lock (Gate)
                    return File.Exists(FilePath)
                        ? XDocument.Load(FilePath).Root.Elements().ToDictionary(e => (string)e.Attribute("name"))
                        : new Dictionary<string, XElement>();
            }

            /// <summary>
            /// A value stored under the key with another type gives defValue here, where Android
            /// throws ClassCastException.
            /// </summary>
            public string GetString(string key, string defValue)
                => Load().TryGetValue(key, out var e) && e.Name == "string" ? e.Value : defValue;

            public bool GetBoolean(string key, bool defValue)
                => Load().TryGetValue(key, out var e) && e.Name == "boolean" ? (bool)e.Attribute("value") : defValue;

            public ISharedPreferencesEditor Edit() => new FilePreferences();

            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value == null ? null : new XElement("string", value));

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, new XElement("boolean", new XAttribute("value", value)));

            public ISharedPreferencesEditor Remove(string key) => Put(key, null);

            private readonly Dictionary<string, XElement> _edits = new Dictionary<string, XElement>();

            private ISharedPreferencesEditor Put(string key, XElement element)
            {
                element?.SetAttributeValue("name", key);
                _edits[key] = element;
                return this;
            }

            public void Apply() => Commit();

            public bool Commit()
            {
                lock (Gate)
                {
                    var all = Load();
                    foreach (var edit in _edits)
                        if (edit.Value == null) all.Remove(edit.Key);
                        else all[edit.Key] = edit.Value;
                    Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                    new XDocument(new XElement("map", all.Values)).Save(FilePath);
                }
                return true;
            }
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }
}

namespace Android.Content.Res
{
    /// <summary>
    /// The app's resources: the generated id class (names and ids) and the resource folder (layout
    /// XML files and values/*.xml), both registered by the host before the app starts.
    /// </summary>
    public class Resources
    {
        private static readonly Dictionary<int, string> Names = new Dictionary<int, string>();
        private static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, string> Values = new Dictionary<string, string>();

        public static string Folder { get; private set; }

        /// <summary>resourceClass: the app's generated Resource class; folder: its Resources folder.</summary>
        public static void Register(Type resourceClass, string folder)
        {
            Folder = folder;
            foreach (var kind in resourceClass.GetNestedTypes())
                foreach (var field in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    var key = (kind.Name == "Dimension" ? "dimen" : kind.Name.ToLowerInvariant()) + "/" + field.Name;
                    var id = (int)field.GetValue(null);
                    Ids[key] = id;
                    Names[id] = key;
                }
            var values = Path.Combine(folder, "values");
            if (Directory.Exists(values))
                foreach (var file in Directory.GetFiles(values, "*.xml"))
                    foreach (var element in XDocument.Load(file).Root.Elements())
                        Values[element.Name.LocalName + "/" + (string)element.Attribute("name")] = element.Value;
        }

        /// <summary>"id/name" of a resource id, or null.</summary>
        public static string NameOf(int id) => Names.TryGetValue(id, out var name) ? name : null;

        /// <summary>The id of a reference such as "@+id/x", "@layout/x" or "id/x"; 0 if unknown.</summary>
        public static int IdOf(string reference)
            => Ids.TryGetValue(reference.TrimStart('@').Replace("+", ""), out var id) ? id : 0;

        public static string LayoutFile(int layoutId) => Path.Combine(Folder, "layout", NameOf(layoutId).Substring(7) + ".xml");

        /// <summary>An attribute value: "@string/x" is looked up in values, anything else stands as it is.</summary>
        public static string Resolve(string text)
            => text != null && text.StartsWith("@string/") && Values.TryGetValue(text.Substring(1), out var value) ? value : text;

        private static string Value(int id) => Values[NameOf(id)];

        /// <summary>
        /// A missing value throws KeyNotFoundException here, or ArgumentNullException for an
        /// unregistered id, rather than Android's Resources.NotFoundException.
        /// </summary>
        public string GetString(int id) => Value(id);

        /// <summary>
        /// Only the leading number is read: the unit (dp, sp, px) is ignored and the value
        /// truncated, where Android scales by the display density and rounds.
        /// </summary>
        public int GetDimensionPixelSize(int id)
            => (int)double.Parse(new string(Value(id).TakeWhile(c => char.IsDigit(c) || c == '.').ToArray()), CultureInfo.InvariantCulture);

        /// <summary>"#RGB", "#RRGGBB" or "#AARRGGBB" as an ARGB int.</summary>
        public int GetColor(int id)
        {
            var hex = Value(id).TrimStart('#');
            if (hex.Length == 3)
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            return (int)uint.Parse(hex.Length == 6 ? "FF" + hex : hex, NumberStyles.HexNumber);
        }
    }
}
