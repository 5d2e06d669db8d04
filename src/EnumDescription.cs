/*
 * Extension giving an enum value's Description attribute text, or its name when it has none; for a
 * struct that isn't an enum it logs an error and returns null.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using UnityEngine;

public static class EnumDescription
{
    public static string GetDescription<T>(this T enumValue)
        where T : struct
    {
        var type = enumValue.GetType();
        if(!type.IsEnum)
        {
            Debug.LogError("[EnumDescription] \"enumValue\" must be of Enum type");
            return null;
        }
        
        // A combined flags value turns into a comma list naming no member, so that list is
        // returned as is.
        var memInfo = type.GetMember(enumValue.ToString());
        if(memInfo != null && memInfo.Length > 0)
        {
            var attributes = memInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
            if(attributes != null && attributes.Length > 0)
                return ((DescriptionAttribute)attributes[0]).Description;
        }

        return enumValue.ToString();
    }
}
