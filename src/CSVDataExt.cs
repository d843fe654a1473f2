/*
 * Extends the parsed CSV data with the raw lines, the header and the read mode so the table can be
 * written back out. Save rebuilds the text from the header line plus one line per record in
 * m_Column, with each record's cells in header order, and writes it only when running in the
 * editor.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class CSVDataExt : CSVData
{
    public string[] columnName;
    public string[] rowName;
    public string[][] rawArray;
    public CSVReader.ReadType readType;
    
    public CSVDataExt(Dictionary<string, Dictionary<string, string>> row, Dictionary<string, Dictionary<string, string>> column) : base(row, column)
    {
    }

    public void Save(string savePath)
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine(string.Join(",", rawArray[0]));
        // ReadType is COLUMN=0, ROW=1, BOTH=2, so this bit test is true for COLUMN and BOTH and
        // records are written unless the data was read as ROW only.
        if ((readType & CSVReader.ReadType.ROW) != CSVReader.ReadType.ROW)//column exsit
        {
            foreach (var kv in m_Column)
            {
                if (string.IsNullOrEmpty(kv.Key))
                    continue;

                Dictionary<string, string> column = kv.Value;
                List<string> cells = new List<string>();
                for (int j = 0; j < rowName.Length; j++)
                {
                    string value;
                    // A header with no matching cell is skipped rather than left blank, so later
                    // cells on that line move one place left.
                    if (column.TryGetValue(rowName[j], out value))
                    {
                        cells.Add(value);
                    }
                }
                sb.AppendLine(string.Join(",", cells.ToArray()));
            }   
        }
        if (Application.isEditor)
        {
            using (var sw = new System.IO.StreamWriter("./" + savePath, false, Encoding.UTF8))
            {
                sw.Write(sb.ToString());
                sw.Flush();
                sw.Close();
            }
        }

    }
}
