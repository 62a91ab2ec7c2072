/*
 * Marks a platform enum member with the platform code it uses toward the central platform and
 * whether it joins it; EnumExtensions.GetEnumAttribute reads it back, giving null for an unmarked
 * member.
 */
namespace Torvoza.Kingshop.Entity.Central
{
    using System;

    /// <summary>
    /// 平台接入中台的参数，标在平台枚举的成员上
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class CentralParameterAttribute : Attribute
    {
        public CentralParameterAttribute(string platformCode, bool isJoinCentral)
        {
            PlatformCode = platformCode;
            IsJoinCentral = isJoinCentral;
        }

        public string PlatformCode { get; private set; }
        public bool IsJoinCentral { get; private set; }
    }
}
