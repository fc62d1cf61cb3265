/*
 * Holds one saved slot: the bag level and experience plus parallel lists of item ids, levels and
 * importance flags. The constructor parses either an XML form or a comma-separated form, and
 * DataStr writes back the comma form. A parse failure sets errorId to 1 and keeps any entries
 * already added.
 */
using System.Collections.Generic;
using UnityEngine;


using System.Xml;

public class MapDataOfficialSlot
{
    public List<int> itemId = new List<int>();
    public List<int> itemLv = new List<int>();

    public List<int> isImportant = new List<int>();

    public int bagLv;
    public int bagExp;
    public int errorId;

    void Init()
    {
        itemId.Clear();
        itemLv.Clear();

        bagLv = 1;
        bagExp = 0;

        errorId = 0;
    }

    public MapDataOfficialSlot()
    {
        Init();
    }

    /// <summary>
    /// isXML selects which of the two input formats dataStr is read as.
    /// </summary>
    public MapDataOfficialSlot(string dataStr,bool isXML = false)
    {
        Init();

        if (isXML)
        {

            XmlDocument xmlMain = new XmlDocument();
            xmlMain.XmlResolver = null;
            try
            {
                xmlMain.LoadXml(dataStr);
                // The number of id tags drives the loop, and each lv is taken by the same
                // position. The XML form carries no importance, so every flag is 0. bagLv is
                // required and bagExp defaults to 0.
                int tempElemNum = xmlMain.GetElementsByTagName("id").Count;
                for (int i = 1; i <= tempElemNum; i++)
                {
                    itemId.Add(int.Parse(xmlMain.GetElementsByTagName("id")[i - 1].InnerText));
                    itemLv.Add(int.Parse(xmlMain.GetElementsByTagName("lv")[i - 1].InnerText));
                    isImportant.Add(0);
                }

                bagLv = int.Parse(xmlMain.GetElementsByTagName("bagLv")[0].InnerText);
                if (xmlMain.GetElementsByTagName("bagExp").Count > 0)
                {
                    bagExp = int.Parse(xmlMain.GetElementsByTagName("bagExp")[0].InnerText);
                }
                else
                {
                    bagExp = 0;
                }
            }
            catch
            {
                Debug.Log("wrong official slot");

                errorId = 1;
            }

        }
        else
        {
            try
            {
                // Reads "bagLv,bagExp,id#lv[#important],...". For example, "3,120,5#2,7#4#1" gives
                // bag level 3 and experience 120, plus items 5 at level 2 (flag 0) and 7 at level
                // 4 (flag 1).
                string[] strArray = dataStr.Split(',');
                bagLv = int.Parse(strArray[0]);
                bagExp = int.Parse(strArray[1]);
                int count = strArray.Length - 2;
                for (int i = 1; i <= count; i++)
                {
                    string[] itemFields = strArray[i + 1].Split('#');
                    itemId.Add(int.Parse(itemFields[0]));
                    itemLv.Add(int.Parse(itemFields[1]));
                    if (itemFields.Length == 2)
                    {
                        isImportant.Add(0);
                    }
                    else
                    {
                        isImportant.Add(int.Parse(itemFields[2]));
                    }

                }
            }
            catch
            {
                Debug.Log("wrong official slot");
                errorId = 1;
            }
        }


    }

    /// <summary>
    /// Sum of all item levels, or 0 with no items.
    /// </summary>
    public int ItemLevelSum
    {
        get
        {
            int lvSum = 0;
            for (int i = 1; i <= itemLv.Count; i++)
            {
                lvSum += itemLv[i - 1];
            }
            return lvSum;
        }
    }

    /// <summary>
    /// Always writes the third field, so the example above comes back as "3,120,5#2#0,7#4#1", which
    /// the non-XML constructor reads.
    /// </summary>
    public string DataStr
    {
        get
        {
            string tempStr = bagLv + "," + bagExp;
            for (int i = 1; i <= itemId.Count; i++)
            {
                tempStr += "," + itemId[i - 1] + "#" + itemLv[i - 1] + "#" + isImportant[i - 1];
            }
            return tempStr;
        }
    }
}
