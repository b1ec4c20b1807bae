/*
 * Wraps one DateTime value in a reference type and forwards almost every operation to it,
 * returning a fresh Datum wherever DateTime would return a new DateTime. The wrapped value can be
 * set only by the protected constructors, which the public GetInstance_N, CreateFrom*, Parse* and
 * From* factories call; arithmetic, Add*, week and month helpers build new instances instead of
 * changing this one. Equality, hashing and ordering all go through the wrapped value's ticks, so
 * Kind plays no part in them. The only per-instance state besides the date is a culture object,
 * which only DayofweekAsString reads. A pair of static helpers at the end converts millisecond
 * counts to and from a day/hour/minute/second text form that round-trips through each other.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace VfpSharp.Global
{
    /// <summary>
    /// Behaves as a value-like reference type: equality and comparison use ticks, but a variable
    /// can still be null, and the interface members handle null where the relational operators do
    /// not.
    /// </summary>
    public class Datum: IComparable, IComparable<Datum>, IEquatable<Datum>
    {
        /// <summary>
        /// Read only by DayofweekAsString; every other formatting and parsing member uses the
        /// culture passed in, the invariant culture, or the thread's current culture instead of
        /// this field.
        /// </summary>
        private CultureInfo cultureInfo = new CultureInfo("sr-Latn-RS");
        /// <summary>
        /// Changes only this instance; a Datum produced from it by arithmetic or an Add* call is
        /// built by a constructor and so starts again with the field's default culture.
        /// </summary>
        public void SetGlobalCultureInfo(CultureInfo cultureInfo)
        {
            this.cultureInfo = cultureInfo;
        }
        /// <summary>
        /// These three are single shared instances, so calling SetGlobalCultureInfo on one of them
        /// changes the day-name culture seen by every caller of that property.
        /// </summary>
        public static Datum MaxValue { get; } = new Datum(DateTime.MaxValue);

        public static Datum MinValue { get; } = new Datum(DateTime.MinValue);
        public static Datum UnixEpoch { get; } = new Datum(DateTime.UnixEpoch);

        /// <summary>
        /// Each read of Now, Today or UtcNow constructs a new instance from the current clock, so
        /// two reads can differ.
        /// </summary>
        public static Datum Now => new Datum(DateTime.Now);
        public static Datum Today => new Datum(DateTime.Today);
        public static Datum UtcNow => new Datum(DateTime.UtcNow);

        /// <summary>
        /// The private setter is only called from constructors, so once built an instance always
        /// holds the same date and time.
        /// </summary>
        public DateTime dateTime { get; private set; }

        /// <summary>
        /// A default DateTime has zero ticks, so this instance equals MinValue under ==, Equals and
        /// CompareTo.
        /// </summary>
        public Datum()
            => dateTime = new DateTime();

        /// <summary>
        /// Each numbered GetInstance factory forwards its arguments unchanged to the protected
        /// constructor with the same parameter list, and each CreateFrom* factory further down does
        /// the same.
        /// </summary>
        public static Datum GetInstance() => new Datum();

        /// <summary>
        /// Out-of-range components, such as month 13 or day 30 in a month of 28 days, make the
        /// DateTime constructor throw ArgumentOutOfRangeException before any Datum exists.
        /// </summary>
        protected Datum(int Year, int Month, int Day)
            => dateTime = new DateTime(Year, Month, Day);

        public static Datum GetInstance_2(int Year, int Month, int Day) => new Datum(Year, Month, Day);
        protected Datum(int Year, int Month, int Day, Calendar Calendar)
            => dateTime = new DateTime(Year, Month, Day, Calendar);

        public static Datum GetInstance_3(int Year, int Month, int Day, Calendar Calendar) => new Datum(Year, Month, Day, Calendar);

        protected Datum(int Year, int Month, int Day, int Hour, int Minute, int Second)
            => dateTime = new DateTime(Year, Month, Day, Hour, Minute, Second);


        public static Datum GetInstance_4(int Year, int Month, int Day, int Hour, int Minute, int Second) => new Datum(Year, Month, Day, Hour, Minute, Second);

        protected Datum(int Year, int Month, int Day, int Hour, int Minute, int Second, Calendar calendar)
            => dateTime = new DateTime(Year, Month, Day, Hour, Minute, Second, calendar);

        public static Datum GetInstance_5(int Year, int Month, int Day, int Hour, int Minute, int Second, Calendar calendar) => new Datum(Year, Month, Day, Hour, Minute, Second, calendar);

        protected Datum(int Year, int Month, int Day, int Hour, int Minute, int Second, DateTimeKind kind)
            => dateTime = new DateTime(Year, Month, Day, Hour, Minute, Second, kind);

        public static Datum GetInstance_6(int Year, int Month, int Day, int Hour, int Minute, int Second, DateTimeKind kind) => new Datum(Year, Month, Day, Hour, Minute, Second, kind);

        protected Datum(int Year, int Month, int Day, int Hour, int Minute, int Second, int millisecond)
            => dateTime = new DateTime(Year, Month, Day, Hour, Minute, Second, millisecond);

        public static Datum GetInstance_7(int Year, int Month, int Day, int Hour, int Minute, int Second, int millisecond) => new Datum(Year, Month, Day, Hour, Minute, Second, millisecond);

        protected Datum(int Year, int Month, int Day, int Hour, int Minute, int Second, int millisecond, Calendar calendar)
            => dateTime = new DateTime(Year, Month, Day, Hour, Minute, Second, millisecond, calendar);

        public static Datum GetInstance_8(int Year, int Month, int Day, int Hour, int Minute, int Second, int millisecond, Calendar calendar) => new Datum(Year, Month, Day, Hour, Minute, Second, millisecond, calendar);

        protected Datum(int Year, int Month, int Day, int Hour, int Minute, int Second, int millisecond, Calendar calendar, DateTimeKind kind)
            => dateTime = new DateTime(Year, Month, Day, Hour, Minute, Second, millisecond, calendar, kind);

        public static Datum GetInstance_9(int Year, int Month, int Day, int Hour, int Minute, int Second, int millisecond, Calendar calendar, DateTimeKind kind) => new Datum(Year, Month, Day, Hour, Minute, Second, millisecond, calendar, kind);

        protected Datum(int Year, int Month, int Day, int Hour, int Minute, int Second, int millisecond, DateTimeKind kind)
            => dateTime = new DateTime(Year, Month, Day, Hour, Minute, Second, millisecond, kind);

        public static Datum GetInstance_10(int Year, int Month, int Day, int Hour, int Minute, int Second, int millisecond, DateTimeKind kind) => new Datum(Year, Month, Day, Hour, Minute, Second, millisecond, kind);

        /// <summary>
        /// Ticks must lie between 0 and DateTime.MaxValue.Ticks, otherwise the DateTime constructor
        /// throws.
        /// </summary>
        protected Datum(long ticks)
            => dateTime = new DateTime(ticks);

        public static Datum GetInstance_11(long ticks) => new Datum(ticks);

        protected Datum(long ticks, DateTimeKind kind)
            => dateTime = new DateTime(ticks, kind);

        public static Datum GetInstance_12(long ticks, DateTimeKind kind) => new Datum(ticks, kind);

        protected Datum(DateTime dt)
            => dateTime = dt;

        public static Datum GetInstance_13(DateTime dt) => new Datum(dt);

        /// <summary>
        /// Goes through operator ==, so two nulls compare equal and a single null gives false
        /// instead of throwing.
        /// </summary>
        public static bool Equals(Datum t1, Datum t2) => t1 == t2;

        public static bool IsLeapYear(int Year) => DateTime.IsLeapYear(Year);

        /// <summary>
        /// Unlike the other parse helpers this yields a plain DateTime; a caller that wants a Datum
        /// must wrap the result itself, for example with GetInstance_13.
        /// </summary>
        public static bool TryParse(ReadOnlySpan<char> s, IFormatProvider? provider, DateTimeStyles styles, out DateTime result) => DateTime.TryParse(s, provider, styles, out result);

        /// <summary>
        /// DateTime.FromBinary keeps the Kind packed by ToBinary, so ToBinary followed by
        /// FromBinary restores both ticks and Kind, while Ticks alone loses Kind.
        /// </summary>
        public static Datum FromBinary(long dateData) => new Datum(DateTime.FromBinary(dateData));

        /// <summary>
        /// FromFileTime gives a local-time value and FromFileTimeUtc a UTC value built from the
        /// same file-time count.
        /// </summary>
        public static Datum FromFileTime(long fileTime) => new Datum(DateTime.FromFileTime(fileTime));
        public static Datum FromFileTimeUtc(long fileTime) => new Datum(DateTime.FromFileTimeUtc(fileTime));
        public static Datum FromOADate(double d) => new Datum(DateTime.FromOADate(d));

        /// <summary>
        /// Subtracts raw ticks and ignores Kind, so a UTC and a local value with equal ticks give a
        /// zero TimeSpan.
        /// </summary>
        public static TimeSpan operator -(Datum d1, Datum d2) => (d1.dateTime - d2.dateTime);

        /// <summary>
        /// Results before MinValue or after MaxValue make the DateTime arithmetic throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static Datum operator -(Datum d, TimeSpan T) => new Datum(d.dateTime - T);

        public static Datum operator +(Datum d, TimeSpan T) => new Datum(d.dateTime + T);

        /// <summary>
        /// DateTime equality compares ticks only, so two values with different Kind but the same
        /// ticks are equal. A null equals only null.
        /// </summary>
        public static bool operator ==(Datum d1, Datum d2) => d1 is null ? d2 is null : d1.Equals(d2);

        /// <summary>
        /// Defined through == so the null handling documented there also applies here.
        /// </summary>
        public static bool operator !=(Datum d1, Datum d2) => !(d1 == d2);

        /// <summary>
        /// These four operators dereference both operands, so both must be non-null; unlike
        /// CompareTo, there is no null ordering here.
        /// </summary>
        public static bool operator < (Datum t1, Datum t2) => t1.dateTime < t2.dateTime;
        public static bool operator > (Datum t1, Datum t2) => t1.dateTime > t2.dateTime;

        public static bool operator <=(Datum t1, Datum t2) => t1.dateTime <= t2.dateTime;

        public static bool operator >=(Datum t1, Datum t2) => t1.dateTime >= t2.dateTime;
        /// <summary>
        /// Forwards to operator +; SaberiTimeSpan below does exactly the same.
        /// </summary>
        public Datum Saberi(TimeSpan t1) => this + t1;
        public Datum SaberiTimeSpan(TimeSpan t1)
        {
            return this + t1;
        }

        /// <summary>
        /// Forwards to operator -(Datum, Datum), so the result is this minus the argument: positive
        /// when this is later.
        /// </summary>
        public TimeSpan Oduzmi(Datum d1) => this - d1;
        public Datum OduzmiTimeSpan(TimeSpan t1)
        {
            return this - t1;
        }

        /// <summary>
        /// These four wrap the relational operators and share their rule that the argument must not
        /// be null.
        /// </summary>
        public bool IsGreaterOf(Datum d1) => this > d1;
        public bool IsGreaterOrEqualOf(Datum d1) => this >= d1;
        public bool IsLessOf(Datum d1) => this < d1;
        public bool IsLessOrEqualOf(Datum d1) => this <= d1;

        /// <summary>
        /// DateTime.Parse without a provider reads the text using the thread's current culture, not
        /// the culture stored in this instance.
        /// </summary>
        public static Datum Parse(string s) => new Datum(DateTime.Parse(s));

        public static Datum ParseString(string s) => new Datum(DateTime.Parse(s));
        /// <summary>
        /// The protected Parse and ParseExact overloads have public twins with numbered or
        /// descriptive names that forward the same arguments to the same DateTime call.
        /// </summary>
        protected static Datum Parse(string s, IFormatProvider provider)
            => new Datum(DateTime.Parse(s, provider));
        public static Datum Parse_1(string s, IFormatProvider provider) => new Datum(DateTime.Parse(s, provider));
        public static Datum ParseWithProvider(string s, IFormatProvider provider) => new Datum(DateTime.Parse(s, provider));
        protected static Datum Parse(string s, IFormatProvider provider, DateTimeStyles styles)
            => new Datum(DateTime.Parse(s, provider, styles));       
        public static Datum Parse_2(string s, IFormatProvider provider, DateTimeStyles styles) => new Datum(DateTime.Parse(s, provider, styles));

        /// <summary>
        /// A null provider lets DateTime.Parse fall back to the current culture, and the default
        /// style adds no extra parsing allowances.
        /// </summary>
        protected static Datum Parse(ReadOnlySpan<char> s, IFormatProvider? provider = null, DateTimeStyles styles = DateTimeStyles.None)
            => new Datum(DateTime.Parse(s, provider, styles));
        public static Datum Parse_3(ReadOnlySpan<char> s, IFormatProvider? provider = null, DateTimeStyles styles = DateTimeStyles.None) => new Datum(DateTime.Parse(s, provider, styles));
        /// <summary>
        /// The text must match the format exactly; a mismatch throws FormatException instead of
        /// returning a value.
        /// </summary>
        public static Datum ParseExact(ReadOnlySpan<char> s, ReadOnlySpan<char> format, IFormatProvider? provider, DateTimeStyles style = DateTimeStyles.None)
                    => new Datum(DateTime.ParseExact(s, format, provider, style));

        protected static Datum ParseExact(ReadOnlySpan<char> s,
            string[] formats,
            IFormatProvider? provider,
            DateTimeStyles style = DateTimeStyles.None)
            => new Datum(DateTime.ParseExact(s, formats, provider, style));

        protected static Datum ParseExact(string s, string format, IFormatProvider provider)
            => new Datum(DateTime.ParseExact(s, format, provider));
        public static Datum ParseExact_1(string s, string format, IFormatProvider provider) => new Datum(DateTime.ParseExact(s, format, provider));
        public static Datum ParseExactWithFormat(string s, string format, IFormatProvider provider) => new Datum(DateTime.ParseExact(s, format, provider));
        protected static Datum ParseExact(string s, string format, IFormatProvider provider, DateTimeStyles style)
            => new Datum(DateTime.ParseExact(s, format, provider, style));

        public static Datum ParseExact_2(string s, string format, IFormatProvider provider, DateTimeStyles style) => new Datum(DateTime.ParseExact(s, format, provider, style));
        protected static Datum ParseExact(string s, string[] formats, IFormatProvider provider, DateTimeStyles style)
            => new Datum(DateTime.ParseExact(s, formats, provider, style));

        public static Datum ParseExact_3(string s, string[] formats, IFormatProvider provider, DateTimeStyles style) => new Datum(DateTime.ParseExact(s, formats, provider, style));

        /// <summary>
        /// The integer is cast straight to DateTimeKind, so 0, 1 and 2 mean Unspecified, Utc and
        /// Local, matching the byte the Kind property returns; ticks stay the same and only the
        /// Kind changes.
        /// </summary>
        public static Datum SpecifyKind(Datum Value, int kind) => new Datum(DateTime.SpecifyKind(Value.dateTime, (DateTimeKind)kind));

        /// <summary>
        /// Returns negative, zero or positive by ticks; both arguments must be non-null.
        /// </summary>
        public static int Compare(Datum t1, Datum t2) => DateTime.Compare(t1.dateTime, t2.dateTime);

        public static int DaysInMonth(int Year, int Month) => DateTime.DaysInMonth(Year, Month);

        /// <summary>
        /// A null argument sorts before any instance, so this method returns 1 for it.
        /// </summary>
        public int CompareTo([AllowNull] Datum other)
        {
            if (other is null)
                return 1;
            return dateTime.CompareTo(other.dateTime);
        }

        /// <summary>
        /// Any object that is not a Datum becomes null through the as cast and so compares unequal.
        /// </summary>
        public override bool Equals(object? obj)
        {
            return Equals(obj as Datum);
        }

        /// <summary>
        /// DateTime.Equals compares ticks only, matching GetHashCode, which also hashes the wrapped
        /// DateTime.
        /// </summary>
        public bool Equals([AllowNull] Datum other)
        {
            return other is not null && dateTime.Equals(other.dateTime);
        }

        /// <summary>
        /// A non-Datum argument becomes null through the as cast, so it gets 1 rather than an
        /// exception.
        /// </summary>
        public int CompareTo(object? obj)
        {
            return CompareTo(obj as Datum);
        }

        public bool IsDaylightSavingTime() => dateTime.IsDaylightSavingTime();

        /// <summary>
        /// Writes into the caller's buffer and returns false when the buffer is too short for the
        /// formatted text.
        /// </summary>
        public bool TryFormat(Span<char> destination, out int charsWritten, ReadOnlySpan<char> format = default, IFormatProvider? provider = null)
            => dateTime.TryFormat(destination, out charsWritten, format, provider);

        /// <summary>
        /// Every Add* method returns a new instance built from the shifted DateTime and leaves this
        /// one unchanged.
        /// </summary>
        public Datum Add(TimeSpan value) => new Datum(dateTime.Add(value));

        public Datum AddDays(double value) => new Datum(dateTime.AddDays(value));

        public Datum AddHours(double value) => new Datum(dateTime.AddHours(value));

        public Datum AddMilliseconds(double value) => new Datum(dateTime.AddMilliseconds(value));

        public Datum AddMinutes(double value) => new Datum(dateTime.AddMinutes(value));

        /// <summary>
        /// When the target month is shorter, DateTime clamps the day, so day 31 of month 1 plus one
        /// month lands on day 28 or 29 of month 2.
        /// </summary>
        public Datum AddMonths(int months) => new Datum(dateTime.AddMonths(months));

        public Datum AddSeconds(double value) => new Datum(dateTime.AddSeconds(value));

        public Datum AddTicks(long value) => new Datum(dateTime.AddTicks(value));

        /// <summary>
        /// A leap day shifted by a year into a common year becomes day 28 of the same month.
        /// </summary>
        public Datum AddYears(int value) => new Datum(dateTime.AddYears(value));

        public long Ticks { get => dateTime.Ticks; }
        public string TicksAsString { get => dateTime.Ticks.ToString(); }
        public int Second { get => dateTime.Second; }
        /// <summary>
        /// DateTime.Date keeps Kind and sets the time to midnight.
        /// </summary>
        public Datum Date { get => new Datum(dateTime.Date);  }
        public int Month { get => dateTime.Month; }
        public int Minute { get => dateTime.Minute; }
        public int Millisecond { get => dateTime.Millisecond; }
        /// <summary>
        /// Gives the DateTimeKind number as a byte, the same numbering that SpecifyKind and
        /// CreateFromDateTimeAndKind accept.
        /// </summary>
        public byte Kind { get => (byte)dateTime.Kind; }
        public int Hour { get => dateTime.Hour; }

        public int Dayofyear { get => dateTime.DayOfYear; }

        public DayOfWeek Dayofweek { get => dateTime.DayOfWeek; }
        /// <summary>
        /// The day name comes from this instance's culture field, so two instances with the same
        /// date can produce different text.
        /// </summary>
        public string DayofweekAsString
        {
            get
            {
                DayOfWeek day = dateTime.DayOfWeek;
                return cultureInfo.DateTimeFormat.GetDayName(day);
            }
        }
        public int Day { get => dateTime.Day; }
        public TimeSpan TimeOfDay { get => dateTime.TimeOfDay; }
        public int Year { get => dateTime.Year; }

        public Datum Subtract(TimeSpan value) => new Datum(dateTime.Subtract(value));

        /// <summary>
        /// DateTime treats an Unspecified value as UTC when converting to local time, and
        /// ToUniversalTime below treats an Unspecified value as local.
        /// </summary>
        public Datum ToLocalTime() => new Datum(dateTime.ToLocalTime());

        public Datum ToUniversalTime() => new Datum(dateTime.ToUniversalTime());

        /// <summary>
        /// Packs ticks and Kind into one long that FromBinary can decode.
        /// </summary>
        public long ToBinary() => dateTime.ToBinary();

        public long ToFileTime() => dateTime.ToFileTime();

        public long ToFileTimeUtc() => dateTime.ToFileTimeUtc();

        /// <summary>
        /// Hashing the wrapped DateTime keeps equal instances, which have equal ticks, on equal
        /// hash codes.
        /// </summary>
        public override int GetHashCode() => dateTime.GetHashCode();

        /// <summary>
        /// All ToString overloads without a provider format with the thread's current culture, not
        /// the culture field.
        /// </summary>
        public override string ToString() => dateTime.ToString();

        /// <summary>
        /// The three members in each ToString group make the same DateTime call and differ only in
        /// name.
        /// </summary>
        public string ToString(string? format) => dateTime.ToString(format);
        public string ToString_1(string? format) => dateTime.ToString(format);
        public string ToStringWithFormat(string? format) => dateTime.ToString(format);

        public string ToString(IFormatProvider? provider) => dateTime.ToString(provider);
        public string ToString_2(IFormatProvider? provider) => dateTime.ToString(provider);
        public string ToStringWithProvider(IFormatProvider? provider) => dateTime.ToString(provider);

        public string ToString(string? format, IFormatProvider? provider)
                    => dateTime.ToString(format, provider);
        public string ToString_3(string? format, IFormatProvider? provider) => dateTime.ToString(format, provider);
        public string ToStringWithFormatAndProvider(string? format, IFormatProvider? provider) => dateTime.ToString(format, provider);

        /// <summary>
        /// These four fixed-pattern methods also use the current culture's patterns.
        /// </summary>
        public string ToLongDateString() => dateTime.ToLongDateString();

        public string ToLongTimeString() => dateTime.ToLongTimeString();

        public string ToShortDateString() => dateTime.ToShortDateString();

        public string ToShortTimeString() => dateTime.ToShortTimeString();

        /// <summary>
        /// The numbered GetDateTimeFormats variants repeat the unnumbered overloads with the same
        /// arguments.
        /// </summary>
        public string[] GetDateTimeFormats() => dateTime.GetDateTimeFormats();

        public string[] GetDateTimeFormats(char Format) => dateTime.GetDateTimeFormats(Format);
        public string[] GetDateTimeFormats_2(char Format) => dateTime.GetDateTimeFormats(Format);

        public string[] GetDateTimeFormats(char Format, IFormatProvider? provider) => dateTime.GetDateTimeFormats(Format, provider);
        public string[] GetDateTimeFormats_3(char Format, IFormatProvider? provider) => dateTime.GetDateTimeFormats(Format, provider);
        public string[] GetDateTimeFormats(IFormatProvider? provider) => dateTime.GetDateTimeFormats(provider);
        public string[] GetDateTimeFormats_4(IFormatProvider? provider) => dateTime.GetDateTimeFormats(provider);

        public TypeCode GetTypeCode() => dateTime.GetTypeCode();

        /// <summary>
        /// Converts weeks to days, so two weeks is AddDays(14), and the time of day is kept.
        /// </summary>
        public Datum AddWeeks(int weeks) => new Datum(dateTime.AddDays(weeks * 7));

        /// <summary>
        /// Checks only Saturday and Sunday, independent of any culture setting.
        /// </summary>
        public bool IsWeekend() => dateTime.DayOfWeek == DayOfWeek.Saturday || dateTime.DayOfWeek == DayOfWeek.Sunday;

        /// <summary>
        /// Builds a fresh DateTime from year and month alone, so time of day is dropped and Kind
        /// becomes Unspecified.
        /// </summary>
        public Datum FirstDayOfMonth() => new Datum(new DateTime(dateTime.Year, dateTime.Month, 1));

        /// <summary>
        /// Uses DaysInMonth for the day, so a February in a leap year gives day 29; time is dropped
        /// and Kind is Unspecified.
        /// </summary>
        public Datum LastDayOfMonth() => new Datum(new DateTime(dateTime.Year, dateTime.Month, DateTime.DaysInMonth(dateTime.Year, dateTime.Month)));

        public static Datum CreateFromDateComponents(int Year, int Month, int Day) => new Datum(Year, Month, Day);

        public static Datum CreateFromDateAndCalendar(int Year, int Month, int Day, Calendar Calendar) => new Datum(Year, Month, Day, Calendar);

        public static Datum CreateFromDateAndTime(int Year, int Month, int Day, int Hour, int Minute, int Second) => new Datum(Year, Month, Day, Hour, Minute, Second);

        public static Datum CreateFromDateTimeAndCalendar(int Year, int Month, int Day, int Hour, int Minute, int Second, Calendar calendar) => new Datum(Year, Month, Day, Hour, Minute, Second, calendar);

        public static Datum CreateFromDateTimeAndKind(int Year, int Month, int Day, int Hour, int Minute, int Second, DateTimeKind kind) => new Datum(Year, Month, Day, Hour, Minute, Second, kind);

        public static Datum CreateFromDateTimeWithMilliseconds(int Year, int Month, int Day, int Hour, int Minute, int Second, int millisecond) => new Datum(Year, Month, Day, Hour, Minute, Second, millisecond);

        public static Datum CreateFromDateTimeWithMillisecondsAndCalendar(int Year, int Month, int Day, int Hour, int Minute, int Second, int millisecond, Calendar calendar) => new Datum(Year, Month, Day, Hour, Minute, Second, millisecond, calendar);

        public static Datum CreateFromDateTimeWithMillisecondsCalendarAndKind(int Year, int Month, int Day, int Hour, int Minute, int Second, int millisecond, Calendar calendar, DateTimeKind kind) => new Datum(Year, Month, Day, Hour, Minute, Second, millisecond, calendar, kind);

        public static Datum CreateFromDateTimeWithMillisecondsAndKind(int Year, int Month, int Day, int Hour, int Minute, int Second, int millisecond, DateTimeKind kind) => new Datum(Year, Month, Day, Hour, Minute, Second, millisecond, kind);

        public static Datum CreateFromTicks(long ticks) => new Datum(ticks);

        public static Datum CreateFromTicksAndKind(long ticks, DateTimeKind kind) => new Datum(ticks, kind);

        public static Datum CreateFromDateTime(DateTime dt) => new Datum(dt);

        /// <summary>
        /// Takes only the ticks of the DateTime and replaces its Kind with the cast integer.
        /// </summary>
        public static Datum CreateFromDateTimeAndKind(DateTime dt, int kind) => new Datum(dt.Ticks, (DateTimeKind)kind);

        /// <summary>
        /// Reaches the same result as LastDayOfMonth by stepping to the first of the next month and
        /// back one day; in the last month DateTime can represent, the AddMonths step goes past
        /// MaxValue and throws.
        /// </summary>
        public Datum GetLastDayOfMonth()
        {
            DateTime dt = new DateTime(dateTime.Year, dateTime.Month, 1);
            dt = dt.AddMonths(1);
            dt = dt.AddDays(-1);

            return new Datum(dt);
        }

        /// <summary>
        /// All seven Next* methods wrap Next with a fixed weekday and keep the time of day.
        /// </summary>
        public Datum NexSunday()
        {
            return new Datum(Next(DayOfWeek.Sunday));
        }
        public Datum NextMonday()
        {
            return new Datum(Next(DayOfWeek.Monday));
        }

        public Datum NextTuesday()
        {
            return new Datum(Next(DayOfWeek.Tuesday));
        }
        public Datum NextWednesday()
        {
            return new Datum(Next(DayOfWeek.Wednesday));
        }
        public Datum NextThursday()
        {
            return new Datum(Next(DayOfWeek.Thursday));
        }
        public Datum NextFriday()
        {
            return new Datum(Next(DayOfWeek.Friday));
        }
        public Datum NextSaturday()
        {
            return new Datum(Next(DayOfWeek.Saturday));
        }
        /// <summary>
        /// Returns a plain DateTime, and the result is always one to seven days after the current
        /// date at the same time of day.
        /// </summary>
        public DateTime Next(DayOfWeek dayOfWeek)
        {
            int start = (int)dateTime.DayOfWeek;
            int target = (int)dayOfWeek;
            // A target on or before today is moved into the next week, so asking for today's
            // weekday moves a full week: on Wednesday, start 3 and target 3 gives 10 and a step of
            // 7 days, while target Monday gives 8 and a step of 5.
            if (target <= start)
                target += 7;
            return dateTime.AddDays(target - start);
        }

        /// <summary>
        /// Treats Monday as the first day of the week and truncates the result to midnight, keeping
        /// Kind.
        /// </summary>
        public Datum StartOfWeek()
        {
            // Adding 7 before the modulo keeps the value non-negative when today is Sunday: Sunday
            // gives (7 - 1) % 7 = 6 days back, Wednesday gives 2, Monday gives 0.
            int diff = (7 + (dateTime.DayOfWeek - DayOfWeek.Monday)) % 7;
            DateTime dateStart = dateTime.AddDays(-diff);
            return new Datum(dateStart.Date);
        }
        public Datum ThisWeekMonday()
        {
            return StartOfWeek();
        }
        /// <summary>
        /// Each ThisWeek* method counts whole days forward from the Monday at midnight, so the
        /// result has no time of day and Sunday is the last day of the week, six days after Monday.
        /// </summary>
        public Datum ThisWeekTuesday()
        {
            return StartOfWeek().AddDays(1);
        }

        public Datum ThisWeekWednesday()
        {
            return StartOfWeek().AddDays(2);
        }

        public Datum ThisWeekThursday()
        {
            return StartOfWeek().AddDays(3);
        }

        public Datum ThisWeekFriday()
        {
            return StartOfWeek().AddDays(4);
        }

        public Datum ThisWeekSaturday()
        {
            return StartOfWeek().AddDays(5);
        }

        public Datum ThisWeekSunday()
        {
            return StartOfWeek().AddDays(6);
        }

        /// <summary>
        /// Because this method is named TimeSpan, code in the class that calls a static member of
        /// the type must write System.TimeSpan, as the two helpers below do.
        /// </summary>
        public static TimeSpan TimeSpan(int hours, int minutes, int seconds)
        {
            return new TimeSpan(hours, minutes, seconds);
        }
        public static TimeSpan TimeSpanFromDays(int days, int hours, int minutes, int seconds)
        {
            return new TimeSpan(days, hours, minutes, seconds);
        }

        public static string MillisToTimeString(long millis)
        {
            // Qualified with System because the bare name TimeSpan here would resolve to this
            // class's static method.
            TimeSpan ts = System.TimeSpan.FromMilliseconds(millis);
            // Adds the day field only for spans of at least one day, and the literal comma comes
            // from the format: 3723004 ms gives 01:02:03,004, and 90061001 ms gives
            // 01:01:01:01,001.
            return ts.Days > 0 ? ts.ToString(@"dd\:hh\:mm\:ss\,fff", CultureInfo.InvariantCulture) : ts.ToString(@"hh\:mm\:ss\,fff", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Accepts the text MillisToTimeString produces, so the two round-trip; a null argument
        /// fails on the Replace call before any parsing.
        /// </summary>
        public static long TimeStringToMillis(string time)
        {
            // Ukoliko se koristi zarez kao separator, zamenimo ga tačkom
            string normalizedTime = time.Replace(',', '.');

            // Definicija prihvatljivih formata
            string[] formats = new string[] {
                // Format bez dana: "hh:mm:ss.fff"
                @"hh\:mm\:ss\.fff",

                // Format sa jednom cifrom za dane: "d:hh:mm:ss.fff"
                @"d\:hh\:mm\:ss\.fff",

                // Format sa dva cifre za dane: "dd:hh:mm:ss.fff"
                @"dd\:hh\:mm\:ss\.fff"
            };

            // Pokušaj parsiranja sa svim formatima
            if (System.TimeSpan.TryParseExact(normalizedTime, formats, CultureInfo.InvariantCulture, out TimeSpan ts))
            {
                // The formats parse whole milliseconds, so the cast to long only drops the
                // fractional part of TotalMilliseconds; the 90061001 example above comes back
                // unchanged.
                return (long)ts.TotalMilliseconds;
            }
            else
            {
                // Thrown when the text matches none of the three layouts, so callers that may
                // receive free-form input must catch FormatException.
                throw new FormatException("Vreme nije u ispravnom formatu.");
            }
        }
    }
}
