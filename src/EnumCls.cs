/*
 * Enum helpers for any enum type T, converting between names, values and dictionaries that map
 * names to ints.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class EnumCls  {
    /// <summary>
    /// An extension method on int that returns null when no member of T has that value.
    /// </summary>
    public static string GetEnumName<T>(this int status)
    {
        return Enum.GetName(typeof(T), status);
    }

    public static T GetEnumName<T>(string status)
    {
        return (T)Enum.Parse(typeof(T), status);
    }

    public static String[] GetNamesArr<T>()
    {
        return Enum.GetNames(typeof(T));
    }

    public static Dictionary<string, int> getEnumDic<T>()
    {
        Dictionary<string, int> dic = new Dictionary<string, int>();

        Type t = typeof(T);
        List<String> ls = new List<String>(GetNamesArr<T>());
        foreach (string str in ls)
        {
            // The "d" format gives each member's underlying numeric value as decimal text, which
            // is then parsed back to an int.
            String val = Enum.Format(t, Enum.Parse(t, str), "d");//d10进制
            dic.Add(str, int.Parse(val));
        }
        return dic;
    }




    public static  Dictionary<string,int> GetDic<TEnum>()
    {
        Dictionary<string, int> dic = new Dictionary<string, int>();
        foreach (var v in Enum.GetValues(typeof(TEnum)))
        {
            // Unboxes the value through int, so TEnum must have int as its underlying type.
            dic.Add(v.ToString(), (int)v);
        }
        return dic;
    }
}
