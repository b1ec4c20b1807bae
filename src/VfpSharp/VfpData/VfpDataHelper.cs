/*
 * Moves table data between dBASE-style table files, JSON, DataTables and delimited text. DbfToJson
 * and DbfToDataTable read a table in code page 1250, can limit and order its columns through a
 * flat field-description array, and rename columns through a name=alias list, defaulting to
 * lower-case names. The delimited-text writers follow an optional slash-separated path to an array
 * of objects, write a header from the union of property names and then one line per object.
 * JsonToDbf scans every object to infer a column layout before writing one record per object. The
 * file-based variants only check for or read the input file and pass the text on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using dBASE.NET;
using Newtonsoft.Json.Linq;
using System.Text.Json;
using System.Text.Encodings.Web;

namespace VfpSharp.VfpData
{
    public class VfpDataHelper
    {
        /// <summary>
        /// Registering the code-pages provider makes Encoding.GetEncoding(1250) resolvable, since
        /// .NET Core has only a few encodings built in; the static constructor runs before any
        /// method here.
        /// </summary>
        static VfpDataHelper()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// Returns the table's records as a JSON array of objects, one per record. With jsonFields,
        /// keys and their order come from that array and values are taken by position, so the
        /// described fields must follow the table's column order; without it every table column is
        /// emitted under its mapped or lower-cased name.
        /// </summary>
        public static string DbfToJson(string dbfFilePath, string jsonFields, bool? lnPrettify = false, string fieldNameMapList = null)
        {
            if (!File.Exists(dbfFilePath))
            {
                throw new FileNotFoundException("File not found: " + dbfFilePath);
            }
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            var fields = new List<VfpFieldInfo>();

            var fieldNameMap = ParseFieldNameMap(fieldNameMapList);


            if (!string.IsNullOrEmpty(jsonFields))
            {
                var jarr = JArray.Parse(jsonFields);
                // jsonFields is a flat array of 18 entries per field, in the order of
                // VfpFieldInfo's properties, so 36 entries describe two fields starting at indexes
                // 0 and 18; the name at offset 0 supplies the output key.
                for (int i = 0; i < jarr.Count; i += 18)
                {
                    string rawName = (string)jarr[i];
                    // A mapped alias is used as given; an unmapped name is lower-cased, so NAZIV
                    // becomes naziv.
                    string vfpName = fieldNameMap.TryGetValue(rawName, out var mapped) ? mapped : rawName.ToLower();

                    fields.Add(new VfpFieldInfo
                    {
                        FieldName = vfpName,
                        FieldType = ((string)jarr[i + 1])[0],
                        FieldWidth = (int)jarr[i + 2],
                        DecimalPlaces = (int)jarr[i + 3],
                        AllowNull = (bool)jarr[i + 4],
                        NoCpTrans = (bool)jarr[i + 5],
                        ValidationExpression = (string)jarr[i + 6] ?? "",
                        ValidationText = (string)jarr[i + 7] ?? "",
                        DefaultValue = (string)jarr[i + 8] ?? "",
                        TableValidationExpression = (string)jarr[i + 9] ?? "",
                        TableValidationText = (string)jarr[i + 10] ?? "",
                        LongTableName = (string)jarr[i + 11] ?? "",
                        InsertTrigger = (string)jarr[i + 12] ?? "",
                        UpdateTrigger = (string)jarr[i + 13] ?? "",
                        DeleteTrigger = (string)jarr[i + 14] ?? "",
                        TableComment = (string)jarr[i + 15] ?? "",
                        AutoIncNextValue = (int)jarr[i + 16],
                        AutoIncStep = (int)jarr[i + 17]
                    });
                }
            }


            // Text fields are decoded with Windows code page 1250.
            var dbf = new Dbf(Encoding.GetEncoding(1250));
            dbf.Read(dbfFilePath);
            var rows = new List<Dictionary<string, object>>();
            if (!string.IsNullOrEmpty(jsonFields))
            {
                foreach (var rec in dbf.Records)
                {
                    var row = new Dictionary<string, object>();
                    for (int j = 0; j < fields.Count; j++)
                    {
                        // The name was already mapped when the field list was read.
                        row[fields[j].FieldName] = rec.Data[j];
                    }
                    rows.Add(row);
                }
            }
            else
            {
                foreach (var rec in dbf.Records)
                {
                    var row = new Dictionary<string, object>();
                    for (int j = 0; j < dbf.Fields.Count; j++)
                    {
                        string vfpName = dbf.Fields[j].Name;
                        // The map lookup ignores case, so an entry for naziv also matches a column
                        // named NAZIV.
                        string key = fieldNameMap.TryGetValue(vfpName, out var mapped) ? mapped : vfpName.ToLower();
                        row[key] = rec.Data[j];
                    }
                    rows.Add(row);
                }
            }


            string json = System.Text.Json.JsonSerializer.Serialize(
                rows,
                new JsonSerializerOptions
                {
                    WriteIndented = lnPrettify == true,
                    Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
                }
            );

            return json;
        }

        public static void DbfToJsonFile(string dbfFilePath, string outPath, string jsonFields, bool? lnPrettify = false, string fieldNameMapList = null)
        {
            string json = DbfToJson(dbfFilePath, jsonFields, lnPrettify, fieldNameMapList);

            // The JSON is written as UTF-8 without a byte-order mark, replacing any existing file
            // at outPath.
            File.WriteAllText(outPath, json, new UTF8Encoding(encoderShouldEmitUTF8Identifier: false));
        }

        /// <summary>
        /// Reads the file as UTF-8 and writes it out tab-separated; a missing input file throws
        /// before anything is written.
        /// </summary>
        public static void JsonFileToTabDelimitedFile(string jsonfile, string outPath, string nullString = "", string root = "")
        {
            if (!File.Exists(jsonfile))
            {
                throw new FileNotFoundException("File not found: " + jsonfile);
            }
            
            string json = File.ReadAllText(jsonfile, Encoding.UTF8);

            JsonToTabDelimitedFile(json, outPath, nullString, root);

        }
        /// <summary>
        /// Same as the tab variant but comma-separated.
        /// </summary>
        public static void JsonFileToCSVFile(string jsonfile, string outPath, string nullString = "", string root = "")
        {
            if (!File.Exists(jsonfile))
            {
                throw new FileNotFoundException("File not found: " + jsonfile);
            }

            string json = File.ReadAllText(jsonfile, Encoding.UTF8);

            JsonToCSVFile(json, outPath, nullString, root);

        }
        public static void JsonFileToDelimitedFile(string jsonfile, string outPath, string nullString = "", string delimiter = "\t", string root = "")
        {
            if (!File.Exists(jsonfile))
            {
                throw new FileNotFoundException("File not found: " + jsonfile);
            }            
            string json = File.ReadAllText(jsonfile, Encoding.UTF8);

            JsonToDelimitedFile(json, outPath, nullString, delimiter, root);

        }
        public static void JsonToTabDelimitedFile(string json, string outPath, string nullString = "", string root = "")
        {
            JsonToDelimitedFile(json, outPath, nullString, "\t", root);
        }
        public static void JsonToCSVFile(string json, string outPath, string nullString = "", string root = "")
        {
            JsonToDelimitedFile(json, outPath, nullString, ",", root);
        }
        /// <summary>
        /// Writes a header line and one line per object of the selected array to outPath as UTF-8
        /// without a BOM, overwriting the file. A missing or null property becomes nullString, and
        /// values are flattened by Escape before any quoting.
        /// </summary>
        public static void JsonToDelimitedFile(string json, string outPath, string nullString = "", string delimiter = "\t", string root = "")
        {
            var enc = new UTF8Encoding(false);
            using var doc = JsonDocument.Parse(json);

            var el = doc.RootElement;
            if (!string.IsNullOrEmpty(root))
            {
                // A root such as /data/items/ has its outer slashes trimmed and is followed one
                // property at a time, first data, then items; any missing step throws.
                var parts = root.Trim('/').Split('/');
                foreach (var part in parts)
                {
                    if (el.TryGetProperty(part, out var next))
                    {
                        el = next;
                    }
                    else
                    {
                        throw new InvalidOperationException("JSON ne sadrži putanju: " + root);
                    }
                }
            }

            // The selected element must be a non-empty array; anything else throws before the
            // output file is opened, so no partial file is created.
            if (el.ValueKind != JsonValueKind.Array)
                throw new InvalidOperationException("JSON mora biti niz objekata.");
            var rows = el.EnumerateArray().ToArray();
            if (rows.Length == 0)
                throw new InvalidOperationException("Niz objekata je prazan.");

            // Columns are the union of all objects' property names in first-seen order, so a
            // property appearing only in a later object still gets a column, filled with
            // nullString in earlier rows.
            var cols = new List<string>();
            var seen = new HashSet<string>();
            foreach (var o in rows)
                // properties iteration order is exactly as in JSON
                foreach (var p in o.EnumerateObject())
                    if (seen.Add(p.Name)) cols.Add(p.Name);

            using var sw = new StreamWriter(outPath, false, enc);
            // header
            sw.WriteLine(string.Join(delimiter, cols));

            // body
            foreach (var o in rows)
            {
                var vals = cols.Select(col =>
                {
                    // A missing property and an explicit null are treated alike.
                    if (!o.TryGetProperty(col, out var v) || v.ValueKind == JsonValueKind.Null)
                        return nullString;
                    // A value holding the delimiter is quoted, its own quotes doubled, as CSV does.
                    var s = Escape(v);
                    return s.Contains(delimiter) ? "\"" + s.Replace("\"", "\"\"") + "\"" : s;
                });
                sw.WriteLine(string.Join(delimiter, vals));
            }
        }

        /// <summary>
        /// Builds a DataTable named after the file without its extension. With jsonFields, only
        /// described fields that exist in the table are included, matched by name ignoring case and
        /// kept in the array's order; names not found in the table are skipped. Without it all
        /// table columns are used.
        /// </summary>
        public static DataTable DbfToDataTable(string dbfFilePath, string jsonFields = "", string fieldNameMapList = null)
        {
            if (!File.Exists(dbfFilePath))
            {
                throw new FileNotFoundException("File not found: " + dbfFilePath);
            }
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            var dbf = new Dbf(Encoding.GetEncoding(1250));
            dbf.Read(dbfFilePath);

            var fieldNameMap = ParseFieldNameMap(fieldNameMapList);


            List<(string OriginalName, string DisplayName, DbfField Field)> fieldsToUse;

            if (!string.IsNullOrEmpty(jsonFields))
            {
                // JSON-based filtered and ordered fields
                var jarr = JArray.Parse(jsonFields);
                fieldsToUse = new List<(string, string, DbfField)>();

                // Steps through the same 18-entry layout as DbfToJson, reading only each field's
                // name.
                for (int i = 0; i < jarr.Count; i += 18)
                {
                    string originalName = (string)jarr[i];
                    string outputName = fieldNameMap.TryGetValue(originalName, out var mapped) ? mapped : originalName.ToLower();

                    var field = dbf.Fields.FirstOrDefault(f => f.Name.Equals(originalName, StringComparison.OrdinalIgnoreCase));
                    if (field != null)
                    {
                        fieldsToUse.Add((originalName, outputName, field));
                    }
                }
            }
            else
            {
                // Use all DBF fields, with possible name mapping
                fieldsToUse = dbf.Fields.Select(f =>
                {
                    string displayName = fieldNameMap.TryGetValue(f.Name, out var mapped) ? mapped : f.Name.ToLower();
                    return (f.Name, displayName, f);
                }).ToList();
            }

            // Create DataTable
            var table = new DataTable(Path.GetFileNameWithoutExtension(dbfFilePath));

            // Columns are created in fieldsToUse order, which is why row values below are set by
            // the same index i.
            foreach (var (_, displayName, field) in fieldsToUse)
            {
                table.Columns.Add(displayName, GetFieldType(field));
            }

            foreach (var rec in dbf.Records)
            {
                DataRow row = table.NewRow();
                for (int i = 0; i < fieldsToUse.Count; i++)
                {
                    var (_, _, field) = fieldsToUse[i];
                    // The record's value is located by the field's position in the table, not by
                    // i, so a filtered or reordered selection still reads the right column; a null
                    // value becomes DBNull.Value.
                    int dbfIndex = dbf.Fields.FindIndex(f => f.Name == field.Name);
                    row[i] = dbfIndex >= 0 ? rec.Data[dbfIndex] ?? DBNull.Value : DBNull.Value;
                }
                table.Rows.Add(row);
            }

            return table;
        }


        /// <summary>
        /// Flattens a JSON value to one text line: strings unquoted, numbers and nested objects or
        /// arrays as their raw JSON, booleans as .T. and .F.; tabs, carriage returns and line feeds
        /// become spaces so a value cannot break a row. Other kinds give an empty string.
        /// </summary>
        private static string Escape(JsonElement v) =>
        (v.ValueKind switch
        {
            JsonValueKind.String => v.GetString(),
            JsonValueKind.Number => v.GetRawText(),
            JsonValueKind.True => ".T.",
            JsonValueKind.False => ".F.",
            JsonValueKind.Object => v.GetRawText(),
            JsonValueKind.Array => v.GetRawText(),
            _ => ""
        })
        .Replace("\t", " ")
        .Replace("\r", " ")
        .Replace("\n", " ");

        /// <summary>
        /// Maps a field's storage type to a DataTable column type: Numeric and Integer both become
        /// decimal, Character and Memo become string, and any type not listed, such as DateTime,
        /// becomes object.
        /// </summary>
        private static Type GetFieldType(DbfField field)
        {
            switch (field.Type)
            {
                case DbfFieldType.Character:
                    return typeof(string);
                case DbfFieldType.Numeric:
                    return typeof(decimal);
                case DbfFieldType.Integer:
                    return typeof(decimal);
                case DbfFieldType.Float:
                    return typeof(double);
                case DbfFieldType.Date:
                    return typeof(DateTime);
                case DbfFieldType.Logical:
                    return typeof(bool);
                case DbfFieldType.Memo:
                    return typeof(string);
                default:
                    return typeof(object);
            }
        }

        /// <summary>
        /// Writes the selected array of objects as a new table at outputPath. Field names, kinds
        /// and widths are gathered from every object first, then each object becomes one record;
        /// the root path works as in JsonToDelimitedFile.
        /// </summary>
        public static void JsonToDbf(string json, string outputPath, string root = "")
        {
            string fName;
            // Relies on the code-pages provider registered by the static constructor.
            var enc = Encoding.GetEncoding(1250);
            using var doc = JsonDocument.Parse(json);
            var el = doc.RootElement;
            if (!string.IsNullOrEmpty(root))
            {
                var parts = root.Trim('/').Split('/');
                foreach (var part in parts)
                {
                    if (el.TryGetProperty(part, out var next))
                    {
                        el = next;
                    }
                    else
                    {
                        throw new InvalidOperationException($"JSON ne sadrži putanju: {root}");
                    }
                }
            }

            if (el.ValueKind != JsonValueKind.Array)
                throw new InvalidOperationException("JSON mora biti niz objekata.");

            var rows = el.EnumerateArray().ToArray();
            if (rows.Length == 0)
                throw new InvalidOperationException("Niz je prazan.");

            // 1. Determine field order and type mapping across ALL rows
            var fieldOrder = new Dictionary<string, (JsonValueKind kind, int maxLen, int maxDec)>();
            // A field's entry in fieldOrder is created the first time its name appears, so fields
            // keep first-seen order; later values can widen the stored length and decimal count,
            // and a non-null value's kind replaces the previous one.
            foreach (var row in rows)
            {
                foreach (var prop in row.EnumerateObject())
                {
                    var val = prop.Value;
                    if (!fieldOrder.TryGetValue(prop.Name, out var meta))
                        meta = (JsonValueKind.Undefined, 0, 0);

                    switch (val.ValueKind)
                    {
                        case JsonValueKind.String:
                            // A string that parses as a date still gives a Character field, only
                            // widened to at least 20 characters.
                            if (DateTime.TryParse(val.GetString(), out _))
                            {
                                meta.kind = JsonValueKind.String;
                                meta.maxLen = Math.Max(meta.maxLen, Math.Max(val.GetString().Length, 20)); // default fallback
                            }
                            else
                            {
                                meta.kind = JsonValueKind.String;
                                // A string over 254 characters, the widest Character field, makes a Memo field.
                                meta.maxLen = Math.Max(meta.maxLen, val.GetString().Length);
                            }
                            break;
                        case JsonValueKind.Number:
                            var raw = val.GetRawText();
                            // Decimals are counted after the point in the raw text: 12.345 gives 6
                            // - 2 - 1 = 3 decimals and a length of 6.
                            int dec = raw.Contains('.') ? raw.Length - raw.IndexOf('.') - 1 : 0;
                            meta.kind = JsonValueKind.Number;
                            meta.maxDec = Math.Max(meta.maxDec, dec);
                            meta.maxLen = Math.Max(meta.maxLen, raw.Length);
                            break;
                        case JsonValueKind.True:
                        case JsonValueKind.False:
                            // Booleans are recorded under the True kind whether true or false,
                            // which later selects a Logical field.
                            meta.kind = JsonValueKind.True;
                            break;
                        case JsonValueKind.Null:
                            // A null keeps the kind of a column that already holds a value.
                            if (fieldOrder.ContainsKey(prop.Name))
                                break;
                            meta.kind = JsonValueKind.String;
                            meta.maxLen = Math.Max(meta.maxLen, 1);
                            break;
                        default:
                            meta.kind = JsonValueKind.Undefined;
                            break;
                    }

                    fieldOrder[prop.Name] = meta;
                }
            }

            // 2. kreiraj DBF i definiši strukturu
            var dbf = new Dbf(enc);
            // fCounter is each field's 1-based position in fieldOrder and names any field whose
            // name exceeds 10 characters, the dBASE field-name limit; a too-long third field
            // becomes field003.
            int fCounter = 1;

            foreach (var (name, meta) in fieldOrder)
            {
                fName = name;
                if (fName.Length > 10)
                    fName = "field" + fCounter.ToString("D3");

                // Numeric width is the longest raw number text capped at 18, with the most
                // decimals seen in that column.
                DbfField field = meta.kind switch
                {
                    JsonValueKind.Number => new DbfField(fName, DbfFieldType.Numeric, (byte)Math.Min(meta.maxLen, 18), (byte)meta.maxDec),
                    JsonValueKind.True => new DbfField(fName, DbfFieldType.Logical, 1, 0),
                    JsonValueKind.String when meta.maxLen > 254 => new DbfField(fName, DbfFieldType.Memo, 10, 0),
                    JsonValueKind.String => new DbfField(fName, DbfFieldType.Character, (byte)Math.Max(meta.maxLen, 1), 0),
                    JsonValueKind.Undefined => new DbfField(fName, DbfFieldType.Memo, 10, 0), // fallback
                    _ => new DbfField(fName, DbfFieldType.DateTime, 8, 0)
                };

                dbf.Fields.Add(field);
                fCounter++;
            }

            // 3. Popuni vrednosti iz svakog JSON objekta
            foreach (var row in rows)
            {
                // Each object fills one new record; properties absent from an object are not
                // assigned in it.
                var dbfRec = dbf.CreateRecord();
                foreach (var prop in row.EnumerateObject())
                {
                    fName = prop.Name;

                    // A property whose name was too long is found again through the field### name
                    // numbered by its position in step 1's field order.
                    var field = dbf.Fields.FirstOrDefault(f => f.Name == fName);
                    if (field == null)
                    {
                        fName = "field" + (fieldOrder.Keys.ToList().IndexOf(prop.Name) + 1).ToString("D3");
                        field = dbf.Fields.FirstOrDefault(f => f.Name == fName);
                    }
                    var val = prop.Value;
                    // index is the field's position in the table, which is also its slot in the
                    // record's Data array.
                    int index = dbf.Fields.FindIndex(f => f.Name == fName);

                    switch (field.Type)
                    {
                        // A Numeric or Logical value is set only when the JSON value has the
                        // matching kind, so a null leaves it unassigned.
                        case DbfFieldType.Numeric:
                            if (val.ValueKind == JsonValueKind.Number)
                                dbfRec.Data[index] = val.GetDecimal();
                            break;
                        case DbfFieldType.Logical:
                            if (val.ValueKind is JsonValueKind.True or JsonValueKind.False)
                                dbfRec.Data[index] = val.GetBoolean();
                            break;
                        case DbfFieldType.DateTime:
                            dbfRec.Data[index] = DateTime.Parse(val.GetString());
                            break;
                        case DbfFieldType.Memo:
                            // An object, array, number or boolean is kept as its JSON text.
                        case DbfFieldType.Character:
                            dbfRec.Data[index] = val.ValueKind is JsonValueKind.String or JsonValueKind.Null ? val.GetString() : val.GetRawText();
                            break;
                        default:
                            dbfRec.Data[index] = val.GetString();
                            break;
                    }
                }
            }

            dbf.Write(outputPath, DbfVersion.Unknown);
        }

        /// <summary>
        /// Parses a list such as NAZIV=name, CENA=price into a map whose keys ignore case; both
        /// sides are trimmed, entries without = are ignored, and a later entry for the same key
        /// replaces an earlier one. A null or blank list gives an empty map.
        /// </summary>
        private static Dictionary<string, string> ParseFieldNameMap(string mapList)
        {
            var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            if (string.IsNullOrWhiteSpace(mapList))
                return map;

            var pairs = mapList.Split(',', StringSplitOptions.RemoveEmptyEntries);
            foreach (var pair in pairs)
            {
                // Splitting at the first = only lets an alias itself contain =.
                var parts = pair.Split('=', 2);
                if (parts.Length == 2)
                    map[parts[0].Trim()] = parts[1].Trim();
            }

            return map;
        }
    }

    /// <summary>
    /// Describes one table field by the 18 attributes read from each group of the jsonFields array,
    /// in the order their JSON Order numbers give.
    /// </summary>
    public sealed class VfpFieldInfo
    {
        [Newtonsoft.Json.JsonProperty(Order = 0)]
        public string FieldName { get; init; } = string.Empty; // A255

        [Newtonsoft.Json.JsonProperty(Order = 1)]
        public char FieldType { get; init; } = '\0'; // aInfo[i,2]

        [Newtonsoft.Json.JsonProperty(Order = 2)]
        public int FieldWidth { get; init; } // aInfo[i,3]

        [Newtonsoft.Json.JsonProperty(Order = 3)]
        public int DecimalPlaces { get; init; } // aInfo[i,4]

        [Newtonsoft.Json.JsonProperty(Order = 4)]
        public bool AllowNull { get; init; } // aInfo[i,5]

        [Newtonsoft.Json.JsonProperty(Order = 5)]
        public bool NoCpTrans { get; init; } // aInfo[i,6]

        [Newtonsoft.Json.JsonProperty(Order = 6)]
        public string ValidationExpression { get; init; } = string.Empty;

        [Newtonsoft.Json.JsonProperty(Order = 7)]
        public string ValidationText { get; init; } = string.Empty;

        [Newtonsoft.Json.JsonProperty(Order = 8)]
        public string DefaultValue { get; init; } = string.Empty;

        [Newtonsoft.Json.JsonProperty(Order = 9)]
        public string TableValidationExpression { get; init; } = string.Empty;

        [Newtonsoft.Json.JsonProperty(Order = 10)]
        public string TableValidationText { get; init; } = string.Empty;

        [Newtonsoft.Json.JsonProperty(Order = 11)]
        public string LongTableName { get; init; } = string.Empty;

        [Newtonsoft.Json.JsonProperty(Order = 12)]
        public string InsertTrigger { get; init; } = string.Empty;

        [Newtonsoft.Json.JsonProperty(Order = 13)]
        public string UpdateTrigger { get; init; } = string.Empty;

        [Newtonsoft.Json.JsonProperty(Order = 14)]
        public string DeleteTrigger { get; init; } = string.Empty;

        [Newtonsoft.Json.JsonProperty(Order = 15)]
        public string TableComment { get; init; } = string.Empty;

        [Newtonsoft.Json.JsonProperty(Order = 16)]
        public int AutoIncNextValue { get; init; }

        [Newtonsoft.Json.JsonProperty(Order = 17)]
        public int AutoIncStep { get; init; }
    }
}
