/*
 * Tests Datum: its factories and parsers agree, its arithmetic and comparison work, it formats by
 * its culture, it moves between weeks and months, and it converts milliseconds to and from time
 * strings.
 */
using System;
using System.Globalization;
using VfpSharp.Global;
using Xunit;

namespace VfpSharp.Tests;

public class DatumTests
{
    private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    [Fact]
    public void CreatedAndParsedValuesAgree()
    {
        Datum made = Datum.GetInstance_4(2024, 2, 14, 10, 30, 0);
        Assert.Equal(made, Datum.ParseExact_1("14.02.2024 10:30", "dd.MM.yyyy HH:mm", Inv));
        Assert.Equal(made, Datum.ParseWithProvider("2024-02-14T10:30:00", Inv));
        Assert.Equal(made, Datum.CreateFromDateTime(new DateTime(2024, 2, 14, 10, 30, 0)));
        // 2023 is not a leap year, so 29 February must throw rather than roll over.
        Assert.Throws<ArgumentOutOfRangeException>(() => Datum.GetInstance_2(2023, 2, 29));
    }

    [Fact]
    public void ArithmeticAndComparison()
    {
        Datum a = Datum.GetInstance_4(2024, 2, 28, 23, 0, 0);
        // Two hours after 23:00 on 28 February 2024 lands on the leap day, 29 February, not 1
        // March.
        Datum b = a.Saberi(TimeSpan.FromHours(2));
        Assert.Equal(Datum.GetInstance_4(2024, 2, 29, 1, 0, 0), b);
        Assert.Equal(TimeSpan.FromHours(2), b.Oduzmi(a));
        Assert.Equal(a, b.OduzmiTimeSpan(TimeSpan.FromHours(2)));
        Assert.True(b.IsGreaterOf(a) && a.IsLessOf(b) && a.IsLessOrEqualOf(a) && !a.IsGreaterOf(a));
        Assert.True(a != b && a == Datum.CreateFromTicks(a.Ticks));
        // The operators and the static Equals must take null without throwing, and two null Datums
        // are equal.
        Assert.True(a != null && !(a == null) && !Datum.Equals(a, null) && (Datum)null == null);
        // CompareTo ranks a Datum after null and after an object that is not a Datum, such as a
        // string, returning 1.
        Assert.Equal(1, a.CompareTo(null));
        Assert.Equal(1, a.CompareTo("2024-02-28"));
        Assert.Equal(-1, Datum.Compare(a, b));
        Assert.Equal(a.AddDays(14), a.AddWeeks(2));
        Assert.Equal(2025, a.AddMonths(12).Year);
    }

    [Fact]
    public void FormatsInItsOwnCulture()
    {
        Datum d = Datum.GetInstance_4(2024, 3, 1, 13, 45, 10);
        // 1 March 2024 is a Friday: a new Datum names it in Serbian, and after
        // SetGlobalCultureInfo the same day reads in English.
        Assert.Equal("petak", d.DayofweekAsString);
        d.SetGlobalCultureInfo(Inv);
        Assert.Equal("Friday", d.DayofweekAsString);
        Assert.Equal("01.03.2024 13:45:10", d.ToStringWithFormatAndProvider("dd.MM.yyyy HH:mm:ss", Inv));
        // 2024 is a leap year, so 31 + 29 + 1 = 61.
        Assert.Equal(61, d.Dayofyear);
        Assert.True(d.AddDays(1).IsWeekend());
    }

    [Fact]
    public void NavigatesWeeksAndMonths()
    {
        Datum wednesday = Datum.GetInstance_4(2024, 2, 14, 9, 15, 0);
        // 14 February 2024 is a Wednesday; NextWednesday goes a whole week ahead. The Next methods
        // keep the time of day, while the week and month methods below give dates alone.
        Assert.Equal(Datum.GetInstance_4(2024, 2, 19, 9, 15, 0), wednesday.NextMonday());
        Assert.Equal(Datum.GetInstance_4(2024, 2, 21, 9, 15, 0), wednesday.NextWednesday());
        Assert.Equal(Datum.GetInstance_2(2024, 2, 12), wednesday.ThisWeekMonday());
        Assert.Equal(Datum.GetInstance_2(2024, 2, 18), wednesday.ThisWeekSunday());
        // Sunday ends its week, so StartOfWeek of 18 February goes back to Monday 12 February.
        Assert.Equal(Datum.GetInstance_2(2024, 2, 12), Datum.GetInstance_2(2024, 2, 18).StartOfWeek());
        Assert.Equal(Datum.GetInstance_2(2024, 2, 29), wednesday.GetLastDayOfMonth());
        Assert.Equal(Datum.GetInstance_2(2024, 2, 29), wednesday.LastDayOfMonth());
        Assert.Equal(Datum.GetInstance_2(2024, 2, 1), wednesday.FirstDayOfMonth());
    }

    /// <summary>
    /// 3723004 ms is 1 h 2 min 3 s 4 ms; 90061001 ms adds a day as a leading field. Parsing takes a
    /// dot as well as a comma.
    /// </summary>
    [Theory]
    [InlineData(3723004, "01:02:03,004")]
    [InlineData(90061001, "01:01:01:01,001")]
    public void MillisecondsRoundTripThroughTimeStrings(long millis, string text)
    {
        Assert.Equal(text, Datum.MillisToTimeString(millis));
        Assert.Equal(millis, Datum.TimeStringToMillis(text));
        Assert.Equal(millis, Datum.TimeStringToMillis(text.Replace(',', '.')));
    }

    [Fact]
    public void NowAndTodayAreReadAnewEachTime()
    {
        Datum first = Datum.Now;
        System.Threading.Thread.Sleep(20);
        // Now is read anew on each call, so after the sleep it is later.
        Assert.True(Datum.Now > first);
        Assert.True(Datum.UtcNow > first.ToUniversalTime());
        Assert.Equal(DateTime.Today, Datum.Today.dateTime);
    }

    [Fact]
    public void BadTimeStringThrows()
    {
        Assert.Throws<FormatException>(() => Datum.TimeStringToMillis("1:2:3"));
    }
}
