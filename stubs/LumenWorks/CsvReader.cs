// Stand-in for LumenWorks.Framework.IO.Csv (the LumenWorks fast CSV reader): a small reader of
// delimited text with an optional header row, a quote and escape character, comment lines and
// value trimming, as the game's CSV parser calls it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LumenWorks.Framework.IO.Csv
{
    [Flags]
    public enum ValueTrimmingOptions
    {
        None = 0,
        UnquotedOnly = 1,
        QuotedOnly = 2,
        All = UnquotedOnly | QuotedOnly
    }

    public class CsvReader : IDisposable
    {
        readonly TextReader reader;
        readonly bool hasHeaders;
        readonly char delimiter, quote, escape, comment;
        readonly ValueTrimmingOptions trimming;
        readonly string nullValue;
        string[] headers;
        string[] current;
        bool initialized;
        int fieldCount;

        public CsvReader(TextReader reader, bool hasHeaders)
            : this(reader, hasHeaders, ',', '"', '"', '#', ValueTrimmingOptions.UnquotedOnly, null) { }

        public CsvReader(TextReader reader, bool hasHeaders, char delimiter, char quote, char escape, char comment,
            ValueTrimmingOptions trimmingOptions, string nullValue = null)
        {
            this.reader = reader ?? throw new ArgumentNullException(nameof(reader));
            this.hasHeaders = hasHeaders;
            this.delimiter = delimiter;
            this.quote = quote;
            this.escape = escape;
            this.comment = comment;
            trimming = trimmingOptions;
            this.nullValue = nullValue;
        }

        /// <summary>Number of fields a record has: the header's width, or the first record's.</summary>
        public int FieldCount { get { EnsureInitialized(); return fieldCount; } }

        /// <summary>The header names, or null when the reader has no header row or the text is empty.</summary>
        public string[] GetFieldHeaders()
        {
            EnsureInitialized();
            return headers == null ? null : (string[])headers.Clone();
        }

        /// <summary>Moves to the next record; false at the end of the text.</summary>
        public bool ReadNextRecord()
        {
            EnsureInitialized();
            if (pending != null) { current = pending; pending = null; return true; }
            var record = ReadRecord();
            if (record == null) { current = null; return false; }
            current = record;
            return true;
        }

        /// <summary>Field i of the current record; an empty field gives the null value given, or "" when none is
        /// given; a field missing from a short record gives the null value given.</summary>
        public string this[int field]
        {
            get
            {
                if (current == null) throw new InvalidOperationException("No current record.");
                if (field < 0 || field >= fieldCount) throw new ArgumentOutOfRangeException(nameof(field));
                return field < current.Length ? current[field] ?? nullValue ?? "" : nullValue;
            }
        }

        public void Dispose() { reader.Dispose(); }

        string[] pending;

        void EnsureInitialized()
        {
            if (initialized) return;
            initialized = true;
            var first = ReadRecord();
            if (first == null) return;
            if (hasHeaders) headers = first;
            else pending = first;
            fieldCount = first.Length;
        }

        // Reads one record; null at the end. Empty lines and comment lines are skipped.
        // An empty unquoted field is stored as null so the indexer answers with the null value (or "").
        string[] ReadRecord()
        {
            string line;
            while (true)
            {
                line = reader.ReadLine();
                if (line == null) return null;
                if (line.Length == 0 || line.Trim().Length == 0) continue;
                if (line[0] == comment) continue;
                break;
            }

            var fields = new List<string>();
            var sb = new StringBuilder();
            int i = 0;
            while (true)
            {
                // skip leading blanks to find out whether the field is quoted
                int start = i;
                while (i < line.Length && (line[i] == ' ' || line[i] == '\t') && line[i] != delimiter) i++;
                if (i < line.Length && line[i] == quote)
                {
                    i++;
                    sb.Clear();
                    while (true)
                    {
                        if (i >= line.Length)
                        {
                            // quoted value spans lines
                            var next = reader.ReadLine();
                            if (next == null) break;
                            sb.Append('\n');
                            line = next;
                            i = 0;
                            continue;
                        }
                        char c = line[i];
                        if (c == escape && escape == quote)
                        {
                            if (i + 1 < line.Length && line[i + 1] == quote) { sb.Append(quote); i += 2; continue; }
                            i++; // closing quote
                            break;
                        }
                        if (c == escape && i + 1 < line.Length && (line[i + 1] == quote || line[i + 1] == escape))
                        {
                            sb.Append(line[i + 1]); i += 2; continue;
                        }
                        if (c == quote) { i++; break; }
                        sb.Append(c); i++;
                    }
                    // anything up to the delimiter after the closing quote is ignored
                    while (i < line.Length && line[i] != delimiter) i++;
                    string v = sb.ToString();
                    if ((trimming & ValueTrimmingOptions.QuotedOnly) != 0) v = v.Trim();
                    fields.Add(v);
                }
                else
                {
                    i = start;
                    int end = line.IndexOf(delimiter, i);
                    if (end < 0) end = line.Length;
                    string v = line.Substring(i, end - i);
                    if ((trimming & ValueTrimmingOptions.UnquotedOnly) != 0) v = v.Trim();
                    fields.Add(v.Length == 0 ? null : v);
                    i = end;
                }
                if (i < line.Length && line[i] == delimiter) { i++; continue; }
                break;
            }
            return fields.ToArray();
        }
    }
}
