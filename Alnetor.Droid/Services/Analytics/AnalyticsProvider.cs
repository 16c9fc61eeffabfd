/*
 * Sends analytics events to Firebase on Android. The base provider sees each event first, then the
 * numeric parameters are copied into a Bundle.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Firebase.Analytics;
using R = Alnetor.Droid.Resource;
using Alnetor.Core.Services.Analytics;
using Android.OS;

namespace Alnetor.Droid.Services.Analytics
{
	internal class AnalyticsProvider : AnalyticsProviderBase
	{
		private FirebaseAnalytics _analytics;
		private Android.Content.Context _context;
		private Dictionary<string, Timer> _timers = new Dictionary<string, Timer>();

		public AnalyticsProvider(Android.Content.Context context)
		{
			_context = context;
		}

		/// <summary>
		/// The Firebase instance is fetched from the stored context on first use and reused after
		/// that.
		/// </summary>
		private FirebaseAnalytics Analytics
		{
			get
			{
				if (_analytics == null)
				{
					_analytics = FirebaseAnalytics.GetInstance(_context);	
				}
				return _analytics;
			}
		}

		public override void LogEvent(string name, Dictionary<string, double> parameters)
		{
			base.LogEvent(name, parameters);
			// A null parameter set is sent to Firebase as a null bundle.
			if (parameters == null)
			{
				Analytics.LogEvent(name, null);
				return;
			}

			Bundle bundle = new Bundle();
			foreach (var item in parameters)
			{
				bundle.PutDouble(item.Key, item.Value);
			}

			// An extra "value" entry is the first parameter divided by 1000, so 2500 becomes 2.5.
			// Which entry counts as first depends on the dictionary's enumeration order.
			if (parameters.Count > 0)
			{
				double value = parameters.First().Value / 1000;
				bundle.PutDouble("value", value);
			}

			Analytics.LogEvent(name, bundle);
		}
	}
}
