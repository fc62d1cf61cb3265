/*
 * Parses the abyss mode's XML into unlock descriptions, hero definitions and stage definitions,
 * and sets GameSlot.AbyssHeroCount and two static item lists as side effects. Parsing is split
 * into independent try blocks, so a failure in one section still lets later ones load. errorId
 * records which block failed, and the last failing block wins. The static texture lists are filled
 * by LoadManager, not by parsing.
 */
using System.Collections.Generic;
using System;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

public class MapDataAbyss
{
	public static List<Vector2Int> testTempItemList = new List<Vector2Int>();
	public static List<Vector2Int> cheatCodeGiveItem = new List<Vector2Int>();

	public int errorId;

	public List<IntStringPair> unlockDescList = new List<IntStringPair>();
    public static List<Texture2D> abyssHeroPanel = new List<Texture2D>();
    public static List<Texture2D> abyssHeroPic = new List<Texture2D>();

    public List<MapDataAbyssHero> abyssHeroList = new List<MapDataAbyssHero>();
	public List<MapDataAbyssStage> stageList = new List<MapDataAbyssStage>();

	private void Init()
	{
        unlockDescList.Clear();
		abyssHeroList.Clear();
		stageList.Clear();
	}

	public MapDataAbyss()
	{
		Init();
	}

	public string testTempItemListStr="";

	public MapDataAbyss(string dataStr)
	{
		XmlDocument xmlDocOrg = new XmlDocument();
		XmlDocument xmlDocTemp = new XmlDocument();
		XmlDocument xmlDocTemp2 = new XmlDocument();
		// A null resolver stops the parser from fetching external DTDs or entities.
		xmlDocOrg.XmlResolver = null;

		try
		{
			xmlDocOrg.LoadXml(dataStr);

			try
			{
				//重启次数
				GameSlot.AbyssHeroCount = int.Parse(xmlDocOrg.GetElementsByTagName("heroUseCount")[0].InnerText);

				//解锁方式
				xmlDocTemp.LoadXml(xmlDocOrg.GetElementsByTagName("unlockType")[0].OuterXml);

				int unlockCount = xmlDocTemp.GetElementsByTagName("e").Count;
				for (int i = 1; i <= unlockCount; i++)
				{
					xmlDocTemp2.LoadXml(xmlDocTemp.GetElementsByTagName("e")[i - 1].OuterXml);
					unlockDescList.Add(new IntStringPair(
						int.Parse(xmlDocTemp2.GetElementsByTagName("id")[0].InnerText),
						xmlDocTemp2.GetElementsByTagName("desc")[0].InnerText));
					
				}

				//读取深渊英雄列表
				xmlDocTemp.LoadXml(xmlDocOrg.GetElementsByTagName("abyssHero")[0].OuterXml);
				int count = xmlDocTemp.GetElementsByTagName("e").Count;
				for (int i = 1; i <= count; i++)
				{
					abyssHeroList.Add(new MapDataAbyssHero(xmlDocTemp.GetElementsByTagName("e")[i - 1].InnerText));
					// Hero ids are set to their 1-based position in the XML list.
					abyssHeroList[i - 1].id = i;
				}
			}
			catch
			{
				// A failure here leaves any entries already added in place; a later stage failure
				// overwrites this value with 3.
				errorId = 2;
			}

			try
			{
				//读取每一批的装备数据
				xmlDocTemp.LoadXml(xmlDocOrg.GetElementsByTagName("stage")[0].OuterXml);
				int count = xmlDocTemp.GetElementsByTagName("e").Count;
				for (int i = 1; i <= count; i++)
				{
					stageList.Add(new MapDataAbyssStage(xmlDocTemp.GetElementsByTagName("e")[i - 1].InnerText));
				}
			}
			catch
			{
				errorId = 3;
			}

			try
			{
				// These static lists are replaced on each parse, and missing tags are ignored: if
				// this first lookup fails, both keep their earlier contents.
				testTempItemListStr = xmlDocOrg.GetElementsByTagName("testTempItemListStr")[0].InnerText;
				testTempItemList = MyStrFunc.GetSplitVector2IntListBy2Char(testTempItemListStr, ',', '#');
				cheatCodeGiveItem= MyStrFunc.GetSplitVector2IntListBy2Char(xmlDocOrg.GetElementsByTagName("cheatCodeGiveItemStr")[0].InnerText, ',', '#');
			}
			catch
			{
			}

		}
		catch
		{
			// Reached only when the whole text is not well-formed XML, since the inner blocks
			// catch their own errors.
			errorId = 1;
		}
	}

	/// <summary>
	/// Joins unlock pairs as id,text and then each hero's and stage's OutputStr, all separated by
	/// ';', into one debug log line.
	/// </summary>
	public void Output()
	{
		string temp = "";

		for (int i = 1; i <= unlockDescList.Count; i++)
		{
			temp = temp + unlockDescList[i - 1].id + "," + unlockDescList[i - 1].text + ";";
		}

		for (int i = 1; i <= abyssHeroList.Count; i++)
		{
			temp = temp + abyssHeroList[i - 1].OutputStr + ";";
		}

		for (int i = 1; i <= stageList.Count; i++)
		{
			temp = temp + stageList[i - 1].OutputStr + ";";
		}

		Debug.Log(temp);
	}

	public int AbyssRealStageCount
	{
		get
		{
			// In test mode the count is capped: 30 stages with abyssMaxStage 10 reports 10.
			if (MapDataLib.mdTestSetting.isTestMode)
			{
				return Mathf.Min(stageList.Count, MapDataLib.mdTestSetting.abyssMaxStage);
			}

            return stageList.Count;
		}
	}

	/// <summary>
	/// Linear search that returns the first matching description, or an empty string when no id
	/// matches.
	/// </summary>
	public string GetUnlockDesc(int id)
	{
		string desc = "";
		
		for (int i=1; i <= unlockDescList.Count; i++)
		{
			if(id == unlockDescList[i-1].id)
			{
				desc = unlockDescList[i - 1].text;
				break;
			}
		}
		return desc;
	}
}

public struct IntStringPair
{
	public int id;
	public string text;

	public IntStringPair(int newId, string newText)
	{
		id = newId;
		text = newText;
	}
}
