// Stand-in for Firebase: analytics only records the events logged (FirebaseAnalytics.Events).
using System.Collections.Generic;
using Android.OS;

namespace Firebase.Analytics
{
    public class FirebaseAnalytics : Java.Lang.Object
    {
        private static readonly FirebaseAnalytics Instance = new FirebaseAnalytics();

        public static List<(string Name, Bundle Parameters)> Events { get; } = new List<(string, Bundle)>();

        public static FirebaseAnalytics GetInstance(Android.Content.Context context) => Instance;

        /// <summary>
        /// Only records the event here; Firebase would send it.
        /// </summary>
        public void LogEvent(string name, Bundle parameters)
        {
            lock (Events) Events.Add((name, parameters));
        }
    }
}
