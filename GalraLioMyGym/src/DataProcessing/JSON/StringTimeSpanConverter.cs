/*
 * Converts TimeSpan and TimeSpan? values for Json.NET to and from a compact day, hour, minute and
 * second string. Reading accepts JSON null, a number of seconds, or a string that Parse handles.
 * Writing always emits the string from Format, so a value read as a number comes back as text.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace GalraLio.MyGym.DataProcessing.JSON
{
    /// <summary>
    /// Reads a TimeSpan written as in the balance tables: "1d 2h 30m 15s" (every part optional),
    /// or a plain number of seconds (as a string or a number). Writes the same short form.
    /// </summary>
    public class StringTimeSpanConverter : JsonConverter
    {
        /// <summary>
        /// Parts must appear in d, h, m, s order with at most one whitespace between them. "1d2h"
        /// and "2h 30m" match, but "30m 2h" does not and falls through to the number parse, which
        /// throws.
        /// </summary>
        private static readonly Regex SpanPattern =
            new Regex(@"^((?<days>\d+)d)?\s?((?<hours>\d+)h)?\s?((?<minutes>\d+)m)?\s?((?<seconds>\d+)s)?$");

        public override bool CanConvert(Type objectType) => objectType == typeof(TimeSpan) || objectType == typeof(TimeSpan?);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Null:
                    // A missing nullable span stays null, while a plain TimeSpan gets zero.
                    return objectType == typeof(TimeSpan?) ? (object)null : TimeSpan.Zero;
                case JsonToken.Integer:
                case JsonToken.Float:
                    return TimeSpan.FromSeconds(Convert.ToDouble(reader.Value));
                case JsonToken.String:
                    return Parse((string)reader.Value);
                default:
                    throw new JsonSerializationException($"Unexpected token {reader.TokenType} for a time span.");
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            writer.WriteValue(Format((TimeSpan)value));
        }

        public static TimeSpan Parse(string text)
        {
            text = text?.Trim();
            if (string.IsNullOrEmpty(text))
                return TimeSpan.Zero;

            var match = SpanPattern.Match(text);
            // Non-matching text is read as seconds in the invariant culture, e.g. "90" gives 1m
            // 30s and "1.5" gives 1.5 s; any other text throws FormatException.
            if (!match.Success)
                return TimeSpan.FromSeconds(double.Parse(text, System.Globalization.CultureInfo.InvariantCulture));

            int Part(string name) => match.Groups[name].Success ? int.Parse(match.Groups[name].Value) : 0;
            // Parts are not range-limited, so "30h" builds 1 day 6 hours, which Format writes as
            // "1d 6h".
            return new TimeSpan(Part("days"), Part("hours"), Part("minutes"), Part("seconds"));
        }

        public static string Format(TimeSpan span)
        {
            if (span == TimeSpan.Zero)
                return "0s";
            var sb = new StringBuilder();
            // Zero parts are left out and fractions of a second are dropped, so 90.5 seconds is
            // written as "1m 30s".
            if (span.Days > 0) sb.Append(span.Days).Append("d ");
            if (span.Hours > 0) sb.Append(span.Hours).Append("h ");
            if (span.Minutes > 0) sb.Append(span.Minutes).Append("m ");
            if (span.Seconds > 0) sb.Append(span.Seconds).Append("s ");
            return sb.ToString().TrimEnd();
        }
    }
}
