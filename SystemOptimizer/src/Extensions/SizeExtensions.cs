namespace SystemOptimizer.Extensions
{
    public static class SizeExtensions
    {
        /// <summary>
        /// Size text as ObjectForDelete.FormatSize shows it: bytes below 10 KB, KB below 10 MB,
        /// else MB; division truncates.
        /// </summary>
        public static string ToSize(this long size)
        {
            if (size < 10 * 1024)
                return string.Format("{0} bytes", size);
            if (size < 10 * 1024 * 1024)
                return string.Format("{0} KB", size / 1024);
            return string.Format("{0} MB", size / 1024 / 1024);
        }
    }
}
