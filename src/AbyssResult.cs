/*
 * Plain value record of one abyss run: hero id and level, stage reached, and recorded time.
 */
using UnityEngine;
using UnityEngine.UI;

public struct AbyssResult
{
	public int heroId;
	public int heroLv;
	public int reachedStage;
	public float recordTime;

	public AbyssResult(int newHeroId, int newHeroLv, int newReachedStage, float newRecordTime)
	{
		heroId = newHeroId;
		heroLv = newHeroLv;
		reachedStage = newReachedStage;
		recordTime = newRecordTime;
	}
}
