using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RENNOTIA.Mobile.DatabaseLib.Attributes;
using RENNOTIA.Mobile.DatabaseLib.Models;

namespace RENNOTIA.Mobile.DatabaseLib.Services.DatesAndTime
{
    /// <summary>
    /// Handles all the complexities of what the date module is asking for.
    /// </summary>
    public class DateTimeService
    {
        #region Get list of properties by Attributes

        private List<PropertyInfo> GetDateTimeProperties(object model)
        {
            // Only plain DateTime properties are matched, so nullable DateTime? properties are
            // never converted. GetRuntimeProperties also returns non-public properties.
            return model.GetType().GetRuntimeProperties().Where(a => a.PropertyType == typeof (DateTime)).ToList();
        }

        private List<PropertyInfo> GetLocalTimezoneDateTimeProperties(object model)
        {
            var dateTimeProperties = GetDateTimeProperties(model);

            return dateTimeProperties?.Where(a => a.GetCustomAttribute<IsUtcDateTime>() == null).ToList();
        }

        private List<PropertyInfo> GetUtcTimeZoneDateTimeProperties(object model)
        {
            var dateTimeProperties = GetDateTimeProperties(model);

            return dateTimeProperties?.Where(a => a.GetCustomAttribute<IsUtcDateTime>() != null).ToList();
        }

        #endregion

        #region Dates Conversions

        /// <summary>
        /// Forces each and every DateTime attribute with [IsUtc] attribute to prepare itself to be converted to
        /// UTC timezone on the next call to Database class
        /// </summary>
        private void ProcessUtcDates(ModelBase model)
        {
            // Convert to dateTime
            var dateTimes = GetUtcTimeZoneDateTimeProperties(model);
            ConvertDates(model, dateTimes, DateTimeKind.Utc);
        }

        /// <summary>
        /// Converts each and every DateTime attribute without [IsUtc] attribute from local timezone to UTC
        /// before the next call to Database class.
        /// </summary>
        private void ProcessLocalDates(ModelBase model)
        {
            // Convert to dateTime
            var dateTimes = GetLocalTimezoneDateTimeProperties(model);

            foreach (var dateTimeProperty in dateTimes)
            {
                // The string round trip yields a value of Kind Unspecified, which ToUniversalTime
                // treats as local. At UTC+2, 12:00 becomes 10:00 UTC. Fractional seconds do not
                // survive the round trip.
                var dateTime = DateTime.Parse(dateTimeProperty.GetValue(model).ToString());
                dateTimeProperty.SetValue(model, dateTime.ToUniversalTime());
            }
        }

        private void ConvertDates(ModelBase model, List<PropertyInfo> properties, DateTimeKind kindOfDateTime)
        {
            if (properties == null)
                return;

            foreach (var dateTimeProperty in properties)
            {
                var dateTime = DateTime.Parse(dateTimeProperty.GetValue(model).ToString());
                // This relabels the Kind without moving the clock. For example, 14:30 stays 14:30
                // and is only marked Utc. Milliseconds are dropped.
                var newDateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day,
                    dateTime.Hour, dateTime.Minute, dateTime.Second, kindOfDateTime);
                dateTimeProperty.SetValue(model, newDateTime);
            }
        }

        public void PreprocessDates(ModelBase model)
        {
            // The flag keeps a second call on the same model from shifting local fields to UTC a
            // second time.
            if (model.UtcConvertionsDone)
                return;

            // The two property sets do not overlap, because each field either has IsUtcDateTime or
            // does not.
            ProcessUtcDates(model);
            ProcessLocalDates(model);

            model.UtcConvertionsDone = true;
        }

        public void ConvertToLocalLocale(ModelBase model)
        {
            // Convert to dateTime
            var dateTimes = GetDateTimeProperties(model);

            foreach (var dateTimeProperty in dateTimes)
            {
                // Every DateTime is read back as UTC, whether or not it had IsUtcDateTime when it
                // was saved.
                var dateTime = DateTime.Parse(dateTimeProperty.GetValue(model).ToString());

                // Convert to dateTime zone
                var updatedTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day,
                    dateTime.Hour, dateTime.Minute, dateTime.Second, DateTimeKind.Utc);

                // At UTC+2, 10:00 UTC becomes 12:00 with Kind Local.
                var newDateTimeLocal = TimeZoneInfo.ConvertTime(updatedTime, TimeZoneInfo.Local);
                dateTimeProperty.SetValue(model, newDateTimeLocal);
            }

            model.UtcConvertionsDone = false;
        }
        #endregion
    }
}
