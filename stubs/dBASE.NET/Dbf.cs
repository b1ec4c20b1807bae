// Stand-in for the dBASE.NET package, which no registry here serves: only what VfpSharp calls.
// It reads dBASE III and Visual FoxPro tables (memo text from the .fpt beside the table) and
// writes Visual FoxPro tables with character, numeric, float, logical, date, datetime and memo fields.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace dBASE.NET
{
    public class Dbf
    {
        /// <summary>Julian day number of 1 January 0001, the first day DateTime holds.</summary>
        private const int JulianDayOfMinValue = 1721426;

        /// <summary>The block size of the memo files this stand-in writes; their header fills the first 512 bytes.</summary>
        private const int MemoBlockSize = 64;

        /// <summary>The code page mark Visual FoxPro keeps in header byte 29.</summary>
        private static readonly Dictionary<int, byte> CodePageMarks = new Dictionary<int, byte>
        {
            { 437, 0x01 }, { 850, 0x02 }, { 1252, 0x03 }, { 1250, 0xC8 }, { 1251, 0xC9 }
        };

        private readonly Encoding encoding;

        public Dbf(Encoding encoding)
        {
            this.encoding = encoding;
        }

        public List<DbfField> Fields { get; } = new List<DbfField>();
        public List<DbfRecord> Records { get; } = new List<DbfRecord>();

        /// <summary>
        /// Adds a record with a blank value for every field and returns it.
        /// </summary>
        public DbfRecord CreateRecord()
        {
            var record = new DbfRecord();
            record.Data.AddRange(new object[Fields.Count]);
            Records.Add(record);
            return record;
        }

        /// <summary>
        /// Replaces Fields and Records with those of the table at path. Deleted records and
        /// Visual FoxPro's hidden system fields (such as _NullFlags) are left out.
        /// </summary>
        public void Read(string path)
        {
            Fields.Clear();
            Records.Clear();
            byte[] bytes = File.ReadAllBytes(path);
            int recordCount = BinaryPrimitives.ReadInt32LittleEndian(bytes.AsSpan(4));
            int headerLength = BinaryPrimitives.ReadUInt16LittleEndian(bytes.AsSpan(8));
            int recordLength = BinaryPrimitives.ReadUInt16LittleEndian(bytes.AsSpan(10));

            int offset = 1;
            for (int pos = 32; pos < headerLength && bytes[pos] != 0x0D; pos += 32)
            {
                string name = encoding.GetString(bytes, pos, 11).Split('\0')[0].Trim();
                var field = new DbfField(name, (DbfFieldType)bytes[pos + 11], bytes[pos + 16], bytes[pos + 17]) { Offset = offset };
                offset += field.Length;
                if ((bytes[pos + 18] & 0x01) == 0)
                    Fields.Add(field);
            }

            byte[] memo = null;
            if (Fields.Any(f => f.Type == DbfFieldType.Memo))
            {
                string upper = Path.ChangeExtension(path, ".FPT");
                memo = File.ReadAllBytes(File.Exists(upper) ? upper : Path.ChangeExtension(path, ".fpt"));
            }

            for (int r = 0; r < recordCount; r++)
            {
                int start = headerLength + r * recordLength;
                if (bytes[start] == '*')
                    continue;
                var record = new DbfRecord();
                foreach (var field in Fields)
                    record.Data.Add(ReadValue(field, bytes.AsSpan(start + field.Offset, field.Length), memo));
                Records.Add(record);
            }
        }

        private object ReadValue(DbfField field, ReadOnlySpan<byte> raw, byte[] memo)
        {
            string text = encoding.GetString(raw);
            switch (field.Type)
            {
                case DbfFieldType.Character:
                    return text.TrimEnd();
                case DbfFieldType.Integer:
                    return BinaryPrimitives.ReadInt32LittleEndian(raw);
                case DbfFieldType.Memo:
                    // Visual FoxPro keeps the block number as a 4-byte integer, dBASE as digits.
                    int block = field.Length == 4 ? BinaryPrimitives.ReadInt32LittleEndian(raw) : int.TryParse(text, out var b) ? b : 0;
                    return block == 0 ? null : ReadMemo(memo, block);
            }

            text = text.Trim(' ', '\0');
            if (text.Length == 0)
                return null;
            switch (field.Type)
            {
                case DbfFieldType.Numeric:
                    return decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : null;
                case DbfFieldType.Float:
                    return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var real) ? real : null;
                case DbfFieldType.Date:
                    return DateTime.TryParseExact(text, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : null;
                case DbfFieldType.Logical:
                    return "TtYy".Contains(text[0]) ? true : "FfNn".Contains(text[0]) ? false : null;
                case DbfFieldType.DateTime:
                    // A Julian day number, then milliseconds since midnight.
                    long day = BinaryPrimitives.ReadInt32LittleEndian(raw) - JulianDayOfMinValue;
                    return new DateTime(day * TimeSpan.TicksPerDay).AddMilliseconds(BinaryPrimitives.ReadInt32LittleEndian(raw.Slice(4)));
                default:
                    return text;
            }
        }

        /// <summary>
        /// A memo block starts with its type and the length of its text, both big-endian; the
        /// file's header gives the block size at byte 6.
        /// </summary>
        private string ReadMemo(byte[] memo, int block)
        {
            int pos = block * BinaryPrimitives.ReadUInt16BigEndian(memo.AsSpan(6));
            int length = BinaryPrimitives.ReadInt32BigEndian(memo.AsSpan(pos + 4));
            return encoding.GetString(memo, pos + 8, length);
        }

        /// <summary>
        /// Writes Fields and Records as a Visual FoxPro table, whatever the version asked for, with
        /// the text of any memo field in an .fpt file beside it.
        /// </summary>
        public void Write(string path, DbfVersion version)
        {
            int headerLength = 32 + Fields.Count * 32 + 1 + 263;
            int offset = 1;
            foreach (var field in Fields)
            {
                // Visual FoxPro keeps a memo's block number in 4 bytes.
                if (field.Type == DbfFieldType.Memo)
                    field.Length = 4;
                field.Offset = offset;
                offset += field.Length;
            }

            var header = new byte[headerLength];
            DateTime today = DateTime.Today;
            header[0] = 0x30;
            header[1] = (byte)(today.Year - 1900);
            header[2] = (byte)today.Month;
            header[3] = (byte)today.Day;
            BinaryPrimitives.WriteInt32LittleEndian(header.AsSpan(4), Records.Count);
            BinaryPrimitives.WriteUInt16LittleEndian(header.AsSpan(8), (ushort)headerLength);
            BinaryPrimitives.WriteUInt16LittleEndian(header.AsSpan(10), (ushort)offset);
            MemoryStream memo = null;
            if (Fields.Any(f => f.Type == DbfFieldType.Memo))
            {
                header[28] = 0x02;
                memo = new MemoryStream();
                memo.SetLength(512);
                memo.Position = 512;
            }
            header[29] = CodePageMarks.TryGetValue(encoding.CodePage, out var mark) ? mark : (byte)0;
            for (int i = 0; i < Fields.Count; i++)
            {
                var field = Fields[i];
                int pos = 32 + i * 32;
                encoding.GetBytes(field.Name, 0, field.Name.Length, header, pos);
                header[pos + 11] = (byte)field.Type;
                BinaryPrimitives.WriteInt32LittleEndian(header.AsSpan(pos + 12), field.Offset);
                header[pos + 16] = field.Length;
                header[pos + 17] = field.Precision;
            }
            header[32 + Fields.Count * 32] = 0x0D;

            using var stream = File.Create(path);
            stream.Write(header);
            var record = new byte[offset];
            foreach (var rec in Records)
            {
                Array.Fill(record, (byte)' ');
                for (int i = 0; i < Fields.Count; i++)
                    WriteValue(Fields[i], rec.Data[i], record.AsSpan(Fields[i].Offset, Fields[i].Length), memo);
                stream.Write(record);
            }
            stream.WriteByte(0x1A);

            if (memo != null)
            {
                // The memo file's header: the next free block, then the block size at byte 6.
                var memoHeader = new byte[8];
                BinaryPrimitives.WriteInt32BigEndian(memoHeader, (int)(memo.Length / MemoBlockSize));
                BinaryPrimitives.WriteUInt16BigEndian(memoHeader.AsSpan(6), MemoBlockSize);
                memo.Position = 0;
                memo.Write(memoHeader);
                File.WriteAllBytes(Path.ChangeExtension(path, ".fpt"), memo.ToArray());
            }
        }

        /// <summary>
        /// Fills one field of a record, which starts as blanks; a null value leaves it blank.
        /// </summary>
        private void WriteValue(DbfField field, object value, Span<byte> dest, MemoryStream memo)
        {
            if (value == null)
            {
                if (field.Type == DbfFieldType.DateTime || field.Type == DbfFieldType.Memo)
                    dest.Clear();
                return;
            }
            string text;
            switch (field.Type)
            {
                case DbfFieldType.Character:
                    text = Convert.ToString(value, CultureInfo.InvariantCulture);
                    break;
                case DbfFieldType.Numeric:
                case DbfFieldType.Float:
                    decimal number = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
                    text = number.ToString("F" + field.Precision, CultureInfo.InvariantCulture);
                    // A number too wide with the field's decimals is written as its own text; one
                    // still too wide for its field is stored as asterisks, as dBASE does.
                    if (text.Length > field.Length)
                        text = number.ToString(CultureInfo.InvariantCulture);
                    if (text.Length > field.Length)
                        text = new string('*', field.Length);
                    text = text.PadLeft(field.Length);
                    break;
                case DbfFieldType.Logical:
                    text = (bool)value ? "T" : "F";
                    break;
                case DbfFieldType.Date:
                    text = ((DateTime)value).ToString("yyyyMMdd", CultureInfo.InvariantCulture);
                    break;
                case DbfFieldType.DateTime:
                    var dateTime = (DateTime)value;
                    BinaryPrimitives.WriteInt32LittleEndian(dest, (int)(dateTime.Date.Ticks / TimeSpan.TicksPerDay) + JulianDayOfMinValue);
                    BinaryPrimitives.WriteInt32LittleEndian(dest.Slice(4), (int)dateTime.TimeOfDay.TotalMilliseconds);
                    return;
                case DbfFieldType.Memo:
                    // The text takes the next free blocks of the memo file: its type (1, text) and
                    // length, big-endian, then the text. The record keeps the first block's number.
                    byte[] memoText = encoding.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                    BinaryPrimitives.WriteInt32LittleEndian(dest, (int)(memo.Length / MemoBlockSize));
                    var blockHeader = new byte[8];
                    BinaryPrimitives.WriteInt32BigEndian(blockHeader, 1);
                    BinaryPrimitives.WriteInt32BigEndian(blockHeader.AsSpan(4), memoText.Length);
                    memo.Write(blockHeader);
                    memo.Write(memoText);
                    memo.SetLength((memo.Length + MemoBlockSize - 1) / MemoBlockSize * MemoBlockSize);
                    memo.Position = memo.Length;
                    return;
                default:
                    throw new NotSupportedException("This stand-in does not write " + field.Type + " fields.");
            }
            byte[] bytes = encoding.GetBytes(text);
            bytes.AsSpan(0, Math.Min(bytes.Length, dest.Length)).CopyTo(dest);
        }
    }
}
