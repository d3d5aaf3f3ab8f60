namespace SystemOptimizer.Controls.DateTimeUpDownControl
{
    /// <summary>
    /// The values are implicit and run from 0 (Custom) to 10 (YearMonth). Inserting or reordering
    /// members renumbers every later one.
    /// </summary>
    public enum DateTimeFormat
    {
        Custom, // The control displays dates and times with using the Microsoft.Samples.Windows.Controls.DateTimeUpDownControl.UpDownMultiPartTextBox.CustomFormat string.
        FullDateTime, // The control displays dates and times with using "dddd", "MMMM' 'dd dd" format strings.
        LongDate, // The control displays dates with using "dddd", "MMMM' 'dd', 'yyyy" format strings.
        LongTime, // The control displays and times with using the "hh':'mm':'ss 'or' 'HH':'mm':'ss" format strings.
        MonthDay, // The control displays dates with using the "MMMM' 'dd" format string.
        RFC1123, // The control displays dates and times with using the "ddd', 'dd' 'MMM' 'yyyy HH':'mm':'ss' 'GMT" format string.
        ShortDate, // The control displays dates with using the "M'/'d'/'yyyy" format string.
        ShortTime, // The control displays times with using the "hh':'mm 'or' 'HH':'mm" format string.
        SortableDateTime, // The control displays dates and times with using the "yyyy'-'MM'-'dd'T'HH':'mm':'ss" format string.
        UniversalSortableDateTime, // The control displays dates and times with using the "yyyy'-'MM'-'dd HH':'mm':'ss'Z'" format string.
        YearMonth, // The control displays dates and times with using the "yyyy MMMM" format string.
    }
}
