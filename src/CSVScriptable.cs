/*
 * ScriptableObject holding parsed CSV rows of type T. Export parses CSV text into the row array
 * and records the table name. Refresh rebuilds the id dictionary from the serialized array, which
 * must happen after loading because Unity does not serialize Dictionary fields.
 */
using System.Collections.Generic;

using UnityEngine;

public class CSVScriptable<T> : ScriptableObject ,ICsvDBExport where T : ExternalMembers
{
    public T[] array;
    public Dictionary<int, T> dic;
    public string csv_name;

    public virtual void Export(string _name,  string tex)
    {
        // This local shadows the dic field, so Export leaves the field untouched and Refresh is
        // still needed to fill it.
        Dictionary<int, T> dic = new Dictionary<int, T>();

        var mapper = new CSVObjMapperExt();
        dic = mapper.GetIntDictFromCSVString<T>(tex);
        array = new T[dic.Count];
        dic.Values.CopyTo(array, 0);
        csv_name = _name;
    }


    public virtual void Refresh()
    {

        dic = new Dictionary<int, T>();
        foreach (var item in array)
        {
            // Rows with a duplicate id keep the last one.
            dic[item.id] = item;
        }
    }

    public virtual string GetCsvName()
    {
        return csv_name;
    }
}
