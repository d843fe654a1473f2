/*
 * Base CSV parsing. CSVReader takes the first line as the header and builds a CSVData holding
 * per-line records, per-header dictionaries or both, depending on ReadType. Records are keyed by
 * each line's first cell and map header name to cell text. ExternalMembers is the base of the
 * config row classes and gives them id and index fields plus helpers to split strings and log
 * field values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;
public class CSVData
{
	public string m_Path = "";
	public Dictionary<string, Dictionary<string, string>> m_Row = new Dictionary<string, Dictionary<string, string>>();
	public Dictionary<string, Dictionary<string, string>> m_Column = new Dictionary<string, Dictionary<string, string>>();

	/// <summary>
	/// Stores the given dictionaries without copying them; the readers pass the per-header result
	/// as row and the per-line records as column.
	/// </summary>
	public CSVData(Dictionary<string, Dictionary<string, string>> row, Dictionary<string, Dictionary<string, string>> column)
	{
		m_Row = row;
		m_Column = column;
	}
}

public class CSVReader
{
	/// <summary>
	/// The readers test these values with a bit mask; see ReadCSVByString.
	/// </summary>
	public enum ReadType
	{
		COLUMN,
		ROW,
		BOTH,
	}

	/// <summary>
	/// Splits lines on "\r", "\n" or "\r\n", skipping blank ones, and cells on ','. Quoted commas are
	/// not handled.
	/// </summary>
	public virtual CSVData ReadCSVByString(string fullString, ReadType readDir = ReadType.BOTH)
	{

		string[] splitArray = {"\r\n", "\r", "\n"};
		string[] stringArray = fullString.Split(splitArray,System.StringSplitOptions.RemoveEmptyEntries);
		string[][] array = new string[stringArray.Length][];

        for (int i = 0; i < stringArray.Length; i++)
        {
            array[i] = stringArray[i].Split(',');
        }

		Dictionary<string, Dictionary<string, string>> row, column;
		row = new Dictionary<string, Dictionary<string, string>>();
		column = new Dictionary<string, Dictionary<string, string>>();
		// (readDir & ROW) != ROW holds for COLUMN (0 & 1 = 0) and BOTH (2 & 1 = 0) but not for ROW
		// (1), so per-line records are built unless only ROW is asked for.
		if((readDir & ReadType.ROW) != ReadType.ROW)
		{
	        for (int i = 1; i < array.Length; i++)
	        {
	            Dictionary<string, string> cell = new Dictionary<string, string>();
	            for (int j = 0; j < array[i].Length; j++)
	            {
	                // Cells are matched to header names by position; a line longer than the header
	                // throws IndexOutOfRangeException.
	                cell[array[0][j]] = array[i][j];
	            }
	            row[array[i][0]] = cell;
	        }   			
		}

		// Built for ROW and BOTH; cells missing on short lines are skipped.
		if(readDir != ReadType.COLUMN && array.Length > 0)
    	{   			
	        for (int i = 0; i < array[0].Length; i++)
	        {
	            Dictionary<string, string> cell = new Dictionary<string, string>();
	            for (int j = 1; j < array.Length; j++)
	            {
	                if (i < array[j].Length)
	                    cell[array[j][0]] = array[j][i];
	            }
	            column[array[0][i]] = cell;
	        }
		}

		// The argument order puts the per-header dictionaries into m_Row and the per-line records
		// into m_Column.
		return new CSVData(column, row);
	}

	/// <summary>
	/// Parses in BOTH mode; returns null when no TextAsset exists at that Resources path.
	/// </summary>
	public CSVData ReadCSV(string path)
	{
		TextAsset csvFile = Resources.Load(path) as TextAsset;
		if (csvFile != null)
		{
			string fullString = csvFile.text;
			return ReadCSVByString(fullString, ReadType.BOTH);
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Both single-key lookups return null when the key is absent, since TryGetValue leaves the out
	/// value at its default.
	/// </summary>
	public Dictionary<string, string> GetByRow(CSVData data, string key)
	{
		Dictionary<string, string> retCell;
		data.m_Row.TryGetValue(key, out retCell);
		return retCell;
	}
	public Dictionary<string, string> GetByColumn(CSVData data, string key)
	{
		Dictionary<string, string> retCell;
		data.m_Column.TryGetValue(key, out retCell);
		return retCell;
	}

	/// <summary>
	/// Looks up keyRow in m_Row, then keycolumn in that entry, and returns null if either is
	/// missing; with CSVReader data this means a header name first and a record key second.
	/// </summary>
	public string GetByDoubleKey(CSVData data, string keyRow, string keycolumn)
	{
		Dictionary<string, string> retCell = null;
        string s = null;
		data.m_Row.TryGetValue(keyRow, out retCell);
        if (retCell != null)
        {
            retCell.TryGetValue(keycolumn, out s);
        }
        return s;
	}
}

public class ExternalMembers
{
    public int id;
    public int index;
    /// <summary>
    /// Splits every string on c and keeps one array per input string, in order.
    /// </summary>
    public List<string[]> Cutting(List<string> list, char c)
    {
        List<string[]> array = new List<string[]>();
        foreach (string s in list)
        {
            array.Add(s.Split(c));
        }
        return array;
    }
    /// <summary>
    /// Logs each public field and property of the runtime type by name and value, writing "null"
    /// for null; other member kinds are passed over.
    /// </summary>
    public void Print()
    {
        Debug.Log(@"-------------------------------------------------------");
        foreach (MemberInfo member in GetType().GetMembers())
        {
            switch (member.MemberType)
            {
                //FieldInfo object.
                case MemberTypes.Field:
                    object value1 = GetType().GetField(member.Name).GetValue(this);
                    if (value1 == null)
                    {
                        value1 = "null";
                    }
                    Debug.Log(member.Name + " = " + value1);
                    break;

                //PropertyInfo object.
                case MemberTypes.Property:
                    object value2 = GetType().GetProperty(member.Name).GetValue(this, null);
                    if (value2 == null)
                    {
                        value2 = "null";
                    }
                    Debug.Log(member.Name + " = " + value2);
                    break;

                case MemberTypes.Constructor:
                    break;

                case MemberTypes.Event:
                    break;

                case MemberTypes.TypeInfo:
                    break;

                case MemberTypes.Method:
                    break;

                case MemberTypes.Custom:
                    break;

                case MemberTypes.NestedType:
                    break;

                case MemberTypes.All:
                    break;

                default:
                    {
                        throw new Exception("Invalid value for MemberTypes");
                    }
            }
        }
    }
}
