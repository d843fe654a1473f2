/*
 * Maps CSV text onto objects by reflection. Each record from a CSVReader becomes a new T whose
 * public fields are set from the cells with matching header names, converted by GetObjForField,
 * and the results are gathered into a dictionary keyed by the record key or into a list. SaveToCSV
 * goes the other way, writing one header line of field names and one line per object.
 * CSVObjMapperExt switches to CSVReaderExt, keeps the last parsed data, and ReSaveToCSV merges
 * edited objects back into that data before saving it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using UnityEngine;




public class CSVObjMapper
{

	/// <summary>
	/// Reader used by every parse method; the subclass replaces it in its constructor.
	/// </summary>
	public CSVReader m_Reader;
	
	public CSVObjMapper ()
		{
			m_Reader = new  CSVReader();
		}

	/// <summary>
	/// Loads through Resources in BOTH mode and keys the results by the record key string; a
	/// missing asset gives an empty dictionary. Cells with no matching public field are ignored,
	/// and fields with no cell keep their default.
	/// </summary>
	public Dictionary<string, T> GetStrDictFromCSV<T>(string csvpath)
    {
        CSVData CsvData = m_Reader.ReadCSV(csvpath);

        Dictionary<string, T> resultDic = new Dictionary<string, T>();

        if (CsvData == null)
        {
            return resultDic;
        }

        foreach(KeyValuePair<string, Dictionary<string, string>> kv in CsvData.m_Column)
        {
            T item = System.Activator.CreateInstance<T>();
            // The runtime type is used, so fields declared on a subclass of T are found too.
            Type itemtype = item.GetType();

            string itemid = kv.Key;
            foreach (KeyValuePair<string, string> skv in kv.Value)
            {
                FieldInfo structField = itemtype.GetField(skv.Key);
                if (structField != null)
                {
                    object val = GetObjForField(structField.FieldType, skv.Value);
                    structField.SetValue(item, val);
                }
            }

            resultDic[itemid] = item;
        }


        return resultDic;
    }

	public Dictionary<float, T> GetFloatDictFromCSV<T>(string csvpath)
    {
        CSVData CsvData = m_Reader.ReadCSV(csvpath);

        Dictionary<float, T> resultDic = new Dictionary<float, T>();

		if(CsvData == null)
		{
			return resultDic;
		}

		foreach(KeyValuePair<string, Dictionary<string, string>> kv in CsvData.m_Column)
		{
            T item = System.Activator.CreateInstance<T>();
            Type itemtype = item.GetType();

            float itemid;
            // A key that doesn't parse becomes 0, so several unparsable keys overwrite one another
            // and the last one wins.
            float.TryParse(kv.Key, out itemid);
			foreach (KeyValuePair<string, string> skv in kv.Value)
            {
				FieldInfo structField = itemtype.GetField(skv.Key);
				if (structField != null)
				{
					object val = GetObjForField(structField.FieldType, skv.Value);
					structField.SetValue(item, val);
				}
            }

            resultDic[itemid] = item;
        }


        return resultDic;
    }

    public Dictionary<int, T> GetIntDictFromCSV<T>(string csvpath)
    {
        CSVData CsvData = m_Reader.ReadCSV(csvpath);

        Dictionary<int, T> resultDic = new Dictionary<int, T>();

		if(CsvData == null)
		{
			return resultDic;
		}

		int itemid;
		foreach(KeyValuePair<string, Dictionary<string, string>> kv in CsvData.m_Column)
		{
            T item = System.Activator.CreateInstance<T>();
            Type itemtype = item.GetType();

			// As in the float version, failed parses give key 0, and a later record with the same
			// key replaces an earlier one.
			int.TryParse(kv.Key, out itemid);
			foreach (KeyValuePair<string, string> skv in kv.Value)
			{
				FieldInfo structField = itemtype.GetField(skv.Key);
				if (structField != null)
				{
					object val = GetObjForField(structField.FieldType, skv.Value);
					structField.SetValue(item, val);
				}
			}
	
			resultDic[itemid] = item;
		}


		return resultDic;
    }

    public Dictionary<int, T> GetIntDictFromCSVString<T>(string fullString)
    {
        // COLUMN mode builds only the per-line records; with the base reader each record is keyed
        // by its line's first cell.
        CSVData CsvData = m_Reader.ReadCSVByString(fullString, CSVReader.ReadType.COLUMN);

        Dictionary<int, T> resultDic = new Dictionary<int, T>();

        int itemid;
        foreach (KeyValuePair<string, Dictionary<string, string>> kv in CsvData.m_Column)
        {
            T item = System.Activator.CreateInstance<T>();
            Type itemtype = item.GetType();

            int.TryParse(kv.Key, out itemid);
            foreach (KeyValuePair<string, string> skv in kv.Value)
            {
                FieldInfo structField = itemtype.GetField(skv.Key);
                if (structField != null)
                {
                    object val = GetObjForField(structField.FieldType, skv.Value);
                    structField.SetValue(item, val);
                }
            }

            resultDic[itemid] = item;
        }

        return resultDic;
    }

    public List<T> GetListFromCSVstring<T>(string fullString)
    {
        // The record key is not used, and items are added in m_Column's enumeration order.
        CSVData CsvData = m_Reader.ReadCSVByString(fullString, CSVReader.ReadType.COLUMN);

        List<T> resultlist = new List<T>();

        foreach (KeyValuePair<string, Dictionary<string, string>> kv in CsvData.m_Column)
        {
            T item = System.Activator.CreateInstance<T>();
            Type itemtype = item.GetType();

            foreach (KeyValuePair<string, string> skv in kv.Value)
            {
                FieldInfo structField = itemtype.GetField(skv.Key);
                if (structField != null)
                {
                    object val = GetObjForField(structField.FieldType, skv.Value);
                    structField.SetValue(item, val);
                }
            }

            resultlist.Add(item);
        }

        return resultlist;
    }

	/// <summary>
	/// Converts one cell string to a value of the field type. int, float and bool fall back to 0 or
	/// false when parsing fails, lists and Vector3 split on ';', and any type not listed returns
	/// null.
	/// </summary>
	protected object GetObjForField(Type type, string valuestring)
	{
		if (type == typeof(int))
		{
			int intValue = 0;
			int.TryParse(valuestring, out intValue);
			return intValue;
		}

		if (type == typeof(string))
		{
			return valuestring;
		}

		if (type == typeof(float))
        {
			float valueLocal = 0.0f;
			// float.TryParse without a culture argument reads the current culture's number format.
			float.TryParse(valuestring, out valueLocal);
			return valueLocal;
        }

		if (type == typeof(List<int>))
		{
			string[] valuesList = GetStringList(valuestring);
			List<int> tmpList = new List<int>();
			for(int a = 0, max = valuesList.Length; a < max; a++)
			{
				int value = 0;
				// Entries that don't parse are dropped, e.g. "1;x;3" gives [1, 3]; an empty cell
				// gives an empty list.
				if(int.TryParse(valuesList[a], out value))
				{
					tmpList.Add(value);
				}
			}

			return tmpList;
		}

		if (type == typeof(List<string>))
		{
			string[] valuesList = GetStringList(valuestring);
			List<string> tmpList = new List<string>();

			// Entries are kept as they are, so an empty cell gives a list holding one empty
			// string.
			for(int a = 0, max = valuesList.Length; a < max; a++)
			{
				tmpList.Add(valuesList[a]);
			}

			return tmpList;
		}

		if (type == typeof(List<float>))
		{
			string[] valuesList = GetStringList(valuestring);
			List<float> tmpList = new List<float>();
			for(int a = 0, max = valuesList.Length; a < max; a++)
			{
				float value = 0;
				if(float.TryParse(valuesList[a], out value))
				{
					tmpList.Add(value);
				}
			}
			
			return tmpList;
		}

		if (type == typeof(Vector3))
		{
			string[] valuesList = GetStringList(valuestring);
			Vector3 vec = Vector3.zero;
			// Components fill x, y and z in order, and an unparsable one stays 0; a fourth entry
			// ends the method, e.g. "1;2" gives (1, 2, 0) and "1;2;3;4" gives (1, 2, 3).
			for(int a = 0; a < valuesList.Length; a++)
			{
				float value = 0;
				switch (a)
				{
					case 0:
						if(float.TryParse(valuesList[a], out value))
						{
							vec.x = value;
						}
						break;
                    case 1:
                        if(float.TryParse(valuesList[a], out value))
                        {
                            vec.y = value;
                        }
                        break;
                    case 2:
                        if(float.TryParse(valuesList[a], out value))
                        {
                            vec.z = value;
                        }
                        break;
                    default:
                        return vec;
				}
			}

			return vec;
		}

		if (type.IsEnum)
        {
			// An empty cell gives the first entry of Enum.GetValues; a name the enum doesn't
			// define makes Enum.Parse throw.
			if(string.IsNullOrEmpty(valuestring))
			{
				return Enum.GetValues(type).GetValue(0);
			}
            return Enum.Parse(type, valuestring);
        }

		if (type == typeof(bool))
		{
			bool value;
			// bool.TryParse accepts "true" or "false" in any letter case; anything else leaves
			// false.
			bool.TryParse(valuestring, out value);
			return value;
		}


        return null;
	}

    /// <summary>
    /// Turns a field value back into cell text for ReSaveToCSV: null becomes an empty string, and
    /// anything else uses ToString.
    /// </summary>
    protected string ObjToCSVString(object obj)
    {
        if (obj == null)
        {
            return string.Empty;
        }
        else
        {
            return obj.ToString();
        }
    }

	/// <summary>
	/// Splits on ';', so "" gives one empty element and "a;;b" gives three.
	/// </summary>
	private string[] GetStringList(string tmpvalue)
	{
		char[] split = {';'};
		return tmpvalue.Split(split);
	}


	/// <summary>
	/// Reads a public field of this mapper by name; T is not used. An unknown name makes GetField
	/// return null, so GetValue throws.
	/// </summary>
	public object GetAttribute<T>(string attrivutename)
    {
        Type tv = GetType();
		if (tv != null)
        {
			return tv.GetField(attrivutename).GetValue(this);
        }
        return null;
    }

    public void SetAttribute(string attrivutename, object mvalue)
    {
        Type tv = GetType();
		if (tv != null)
        {
			FieldInfo field = tv.GetField(attrivutename);
			object oldValue = field.GetValue(this);
			// != on object compares references, so a boxed value type is written even when it
			// equals the old value.
			if(oldValue != mvalue)
			{
				field.SetValue(this, mvalue);
			}
        }
    }
    /// <summary>
    /// Writes the whole dictionary as CSV text. The header comes from the first item's public field
    /// names, and each item's values follow in the same field order. All text is built in memory
    /// and written in one call, so an empty dictionary writes an empty file.
    /// </summary>
    public void SaveToCSV<T>(Dictionary<int, T> saveList, string savePath)
    {
        using TextWriter w = new StreamWriter(savePath, false);
        string text = "";
        FieldInfo[] fields = SaveFirstRow<T>(w, saveList, ref text);
        SaveAllItems<T>(w, saveList, fields, ref text);
        w.Write(text);
        w.Close();
    }

    void SaveAllItems<T>(TextWriter w, Dictionary<int, T> saveList, FieldInfo[] fields, ref string text)
    {
        int count = 0;
        foreach (var item in saveList.Values)
        {
            string line = "";
            for (int i = 0; i < fields.Length; i++)
            {
                object value = fields[i].GetValue(item);
                line += GetOneFieldValue(value);
                if (i < fields.Length - 1)
                {
                    line += ",";
                }
            }

            // Lines are separated by "\r" with none after the last, so three items produce two
            // separators.
            text += line + (count < saveList.Values.Count - 1 ? "\r" : "");
            count++;
        }
    }

    /// <summary>
    /// Reverses GetObjForField for the types it reads. Lists and Vector3 are joined with ';' so
    /// they can be split again; null and types not listed become empty cells.
    /// </summary>
    string GetOneFieldValue(object obj)
    {
        if (obj == null)
            return "";
        Type type = obj.GetType();
        if (type == typeof(int))
        {
            return obj.ToString();
        }

        if (type == typeof(string))
        {
            return (string)obj;
        }

        if (type == typeof(float))
        {
            return obj.ToString();
        }

        if (type == typeof(List<int>))
        {
            List<int> value = (List<int>)obj;
            string result = "";
            for (int i = 0; i < value.Count; i++)
            {
                result += value[i];
                if (i < value.Count - 1)
                {
                    result += ";";
                }
            }
            return result;
        }

        if (type == typeof(List<string>))
        {
            List<string> value = (List<string>)obj;
            string result = "";
            for (int i = 0; i < value.Count; i++)
            {
                result += value[i];
                if (i < value.Count - 1)
                {
                    result += ";";
                }
            }
            return result;
        }

        if (type == typeof(List<float>))
        {
            List<float> value = (List<float>)obj;
            string result = "";
            for (int i = 0; i < value.Count; i++)
            {
                result += value[i];
                if (i < value.Count - 1)
                {
                    result += ";";
                }
            }
            return result;
        }

        if (type == typeof(Color))
        {
            return obj.ToString();
        }

        if (type == typeof(Vector3))
        {
            Vector3 vector = (Vector3)obj;
            return vector.x + ";" + vector.y + ";" + vector.z;
        }

        if (type.IsEnum)
        {
            return obj.ToString();
        }

         if (type == typeof(bool))
        {
             return obj.ToString();
        }

        return "";
    }

    /// <summary>
    /// Only the first item is read. Its runtime type's public fields set the column order for every
    /// item, and null is returned for an empty dictionary.
    /// </summary>
    FieldInfo[] SaveFirstRow<T>(TextWriter w, Dictionary<int, T> saveList, ref string text)
    {
        FieldInfo[] fields = null;
        foreach (var item in saveList.Values)
        {
            fields = item.GetType().GetFields();
            string firstLine = "";

            for (int i = 0; i < fields.Length; i++)
            {
                firstLine += fields[i].Name;
                if (i < fields.Length - 1)
                {
                    firstLine += ",";
                }
            }

            text += firstLine + "\r";
            break;
        }
        return fields;
    }
}

/// <summary>
/// Uses CSVReaderExt, so records are keyed by the second cell, and stores the parsed data for
/// ReSaveToCSV.
/// </summary>
public class CSVObjMapperExt : CSVObjMapper
{
    /// <summary>
    /// Last data parsed by GetIntDictFromCSVString or GetListFromCSVstring; ReSaveToCSV does
    /// nothing while it is null.
    /// </summary>
    CSVDataExt data;
    public CSVObjMapperExt() : base()
    {
        m_Reader = new CSVReaderExt();
    }

    /// <summary>
    /// Declared with new, so a call through a CSVObjMapper reference runs the base method instead.
    /// Records whose key is not an integer are skipped rather than mapped to key 0.
    /// </summary>
    public new Dictionary<int, T> GetIntDictFromCSVString<T>(string fullString)
    {
        data = (m_Reader as CSVReaderExt).ReadCSVByString(fullString, CSVReader.ReadType.COLUMN) as CSVDataExt;
        Dictionary<int, T> resultDic = new Dictionary<int, T>();
        int itemid;
        foreach (KeyValuePair<string, Dictionary<string, string>> kv in data.m_Column)
        {
            T item = System.Activator.CreateInstance<T>();
            Type itemtype = item.GetType();
            if (int.TryParse(kv.Key, out itemid))
            {
                int.TryParse(kv.Key, out itemid);
                foreach (KeyValuePair<string, string> skv in kv.Value)
                {
                    FieldInfo structField = itemtype.GetField(skv.Key);
                    if (structField != null)
                    {
                        object val = GetObjForField(structField.FieldType, skv.Value);
                        structField.SetValue(item, val);
                    }
                }
                resultDic[itemid] = item;
            }
        }

        return resultDic;
    }

    public new List<T> GetListFromCSVstring<T>(string fullString)
    {
        data = (m_Reader as CSVReaderExt).ReadCSVByString(fullString, CSVReader.ReadType.COLUMN) as CSVDataExt;

        List<T> resultlist = new List<T>();

        foreach (KeyValuePair<string, Dictionary<string, string>> kv in data.m_Column)
        {
            // Records with keys starting with '_' are skipped here, but ReSaveToCSV copies them
            // back unchanged.
            if (!kv.Key.StartsWith("_"))
            {
                T item = System.Activator.CreateInstance<T>();
                Type itemtype = item.GetType();

                foreach (KeyValuePair<string, string> skv in kv.Value)
                {
                    FieldInfo structField = itemtype.GetField(skv.Key);
                    if (structField != null)
                    {
                        object val = GetObjForField(structField.FieldType, skv.Value);
                        structField.SetValue(item, val);
                    }
                }

                resultlist.Add(item);
            }
        }

        return resultlist;
    }

    /// <summary>
    /// Merges saveList into the stored data and saves it. Records with '_' keys stay as they were,
    /// and integer-keyed records found in saveList get their cells refreshed from matching fields.
    /// Records missing from saveList or with other keys are dropped, and items not yet in the file
    /// are appended. E.g. stored keys _a, 1 and 2 with saveList {1, 3} give _a, 1 (updated) and 3
    /// (new).
    /// </summary>
    public void ReSaveToCSV<T>(Dictionary<int, T> saveList, string savePath)
    {
        if (data == null)
            return;
        // A copy, so entries can be removed as they are matched; whatever is left afterwards is
        // the set of new items.
        Dictionary<int, T> dic = new Dictionary<int, T>(saveList);
        Dictionary<string, Dictionary<string, string>> col = new Dictionary<string, Dictionary<string, string>>();
        foreach (var info in data.m_Column)
        {
            if (info.Key.StartsWith("_"))
            {
                col.Add(info.Key, info.Value);
                continue;
            }

            int index;
            if (!int.TryParse(info.Key, out index))
                continue;

            T t;
            if (!saveList.TryGetValue(index, out t))
                continue;

            Dictionary<string, string> dicCell = new Dictionary<string, string>();
            foreach (var cell in info.Value)
            {
                FieldInfo structField = t.GetType().GetField(cell.Key);
                // A cell with no matching field keeps its stored text, so columns the type doesn't
                // have survive the save.
                dicCell[cell.Key] = structField == null ? cell.Value : ObjToCSVString(structField.GetValue(t));
            }
            dic.Remove(index);
            col.Add(info.Key, dicCell);
        }
        foreach (var value in dic)
        {
            Dictionary<string, string> dicCell = new Dictionary<string, string>();
            // New items get one cell per header name, left empty where the type lacks that field.
            for (int i = 0; i < data.rowName.Length; i++)
            {
                string tmpName = data.rowName[i];
                var structField = value.Value.GetType().GetField(tmpName);
                dicCell[tmpName] = structField == null ? "" : ObjToCSVString(structField.GetValue(value.Value));
            }
            col.Add(value.Key.ToString(), dicCell);
        }
        // Replaces the records in place, so data reflects this save for any later ReSaveToCSV.
        data.m_Column = col;
        data.Save(savePath);
    }

}
