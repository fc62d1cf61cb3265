using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// String helpers for the data and save formats. Every split of an empty string gives an empty
/// list, and numbers are parsed as int or float, so a bad number throws to the caller. Floats are
/// read with a '.' whatever the device's culture, as the data files and saves write them.
/// </summary>
public class MyStrFunc
{
    public static List<string> GetSplitStringByChar(string s, char c)
    {
        List<string> result = new List<string>();
        if (string.IsNullOrEmpty(s))
        {
            return result;
        }
        result.AddRange(s.Split(c));
        return result;
    }

    public static List<int> GetSplitIntByChar(string s, char c)
    {
        return GetSplitStringByChar(s, c).ConvertAll(int.Parse);
    }

    public static List<float> GetSplitFloatByChar(string s, char c)
    {
        return GetSplitStringByChar(s, c).ConvertAll(v => float.Parse(v, CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Comma-separated fields. A field in double quotes may hold commas, and a doubled quote inside
    /// it stands for one quote.
    /// </summary>
    public static List<string> GetSplitStrByCSVFormat(string s)
    {
        List<string> result = new List<string>();
        if (string.IsNullOrEmpty(s))
        {
            return result;
        }
        string field = "";
        bool inQuotes = false;
        for (int i = 1; i <= s.Length; i++)
        {
            char c = s[i - 1];
            if (inQuotes)
            {
                if (c == '"' && i < s.Length && s[i] == '"')
                {
                    field += '"';
                    i++;
                }
                else if (c == '"')
                {
                    inQuotes = false;
                }
                else
                {
                    field += c;
                }
            }
            else if (c == '"')
            {
                inQuotes = true;
            }
            else if (c == ',')
            {
                result.Add(field);
                field = "";
            }
            else
            {
                field += c;
            }
        }
        result.Add(field);
        return result;
    }

    /// <summary>
    /// Ids split by sep, where "a~b" stands for every id from a to b: "1~3#7" gives 1,2,3,7.
    /// </summary>
    public static List<int> GetSplitIntByRangeFormat(string s, char sep, char range)
    {
        List<int> result = new List<int>();
        foreach (string part in GetSplitStringByChar(s, sep))
        {
            List<int> ends = GetSplitIntByChar(part, range);
            for (int i = ends[0]; i <= ends[ends.Count - 1]; i++)
            {
                result.Add(i);
            }
        }
        return result;
    }

    /// <summary>
    /// "1&amp;2|3" split by '|' then '&amp;' gives [[1,2],[3]].
    /// </summary>
    public static List<List<int>> Get2DSplitIntListBy2Char(string s, char outer, char inner)
    {
        return GetSplitStringByChar(s, outer).ConvertAll(part => GetSplitIntByChar(part, inner));
    }

    /// <summary>
    /// "1#5,2#3" split by ',' then '#' gives (1,5),(2,3).
    /// </summary>
    public static List<Vector2Int> GetSplitVector2IntListBy2Char(string s, char outer, char inner)
    {
        return GetSplitStringByChar(s, outer).ConvertAll(part =>
        {
            List<int> xy = GetSplitIntByChar(part, inner);
            return new Vector2Int(xy[0], xy[1]);
        });
    }

    public static List<List<Vector2Int>> Get2DSplitVector2IntListBy3Char(string s, char c1, char c2, char c3)
    {
        return GetSplitStringByChar(s, c1).ConvertAll(part => GetSplitVector2IntListBy2Char(part, c2, c3));
    }

    /// <summary>
    /// position is 1-based, as the story knot strings count large parts from 1; a shorter string is
    /// padded with 'f' first.
    /// </summary>
    public static string ChangeStrChar(string s, int position, char c)
    {
        char[] chars = s.PadRight(position, 'f').ToCharArray();
        chars[position - 1] = c;
        return new string(chars);
    }

    /// <summary>
    /// Hours, minutes and seconds, e.g. 3725 gives "1:02:05".
    /// </summary>
    public static string GetPlayTimeByFloat(float seconds)
    {
        int total = Mathf.FloorToInt(seconds);
        return (total / 3600) + ":" + (total / 60 % 60).ToString("00") + ":" + (total % 60).ToString("00");
    }

    /// <summary>
    /// Minutes, seconds and hundredths, e.g. 65.5 gives "01:05.50".
    /// </summary>
    public static string GetRecordTimeByFloat(float seconds)
    {
        int hundredths = Mathf.FloorToInt(seconds * 100);
        return (hundredths / 6000).ToString("00") + ":" + (hundredths / 100 % 60).ToString("00") + "." + (hundredths % 100).ToString("00");
    }

    /// <summary>
    /// Breaks a line after every charsPerLine characters; a line break in the text starts the count
    /// again.
    /// </summary>
    public static string turnToLines(string s, int charsPerLine)
    {
        string result = "";
        int count = 0;
        foreach (char c in s)
        {
            if (c == '\n')
            {
                count = 0;
            }
            else if (count == charsPerLine)
            {
                result += "\n";
                count = 1;
            }
            else
            {
                count++;
            }
            result += c;
        }
        return result;
    }

    public static string IntListString(List<int> l)
    {
        return string.Join(",", l);
    }

    public static string FloatListString(List<float> l)
    {
        return string.Join(",", l);
    }

    public static string StringListString(List<string> l)
    {
        return string.Join(",", l);
    }

    public static string ListIntCombineStr(List<int> l)
    {
        return string.Join("#", l);
    }

    /// <summary>
    /// Seconds between the taps of one 4/4 bar: four beats of 0.25 s, some split into halves.
    /// </summary>
    public static List<float> getTempoList_4_4()
    {
        return GetTempoList(4);
    }

    /// <summary>
    /// The same for a 3/4 bar.
    /// </summary>
    public static List<float> getTempoList_3_4()
    {
        return GetTempoList(3);
    }

    static List<float> GetTempoList(int beats)
    {
        List<float> result = new List<float>();
        for (int i = 1; i <= beats; i++)
        {
            if (i > 1 && Random.Range(0, 3) == 0)
            {
                result.Add(0.125f);
                result.Add(0.125f);
            }
            else
            {
                result.Add(0.25f);
            }
        }
        return result;
    }
}
