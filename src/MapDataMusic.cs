/*
 * Builds per-music-box tables of volume and pan for every track, plus restart and fade settings,
 * from CSV text in each musicBox tag. Index 0 of every list is a default box with silent tracks,
 * no restart and fade 1, so box i from the XML lives at index i. A failed load sets errorId to 1
 * and keeps the partial lists.
 */
using System.Collections.Generic;
using UnityEngine;


using System.Xml;

public class MapDataMusic
{
    public int musicBoxNum;

    public List<float[]> volume = new List<float[]>();
    public List<float[]> pan = new List<float[]>();

    public List<bool> isRestart = new List<bool>();

    public List<int> restartLinkId = new List<int>();

    public List<float> fadeTime = new List<float>();

    /// <summary>
    /// Holds the box number only while parsing; success resets it to 0, and the catch overwrites it
    /// with 1.
    /// </summary>
    public int errorId = 0;

    void Init()
    {
        volume.Clear();
        pan.Clear();
        isRestart.Clear();

        restartLinkId.Clear();

        fadeTime.Clear();
    }

    public MapDataMusic()
    {
        Init();
    }

    public MapDataMusic(string str1)
    {
        Init();
        // LoadFromXML itself does not clear the lists, so calling it again appends.
        LoadFromXML(str1);
    }

    public void LoadFromXML(string str1)
    {
        XmlDocument xmlMain = new XmlDocument();
        xmlMain.XmlResolver = null;

        try
        {
            xmlMain.LoadXml(str1);

            musicBoxNum = xmlMain.GetElementsByTagName("musicBox").Count;
            Debug.Log("musicBoxNum = " + musicBoxNum);

            volume.Add(new float[GameSound.musicCount]);
            pan.Add(new float[GameSound.musicCount]);
            for (int j = 1; j <= GameSound.musicCount; j++)
            {
                volume[0][j - 1] = 0;
                pan[0][j - 1] = 0;
            }
            isRestart.Add(false);

            restartLinkId.Add(0);

            fadeTime.Add(1);


            for (int i = 1; i <= musicBoxNum; i++)
            {
                errorId = i;
                // CSV fields are read by position. Fields 1 to 3 are '#'-separated track ids,
                // volumes and pans, matched by position. Field 4 "t" enables restart with the link
                // id in field 5, and field 6 is the fade time.
                List<string> csvStr = MyStrFunc.GetSplitStrByCSVFormat(xmlMain.GetElementsByTagName("musicBox")[i - 1].InnerText);

                List<float> tempIdList = MyStrFunc.GetSplitFloatByChar(csvStr[1], '#');
                List<float> tempVolumeList = MyStrFunc.GetSplitFloatByChar(csvStr[2], '#');
                List<float> tempPanList = MyStrFunc.GetSplitFloatByChar(csvStr[3], '#');

                int elemNum = tempIdList.Count;
                volume.Add(new float[GameSound.musicCount]);
                pan.Add(new float[GameSound.musicCount]);
                for (int j = 1; j <= GameSound.musicCount; j++)
                {
                    volume[i][j - 1] = 0;
                    pan[i][j - 1] = 0;
                    for (int k = 1; k <= elemNum; k++)
                    {
                        // Track ids are compared as floats with the 1-based track number. Unlisted
                        // tracks stay 0, and a track listed twice takes its later values.
                        if (j == tempIdList[k - 1])
                        {
                            volume[i][j - 1] = tempVolumeList[k - 1];
                            pan[i][j - 1] = tempPanList[k - 1];
                        }
                    }
                }

                // Any value other than exactly "t" means no restart, with link id 0.
                if (csvStr[4] == "t")
                {
                    isRestart.Add(true);
                    restartLinkId.Add(int.Parse(csvStr[5]));
                }
                else
                {
                    isRestart.Add(false);
                    restartLinkId.Add(0);
                }
                fadeTime.Add(float.Parse(csvStr[6]));
            }

            errorId = 0;


        }
        catch
        {
            errorId = 1;
        }
    }

}
