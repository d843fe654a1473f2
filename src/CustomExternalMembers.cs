/*
 * Base helper class. Cutting splits a list of strings on a character. Print uses reflection to log
 * every public field and property of the runtime type with its value, so a subclass gets its own
 * members printed.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Reflection;
public class CustomExternalMembers {
    /// <summary>
    /// Each string becomes one array. A string without c gives a single-element array, and an empty
    /// input list gives an empty result.
    /// </summary>
    public List<string[]> Cutting(List<string> list,char c)
    {
        List<string[]> resultList = new List<string[]>();
        foreach (string str in list)
        {
            string[] strs = str.Split(c);
            resultList.Add(strs);
        }
        return resultList;
    }
    public void Print()
    {
        Debug.Log("-------------------------------------------------------");
        // GetMembers returns only public members, inherited ones included. Methods, constructors
        // and events are skipped, and a null value is printed as "null".
        foreach (MemberInfo m in this.GetType().GetMembers())
        {
            switch (m.MemberType)
            {
                case MemberTypes.Constructor:
                case MemberTypes.Event:
                case MemberTypes.Method:
                case MemberTypes.TypeInfo:
                case MemberTypes.Custom:
                case MemberTypes.NestedType:
                case MemberTypes.All:
                    break;
                case MemberTypes.Field:
                    object valuef = (this.GetType().GetField(m.Name).GetValue(this));
                    if (valuef == null)
                    {
                        valuef = "null";
                    }
                    Debug.Log(m.Name + " = " + valuef); break;
                case MemberTypes.Property:
                    //属性
                    object value = this.GetType().GetProperty(m.Name).GetValue(this, null);
                    if (value == null)
                    {
                        value = "null";
                    }
                    Debug.Log(m.Name + " = " + value); break;
                default: throw new Exception("Invalid value for MemberTypes");
            }
        }     
    }
}
