namespace Torvoza.Kingshop.Commons
{
    using System;

    public static class ConvertService
    {
        /// <summary>
        /// "" for null and DBNull, else the value's ToString().
        /// </summary>
        public static string ConvertToString(object value)
        {
            return value == null || value == DBNull.Value ? "" : value.ToString();
        }
    }
}
