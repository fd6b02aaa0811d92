namespace TaldaNo.Connector.Core
{
    public static class CoreExtensions
    {
        /// <summary>
        /// Writes the values to the debug log.
        /// </summary>
        public static void Debug(this object[] values)
        {
            Log.Verbose("{0}", Log.ArrayToString(values));
        }

        public static bool MemoryEqual(this byte[] b1, byte[] b2)
        {
            return Interop.MemoryCompare(b1, b2) == 0;
        }
    }
}
