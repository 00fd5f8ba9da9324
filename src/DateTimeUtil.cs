/*
 * Holds one shared cached DateTime that every query reads. Each getter refreshes it from the clock
 * unless it is called with theHoldFlag true and a value is already cached. SetNow or TestDate fix
 * the cached value so later held calls agree on one moment, and TestDate lets a chosen date drive
 * the seasonal checks.
 */
using System;

public static class DateTimeUtil
{
    /// <summary>
    /// Shared by all callers; any call without the hold flag replaces a TestDate value with the
    /// real clock.
    /// </summary>
    private static DateTime itsDateTime;
    private static bool itsDateFlag;

    public static void TestDate(int theYear, int theMonth, int theDay)
    {
        itsDateTime = new DateTime(theYear, theMonth, theDay);
        itsDateFlag = true;
    }

    public static void SetNow()
    {
        itsDateTime = DateTime.Now;
        itsDateFlag = true;
    }

    public static int GetDayOfYear(bool theHoldFlag = false)
    // 日数を返す
    {
        SetDateTime(theHoldFlag);
        return (itsDateTime.DayOfYear);
    }

    public static int GetMonth(bool theHoldFlag = false)
    // 月を返す
    {
        SetDateTime(theHoldFlag);
        return (itsDateTime.Month);
    }

    public static int GetDay(bool theHoldFlag = false)
    // 日を返す
    {
        SetDateTime(theHoldFlag);
        return (itsDateTime.Day);
    }

    public static int GetHour(bool theHoldFlag = false)
    {
        SetDateTime(theHoldFlag);
        return (itsDateTime.Hour);
    }

    public static int GetMinute(bool theHoldFlag = false)
    {
        SetDateTime(theHoldFlag);
        return (itsDateTime.Minute);
    }

    public static string GetTimeStamp(bool theHoldFlag = false)
    {
        SetDateTime(theHoldFlag);
        // Twelve digits, two each for year, month, day, hour, minute and second, so stamps sort in
        // time order within a century.
        return (itsDateTime.ToString("yyMMddHHmmss"));
    }

    public static bool CheckNewYear(bool theHoldFlag = false)
    // 年始判定
    {
        SetDateTime(theHoldFlag);
        // DayOfYear 1..3 means January 1 to 3 in any year, leap or not.
        return (itsDateTime.DayOfYear <= 3);
    }

    public static bool CheckAprilFool(bool theHoldFlag = false)
    // エイプリルフール判定
    {
        SetDateTime(theHoldFlag);
        return (itsDateTime.Day == 1 && itsDateTime.Month == 4);
    }

    public static bool CheckSevenstars(bool theHoldFlag = false)
    // 七夕
    {
        SetDateTime(theHoldFlag);
        return (itsDateTime.Day == 7 && itsDateTime.Month == 7);
    }

    public static bool CheckHalloween(bool theHoldFlag = false)
    // ハロウィン
    {
        SetDateTime(theHoldFlag);
        return (itsDateTime.Day == 31 && itsDateTime.Month == 10);
    }

    public static bool CheckXmas(bool theHoldFlag = false)
    // Xmas Eve & Day
    {
        SetDateTime(theHoldFlag);
        return ((itsDateTime.Day == 24 || itsDateTime.Day == 25) && itsDateTime.Month == 12);
    }

    public static bool CheckLuckyDay(bool theHoldFlag = false)
    // 日＝月（奇数月）
    {
        SetDateTime(theHoldFlag);
        // True on 1/1, 3/3, 5/5, 7/7, 9/9 and 11/11.
        return (itsDateTime.Day == itsDateTime.Month && itsDateTime.Month % 2 == 1);
    }

    private static void SetDateTime(bool theHoldFlag = false)
    {
        // Refreshes unless the caller asked to hold and a value exists; a held call before any
        // SetNow still reads the clock once.
        if (!theHoldFlag || !itsDateFlag)
        {
            itsDateTime = System.DateTime.Now;
            itsDateFlag = true;
        }
    }
}
