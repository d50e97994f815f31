/*
 * Returns an enum value's display text, preferring its DescriptionAttribute text over the member
 * name.
 */
using System;

namespace RalneNix.Models;

public static class EnumHelper
{
    public static string GetEnumDescription(this Enum value)
    {
        var fieldInfo = value.GetType().GetField(value.ToString());
        var attributes = fieldInfo.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
        // With no DescriptionAttribute on the member, its plain ToString name is returned.
        return attributes.Length > 0 ? ((System.ComponentModel.DescriptionAttribute)attributes[0]).Description : value.ToString();
    }
}
