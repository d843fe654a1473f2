/*
 * Parses CSV text into records keyed by each line's second cell. It also keeps the raw lines, the
 * header and the read mode in a CSVDataExt so the table can be saved again. Lines that are empty
 * or hold no comma are dropped, and the remaining lines are packed to the front of the array.
 */
using System.Collections.Generic;

public class CSVReaderExt : CSVReader
{
    public override CSVData ReadCSVByString(string fullString, ReadType readDir = ReadType.BOTH)
    {
        string[] splitArray = { "\r\n", "\r", "\n" };
        string[] stringArray = fullString.Split(splitArray, System.StringSplitOptions.None);
        string[][] array = new string[stringArray.Length][];

        int index = 0;
        for (int i = 0; i < stringArray.Length; i++)
        {
            if (!string.IsNullOrEmpty(stringArray[i]))
            {
                string[] tempArray = stringArray[i].Split(',');
                if (tempArray.Length != 1)
                {
                    array[index] = tempArray;
                    index++;
                }
            }
        }
        string[][] newArray = new string[index][];
        // Trims the array to the kept lines: e.g. 5 input lines with 2 dropped leave a 3-element
        // array.
        System.Array.ConstrainedCopy(array, 0, newArray, 0, index);
        array = newArray;

        Dictionary<string, Dictionary<string, string>> row, column;
        row = new Dictionary<string, Dictionary<string, string>>();
        column = new Dictionary<string, Dictionary<string, string>>();
        // _c = 1 picks the second cell as the record key: header "note,id,name" and line
        // "x,7,song" give key "7" mapped to {note:x, id:7, name:song}.
        int _c = 1;
        string[] columNames = new string[array.Length];
        if ((readDir & ReadType.ROW) != ReadType.ROW)
        {
            for (int i = 1; i < array.Length; i++)
            {
                Dictionary<string, string> cell = new Dictionary<string, string>();
                for (int j = 0; j < array[i].Length; j++)
                {
                    // A line with more cells than the header throws on array[0][j]; the error is
                    // logged with the line and cell index, and the remaining cells are still read.
                    try
                    {
                        cell[array[0][j]] = array[i][j];
                    }
                    catch (System.Exception e)
                    {
                        UnityEngine.Debug.LogError(array[i].Length);
                        UnityEngine.Debug.LogError(string.Format("第{0}行 第{1}列数据有错误 {2}", i, j, e.Message));
                    }
                }
                // A line with fewer than two cells can't supply a key and is left out without a
                // log entry.
                try
                {
                    row[array[i][_c]] = cell;
                    columNames[i] = array[i][_c];
                }
                catch (System.Exception)
                {

                }
            }
        }

        string[] rowNames = array[0];
        // The per-header dictionaries use the third cell (_r = 2) as inner key, and lines too
        // short for either index are skipped.
        int _r = 2;
        if (readDir != ReadType.COLUMN)
        {
            for (int i = 0; i < array[0].Length; i++)
            {
                Dictionary<string, string> cell = new Dictionary<string, string>();
                for (int j = 1; j < array.Length; j++)
                {
                    if (array[j].Length > _r && array[j].Length > i)
                        cell[array[j][_r]] = array[j][i];
                }
                if(!string.IsNullOrEmpty(array[0][i]))
                {
                    column[array[0][i]] = cell;
                }
            }
        }

        // The per-line records go in as the base class's column argument, so m_Column holds them
        // keyed by the second cell.
        return new CSVDataExt(column, row)
        {
            columnName = columNames,
            rowName = rowNames,
            readType = readDir,
            rawArray = array
        };
    }

}
