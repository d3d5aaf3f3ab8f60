namespace SystemOptimizer.Controls.DateTimeUpDownControl
{
    /// <summary>
    /// The values are implicit and start at Day = 0. Inserting a member shifts the value of every
    /// later one.
    /// </summary>
    public enum DateTimePart
    {
        Day, // Indicates a value that represents the day.
        DayName, // Indicates a value that represents the day of week.
        AmPmDesignator, // Indicates a value that represents the designator assigned to symbolize a Ante Meridiem (AM or Post Meridiem (PM).
        Millisecond, // Indicates a value that represents the milliseconds.
        Hour12, // Indicates a value that represents the hour component in a 12-hour period.
        Hour24, // Indicates a value that represents the hour component in a 24-hour period
        Minute, // Indicates a value that represents the minute.
        Month, // Indicates a value that represents the month.
        MonthName, // Indicates a value that represents the month name..
        Other, // Reserved for future use.
        Period, // Indicates a value that represents the period.
        TimeZone, // Indicates a value that represents the time zone.
        Second, // Indicates a value that represents the second.
        Year, // Indicates a value that represents the year.
    }
}
