/*
 * Static, process-wide game state: scene and play mode, load-progress flags, shared effect queues
 * and a few UI constants, all read and written directly by other classes.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameStatus
{
	private static SceneState currentSceneState = SceneState.loading;

	//动态scene排序以及scene状态
	static public SceneState CurrentSceneState
	{
		get
		{
			return currentSceneState;
		}
		set
		{
			currentSceneState = value;
			// Entering the title scene requests music box 1; setting title again does not re-flag
			// a change, because NewMusicPage compares against the last request.
			if (currentSceneState == SceneState.title)
			{
				GameSound.NewMusicPage(1);
			}
		}
	}

	static public SceneState PreviousSceneState
	{
		get;
		set;
	}

	private static PlayMode currentPlayMode = PlayMode.story;

	static public PlayMode CurrentPlayMode
	{
		get
		{
			return currentPlayMode;
		}
		set
		{
			currentPlayMode = value;
			Debug.Log("currentPlayMode=" + currentPlayMode);
		}
	}

	/// <summary>
	/// Recomputed on every read by scanning all super text bullets and counting those whose text
	/// equals either of the two localized absorb sentences, so it needs the language pack loaded.
	/// </summary>
	static public int weatherAbsorbTextBulletCount
	{
		get
		{
			int accu = 0;
			for (int i = 1; i <= SuperTextBullet.superTextBulletList.Count; i++)
			{
				if (SuperTextBullet.superTextBulletList[i - 1].text == SentenceBank.pack.sentences["abyss_bag_absorb_hot"].ToString()
					|| SuperTextBullet.superTextBulletList[i - 1].text == SentenceBank.pack.sentences["abyss_bag_absorb_cold"].ToString())
				{
					accu++;
				}
			}
			return accu;
		}
	}

	//静态游戏通用

	static public LanguageType currentLanguageType = LanguageType.chinese;

	static public bool canControl = false;

	static public CombineBtnMode currentCombineMode = CombineBtnMode.combine_first;

	/// <summary>
	/// LoadManager sets hasLoadLanguage once the language pack parses, and sets hasLoadMapData only
	/// at the very end of its load chain, after textures are built.
	/// </summary>
	static public bool hasLoadMapData = false;
	static public bool hasLoadLanguage = false;
	static public bool hasLoadSound = false;
	static public bool hasLoadSlotData = false;
	static public bool hasLoadDisplay = false;
	static public bool hasLoadAll = false;

	static public List<ItemPanelEffect> itemPanelEffectList = new List<ItemPanelEffect>();

	static public List<Vector2Int> targetItemProgressList = new List<Vector2Int>();
	static public List<Vector2Int> targetBagEnergyList = new List<Vector2Int>();
	static public List<Vector2Int> targetBagExpList = new List<Vector2Int>();

	static public List<EconomyFlowEffect> economyFlowEffectList = new List<EconomyFlowEffect>();

	static public Vector3 bagLvUpReportPosition = new Vector3(210.0f, -380.0f, 0.0f);

	static public bool heroGetDamage = false;
	static public bool monsterGetDamage = false;
}
