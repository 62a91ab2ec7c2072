namespace Torvoza.Core
{
    using System;

    public static class EnumExtensions
    {
        /// <summary>
        /// The attribute of type T on the enum member, or null when the value is no member or
        /// the member has none.
        /// </summary>
        public static T GetEnumAttribute<T>(this Enum value) where T : Attribute
        {
            var field = value.GetType().GetField(value.ToString());
            return field == null ? null : (T)Attribute.GetCustomAttribute(field, typeof(T));
        }
    }
}
