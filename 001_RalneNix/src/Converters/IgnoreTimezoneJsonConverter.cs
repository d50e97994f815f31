using System;
using System.Globalization;
using Newtonsoft.Json;

namespace RalneNix.Converters
{
    /// <summary>
    /// Reads a date and time as the clock time written in the JSON and drops any offset, so a
    /// date of birth or an effective date stays the same day whatever the phone's time zone.
    /// "1980-05-06T00:00:00-05:00" reads as 6 May 1980 00:00 with an unspecified kind, and dates
    /// are written back without an offset ("1980-05-06T00:00:00").
    /// </summary>
    public class IgnoreTimezoneJsonConverter : JsonConverter
    {
        private const string DateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss.FFFFFFF";

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTime) || objectType == typeof(DateTime?);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Null:
                case JsonToken.String when string.IsNullOrWhiteSpace((string)reader.Value):
                    if (objectType == typeof(DateTime))
                    {
                        throw new JsonSerializationException($"Cannot convert an empty value to DateTime. Path '{reader.Path}'.");
                    }
                    return null;

                case JsonToken.Date when reader.Value is DateTimeOffset dateTimeOffset:
                    return dateTimeOffset.DateTime;

                case JsonToken.Date:
                    // A Local value has already been moved into the phone's time zone by the reader
                    // (the JSON had an offset); the written clock time is lost then, and the local
                    // one is kept.
                    return DateTime.SpecifyKind((DateTime)reader.Value, DateTimeKind.Unspecified);

                case JsonToken.String:
                    // Parsed as an offset date first: the clock time is kept and the offset,
                    // if any, dropped.
                    var text = (string)reader.Value;
                    if (DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var parsed))
                    {
                        return parsed.DateTime;
                    }
                    throw new JsonSerializationException($"Could not read '{text}' as a date. Path '{reader.Path}'.");

                default:
                    throw new JsonSerializationException($"Unexpected token {reader.TokenType} for a date. Path '{reader.Path}'.");
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is DateTime dateTime)
            {
                writer.WriteValue(dateTime.ToString(DateTimeFormat, CultureInfo.InvariantCulture));
            }
            else
            {
                writer.WriteNull();
            }
        }
    }
}
