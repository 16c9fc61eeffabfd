/*
 * Maps bool values to 1 or 0 in JSON when writing, and reads only "1" as true.
 */
using System;
using Newtonsoft.Json;

namespace Alnetor.Core.Converters.Json
{
    public class IntToBoolConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // A null value is written as 0.
            if (value == null)
            {
                writer.WriteValue(0);
                return;
            }


            bool realBooleanValue;

            // The value's text must parse as a bool: true gives "True", which parses and is
            // written as 1. Any text that does not parse is written as 0.
            if (bool.TryParse(value.ToString(), out realBooleanValue))
                writer.WriteValue(realBooleanValue ? 1 : 0);
            else
                writer.WriteValue(0);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader == null)
                return false;

            if (reader.Value == null)
                return false;

            // Compares text, so an integer token 1 or the string "1" gives true, and a JSON true,
            // which reads as "True", gives false.
            return reader.Value.ToString() == "1";
        }

        public override Boolean CanConvert(Type objectType)
        {
            // Matches only bool, not bool?.
            return objectType == typeof(Boolean);
        }
    }
}
