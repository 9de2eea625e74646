namespace Cedar
{
    public static class StringEx
    {
        /// <summary>Gives "" for null, else the string itself</summary>
        public static string Normalize(string str)
        {
            return str ?? string.Empty;
        }
    }
}
