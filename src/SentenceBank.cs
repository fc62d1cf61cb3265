/*
 * Loads a text language pack into a static table that maps each key to its text, one entry per
 * line.
 */
using System.Collections;
using UnityEngine;

public class SentenceBank
{
    public static SentencePack pack = new SentencePack();
    public static int errorId = 0;
    public static void init()
    {
    }
    /// <summary>
    /// Adds to the static pack without clearing it, so loading the same keys twice fails at the
    /// first repeat.
    /// </summary>
    public static void LoadData(string dataStr)
    {

        bool isLastBlank = false;

        // Each line is key,text; the text may hold commas. The '\r' of CRLF files is cut off, and
        // blank lines are skipped.
        string[] serifList = dataStr.Split('\n');
        int len = serifList.Length;
        // A trailing newline leaves an empty last element, which is dropped.
        if (serifList[len - 1] == "" || serifList[len - 1] == "\r")
        {
            Debug.Log("last is blank line");
            isLastBlank = true;
            len -= 1;
        }
        Debug.Log("pack len = " + len);
        for (int i = 1; i <= len; i++)
        {
            try
            {

                int length = serifList[i - 1].Length;
                string lineData = "";
                if (isLastBlank == false && i == len)
                {
                    // Without a trailing newline, the final line is taken whole, with no '\r'
                    // trimming.
                    lineData = serifList[i - 1].Substring(0, length);

                }
                else
                {
                    lineData = serifList[i - 1].TrimEnd('\r');
                }
                if (lineData == "")
                {
                    continue;
                }
                // A count of 2 keeps later commas in the text. A line with no comma has no strs[1]
                // and throws.
                string[] strs = lineData.Split(',', 2);
                pack.sentences.Add(strs[0], strs[1]);
            }
            catch
            {
                Debug.Log("语言包解析错误 wrong language pack");
                TextBullet.printErrorInfoBullet("语言包解析错误 wrong language pack");
                errorId = 1;
                // One bad line or duplicate key stops the whole load; entries added before it stay
                // in the pack.
                break;
            }
        }

    }

}

public class SentencePack
{
    public Hashtable sentences = new Hashtable();

}
