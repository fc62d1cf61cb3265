/*
 * Sound playback is requested by raising per-sound boolean flags; nothing here plays audio. Ids
 * passed in are 1-based, so id 1 sets slot 0. Init must run before any mode-based call, because it
 * builds the five mode lists those calls draw a random sfx number from. A separate pair of fields
 * tracks which music box is wanted and raises a flag when it changes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pairs an id with a coefficient; the one-argument form leaves coef at 0.
/// </summary>
public class SystemOrderFunctionUnit
{
	public int id;
	public int coef;

	public SystemOrderFunctionUnit(int id1)
	{
		id = id1;
		coef = 0;
	}

	public SystemOrderFunctionUnit(int id1, int coef1)
	{
		id = id1;
		coef = coef1;
	}
}

public class GameSound
{
	static public int soundCount_forge = 16;
	static public int soundCount_system = 17;
	static public int soundCount_story = 1;
	static public int musicCount = 0;
	static public int modeCount = 5;

	static public int volume_forge = 50;
	static public int volume_other = 50;
	static public int volume_music = 50;

	static public bool soundChanged = false;
	static public bool musicBoxChanged = false;

	static public bool[] isSoundStart_forge;
	static public bool[] isSoundStart_system;
	static public bool[] isSoundStart_story;


	static public void PlayForgeSound(int id)
	{
		isSoundStart_forge[id - 1] = true;
	}
	static public void PlaySystemSound(int id)
	{
		isSoundStart_system[id - 1] = true;
	}
	static public void PlayStorySound(int id)
	{
		isSoundStart_story[id - 1] = true;
	}

	static public int currentMusicBoxId = 0;
	static public int nextMusicBoxId = 0;

	/// <summary>
	/// Moves the previous request into currentMusicBoxId and raises musicBoxChanged only when the
	/// new id differs from it; requesting 1 twice in a row flags only the first call.
	/// </summary>
	static public void NewMusicPage(int musicBoxId)
	{
		currentMusicBoxId = nextMusicBoxId;
		nextMusicBoxId = musicBoxId;
		if (nextMusicBoxId != currentMusicBoxId)
		{
			musicBoxChanged = true;
		}
	}

	static public void UpdateMusicPage()
	{
		musicBoxChanged = true;
	}

	static public void Init()
	{
		for (int i = 1; i <= soundCount_forge; i++)
		{
			isSoundStart_forge[i - 1] = false;
		}
		for (int i = 1; i <= soundCount_story; i++)
		{
			isSoundStart_story[i - 1] = false;
		}

		for (int i = 1; i <= modeCount; i++)
		{
			modeLists[i - 1] = new List<int>();
		}

		modeLists[0].Add(1);
		modeLists[0].Add(2);
		modeLists[0].Add(3);
		modeLists[0].Add(5);

		modeLists[1].Add(2);
		modeLists[1].Add(4);
		modeLists[1].Add(6);
		modeLists[1].Add(7);

		modeLists[2].Add(1);
		modeLists[2].Add(3);
		modeLists[2].Add(5);

		modeLists[3].Add(1);
		modeLists[3].Add(2);
		modeLists[3].Add(3);
		modeLists[3].Add(5);
		modeLists[3].Add(6);
		modeLists[3].Add(8);

		modeLists[4].Add(3);
		modeLists[4].Add(5);
		modeLists[4].Add(6);
		modeLists[4].Add(8);
	}

	/// <summary>
	/// Sized from modeCount, which is initialised above it, so it holds five slots; the lists
	/// themselves are created only in Init.
	/// </summary>
	static public List<int>[] modeLists = new List<int>[modeCount];

	static public void PlayForgeSoundByMode(int mode, int tone = 1)
	{
		int Length = modeLists[mode - 1].Count;
		// Random.Range with int bounds excludes the maximum, so pick runs 1..Length.
		int pick = Random.Range(1, Length + 1);
		int wantSfx = modeLists[mode - 1][pick - 1];

		// Each tone uses a bank of eight slots: mode 2 drawing sfx 7 with tone 2 lands on index
		// (2−1)*8+7−1 = 14, inside the 16 forge slots.
		isSoundStart_forge[(tone - 1) * 8 + wantSfx - 1] = true;
	}

	static public void PlaySystemSoundByMode(int mode)
	{
		int Length = modeLists[mode - 1].Count;
		int pick = Random.Range(1, Length + 1);
		int wantSfx = modeLists[mode - 1][pick - 1];

		isSoundStart_system[ wantSfx - 1] = true;
	}

	static public void PlayCombineCrystalSound()
	{
		// By the same exclusive upper bound this picks system sounds 11–13; the two methods below
		// pick 14–15 and 16–17.
		PlaySystemSound(Random.Range(11, 14));
	}

	static public void PlayCombineItemSound()
	{
		PlaySystemSound(Random.Range(14, 16));
	}

	static public void PlayFeedExpSound()
	{
		PlaySystemSound(Random.Range(16, 18));
	}
}
