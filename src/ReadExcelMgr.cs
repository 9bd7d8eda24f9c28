using System.Collections.Generic;
using UnityEngine;


public class ReadExcelMgr
{
    public static void ReadExcel(string name, List<Dictionary<string, object>> tableList)
    {
        // Resources.Load returns null when the asset is missing, so the next line then throws
        // NullReferenceException.
        TextAsset ta = Resources.Load("table/" + name) as TextAsset;
        string txt = ta.text;
        string[] temArray = txt.Split('\n');
        List<string> typeList = new List<string>();
        List<string> keyList = new List<string>();
        for (int i = 0; i < temArray.Length; i++)
        {
            string strLine = temArray[i];
            // Empty lines, such as the one after a trailing newline, are skipped, but i still
            // counts them. The key and type rows must therefore be the first two lines.
            if (strLine.Length > 0)
            {
                Dictionary<string, object> dics = new Dictionary<string, object>();

                string[] strs = strLine.Split('\t');
                for (int j = 0; j < strs.Length; j++)
                {
                    // Strips the '\r' left over from CRLF line endings.
                    string value = strs[j].Replace("\r", "").Replace("\n", "");

                    if (i == 0)
                    {
                        keyList.Add(value);
                    }
                    else if (i == 1)
                    {
                        typeList.Add(value);
                    }
                    else
                    {
                        // A data row with more cells than the type row throws
                        // ArgumentOutOfRangeException here.
                        string typeName = typeList[j];
                        string keyName = keyList[j];

                        // For example, keys "id\tname", types "int\tstring" and row "3\tcar" give
                        // {id: 3, name: "car"}. A float is parsed with the invariant culture, so
                        // "1.5" works under any locale. An "arr" cell "a,b" becomes a string[] of
                        // two. Any other type name drops that cell.
                        if (typeName.Equals("int"))
                        {
                            int t = int.Parse(value);
                            // Dictionary.Add throws if two header columns share a name.
                            dics.Add(keyName, t);
                        }
                        else if (typeName.Equals("string"))
                        {
                            dics.Add(keyName, value);
                        }
                        else if (typeName.Equals("float"))
                        {
                            float m = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                            dics.Add(keyName, m);
                        }
                        else if (typeName.Equals("arr"))
                        {
                            string[] strArr = value.Split(',');
                            dics.Add(keyName, strArr);
                        }
                    }
                }
                // The key and type rows fill keyList and typeList only and produce no row in
                // tableList.
                if (i > 1)
                {
                    tableList.Add(dics);
                }
            }
        }
    }
}
