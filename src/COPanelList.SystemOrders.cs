/*
 * Runs the main panel's timed work: item attributes that fire on a cooldown (making potions,
 * copying items, attacking), showing and hiding buttons and hints, debug keys, a ten-second
 * autosave and the system order queue in GameSlot.systemOrderFunctionList. The methods accumulate
 * Time.deltaTime, so they expect one call per frame. Nearly all state lives in the static GameSlot
 * and GameStatus, which these methods read and write directly. Transitions (avatar slide,
 * background fade, inquiry button pop) are coroutines started by name, and each is stopped before
 * it is started so only one copy runs. UI parts are hidden by setting a zero scale rather than by
 * deactivating them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class COPanelList : MonoBehaviour
{
	/// <summary>
	/// Each item with the generatePotion attribute charges its own generateCD and, once it passes
	/// MaxGenerateCD, puts a new item into the first empty bag slot.
	/// </summary>
	private void PotionGenerate()
	{
		// The loop is 1-based, so every access uses i - 1.
		for (int i = 1; i <= GameSlot.dataBag.item.Count; i++) {
			if (GameSlot.dataBag.item[i - 1].AttriTypeList.Contains(AttributeType.generatePotion)) {
				if (GameSlot.IsRecoverByReadMode) {
					// The charge grows only while IsRecoverByReadMode is set, and the rush power
					// is added per frame without being scaled by deltaTime.
					GameSlot.dataBag.item[i - 1].generateCD += Time.deltaTime + GameSlot.RealReadRushPower;
				}
				// Subtracting MaxGenerateCD keeps the overshoot. For example, with a max of 5, a
				// charge of 4.9 plus 0.2 gives 5.1, which produces one item and leaves 0.1. At
				// most one item is made per item per call.
				if (GameSlot.dataBag.item[i - 1].generateCD > GameSlot.dataBag.item[i - 1].MaxGenerateCD) {
					GameSlot.dataBag.item[i - 1].generateCD -= GameSlot.dataBag.item[i - 1].MaxGenerateCD;
					int targetGenerateOrderId = GameSlot.dataBag.GetFirstEmptyPosition();
					// A position of zero or less means the bag has no empty slot. The charge has
					// already been reduced at this point, and break skips every later item for
					// this frame.
					if (targetGenerateOrderId <= 0) {
						break;
					}
					// The first value of the attribute is passed as the third argument. The 10 and
					// the final 0 are passed unchanged.
					CreateItem(10, targetGenerateOrderId, GameSlot.dataBag.item[i - 1].GetValueByAttribute(AttributeType.generatePotion)[0], 0);
				}
			}
		}
	}

	/// <summary>
	/// Same cooldown rule as PotionGenerate, but copies the item given by LastUnliveItemId into
	/// the first empty slot.
	/// </summary>
	private void CopyItems()
	{
		for (int i = 1; i <= GameSlot.dataBag.item.Count; i++) {
			if (GameSlot.dataBag.item[i - 1].AttriTypeList.Contains(AttributeType.copyItem)) {
				if (GameSlot.IsRecoverByReadMode) {
					GameSlot.dataBag.item[i - 1].generateCD += Time.deltaTime + GameSlot.RealReadRushPower;
				}
				if (GameSlot.dataBag.item[i - 1].generateCD > GameSlot.dataBag.item[i - 1].MaxGenerateCD) {
					GameSlot.dataBag.item[i - 1].generateCD -= GameSlot.dataBag.item[i - 1].MaxGenerateCD;
					int emptyId = GameSlot.dataBag.GetFirstEmptyPosition();
					if (emptyId <= 0) {
						break;
					}

					// The item copied is whatever LastUnliveItemId holds at the moment the charge
					// fires.
					int id = GameSlot.dataBag.LastUnliveItemId;
					CreateItem(id, emptyId, GameSlot.dataBag.item[i - 1].GetValueByAttribute(AttributeType.copyItem)[0], 0);
				}
			}
		}		
	}

	/// <summary>
	/// Same charge rule as PotionGenerate, but the item damages a unit through ItemAddProgress with
	/// a negated attack value. An item that has both attack attributes only takes the first branch.
	/// </summary>
	private void AttackItem()
	{
		for (int i = 1; i <= GameSlot.dataBag.item.Count; i++)	{
			if (GameSlot.dataBag.item[i - 1].AttriTypeList.Contains(AttributeType.attack_unit_atk_value)) {
				if (GameSlot.IsRecoverByReadMode) {
					GameSlot.dataBag.item[i - 1].generateCD += Time.deltaTime + GameSlot.RealReadRushPower;
				}
				if (GameSlot.dataBag.item[i - 1].generateCD > GameSlot.dataBag.item[i - 1].MaxGenerateCD) {
					GameSlot.dataBag.item[i - 1].generateCD -= GameSlot.dataBag.item[i - 1].MaxGenerateCD;
					// The untargeted form always hits FirstUnattackPid.
					int attackPid = GameSlot.dataBag.FirstUnattackPid;
					// The value is negated, so an attack value of 30 is sent as -30.
					int val = - GameSlot.dataBag.item[i - 1].GetValueByAttribute(AttributeType.attack_unit_atk_value)[0];
					ItemAddProgress(attackPid, val, true, false, true);
				}
			}
			else if (GameSlot.dataBag.item[i -1].AttriTypeList.Contains(AttributeType.attack_target_unit_atk_value)) {
				if (GameSlot.IsRecoverByReadMode) {
					GameSlot.dataBag.item[i - 1].generateCD += Time.deltaTime + GameSlot.RealReadRushPower;
				}
				if (GameSlot.dataBag.item[i - 1].generateCD > GameSlot.dataBag.item[i - 1].MaxGenerateCD) {
					GameSlot.dataBag.item[i - 1].generateCD -= GameSlot.dataBag.item[i - 1].MaxGenerateCD;
					// For the targeted form, value [1] of the attribute is an item id that
					// GetTargetAttackPid turns into the unit to hit, and value [0] is the attack
					// value.
					int attackItemId = GameSlot.dataBag.item[i - 1].GetValueByAttribute(AttributeType.attack_target_unit_atk_value)[1];
					int attackPid = GameSlot.dataBag.GetTargetAttackPid(attackItemId);
					int val = - GameSlot.dataBag.item[i - 1].GetValueByAttribute(AttributeType.attack_target_unit_atk_value)[0];
					ItemAddProgress(attackPid, val, true, false, true);
				}
			}
		}
	}

	/// <summary>
	/// Each button is shown at full scale or hidden at zero x/y scale, following the matching
	/// GameSlot feature flag. The flags are read fresh on every call.
	/// </summary>
	private void CheckPanelBtnDisplay()
	{
		if (GameSlot.IsOpenDissolve) {
			btnDissolvePanel.transform.localScale = new Vector3(1, 1, 1);
		} else {
			btnDissolvePanel.transform.localScale = new Vector3(0, 0, 1);
		}
		
		if (GameSlot.IsOpenAutoForge) {
			btnAutoForgePanel.transform.localScale = new Vector3(1, 1, 1);
		}
		else {
			btnAutoForgePanel.transform.localScale = new Vector3(0, 0, 1);
		}

		if (GameSlot.IsOpenAutoDissolve) {
			btnAutoDissolvePanel.transform.localScale = new Vector3(1, 1, 1);
		} else {
			btnAutoDissolvePanel.transform.localScale = new Vector3(0, 0, 1);
		}
	}

	private void CheckUIHintDisplay()
	{
		// The speed hint shows while the rush power is above 0.01. It picks a different sentence
		// when a mission is active, since missions are counted in MissionListCount.
		if (GameSlot.playerReadRushPower > 0.01f) {
			storyAccHint.transform.localScale = new Vector3(1, 1, 1);
			if (GameSlot.MissionListCount > 0) {
				readRushHintText.text = SentenceBank.pack.sentences["hint_cannot_speed_in_mission"].ToString();
			} else {
				readRushHintText.text = SentenceBank.pack.sentences["hint_speeding"].ToString();
			}
		} else {
			// Only the x scale is zeroed here, which collapses the hint horizontally.
			storyAccHint.transform.localScale = new Vector3(0, 1, 1);
			readRushHintText.text = "";
		}

		// The rush power decays by 0.1 per second toward defaultReadSpeed and is clamped so it
		// never ends below it. For example, going from 0.5 to a default of 0.2 takes 3 seconds.
		if (GameSlot.playerReadRushPower > GameSlot.defaultReadSpeed) {
			GameSlot.playerReadRushPower -= Time.deltaTime * 0.1f;
			if (GameSlot.playerReadRushPower < GameSlot.defaultReadSpeed) {
				GameSlot.playerReadRushPower = GameSlot.defaultReadSpeed;
			}
		}

		//check关闭信息提示栏
		if (GameSlot.current_mss.functionOpenState == MapStory.lockAllFunctionNum) {
			panelLockHint.transform.localScale = new Vector3(1, 1, 1);
			// The lock state blanks the first four auto-forge titles, so autoForgeTitleText needs
			// at least four entries.
			for (int i = 1; i <= 4; i++) {
				autoForgeTitleText[i - 1].text = "";
			}
		} else {
			panelLockHint.transform.localScale = new Vector3(0, 1, 1);
		}

		if (GameSlot.current_mss.sentenceType == (int)SentenceType.mission && GameSlot.current_mss.msAfterSentence > 0) {
			missionCountDownArea.transform.localScale = Vector3.one;
			// The CD is in seconds and msAfterSentence is in milliseconds, hence the factor of
			// 1000. For example, 2.5 s left of 5000 ms gives a bar width of 0.5.
			missionCountDownBar.transform.localScale = new Vector3(GameSlot.missionCompleteCheckCD * 1000f / GameSlot.current_mss.msAfterSentence, 1, 1);
			missionSkip.transform.localScale = Vector3.one;
			missionCountDownTimeText.text = MyStrFunc.GetRecordTimeByFloat(GameSlot.missionCompleteCheckCD);
		} else {
			missionCountDownArea.transform.localScale = Vector3.zero;
			missionSkip.transform.localScale = Vector3.zero;
		}

		// The rush-reading button exists only in the plain playing state, not in the other
		// playing_* states.
		if (GameStatus.CurrentSceneState == SceneState.playing) {
			btn_rush_reading.transform.localScale = Vector3.one;
		} else {
			btn_rush_reading.transform.localScale = Vector3.zero;
		}
	}

	/// <summary>
	/// Outside playing_story the exit button's scale is left as it was.
	/// </summary>
	private void CheckEndingExitBtn()
	{
		if (GameStatus.CurrentSceneState == SceneState.playing_story) {
			if (GameSlot.current_mss.CanReturnToEndingList) {
				storyParaExitBtn.transform.localScale = new Vector3(1, 1, 1);
			} else {
				storyParaExitBtn.transform.localScale = new Vector3(0, 0, 1);
			}
		}
	}

	private void CheckCombineModePanelDisplay()
	{
		if (GameSlot.IsOpenAdvanceCombine) {
			// The combine button shows only when the feature is open and the scene is in one of
			// these four states.
			if (GameStatus.CurrentSceneState == SceneState.playing || GameStatus.CurrentSceneState == SceneState.playing_chapter || GameStatus.CurrentSceneState == SceneState.playing_infopanel || GameStatus.CurrentSceneState == SceneState.playing_pause) {
				btn_combine_panel.transform.localScale = Vector3.one;
			} else {
				btn_combine_panel.transform.localScale = Vector3.zero;
			}
		} else {
			btn_combine_panel.transform.localScale = Vector3.zero;
		}
	}

	private void enterGameContent()
	{
		// The transition runs first, then slot 0 is loaded. Slot 0 is the same slot that AutoSave
		// writes.
		FromTitleToPlayingIn(true);
		TryLoadInSlot(0);
	}

	private void Cheat()
	{
		// No key is read while a message box is pending or shown, or while a system order is
		// running.
		if (GameSlot.newMsgBoxList.Count > 0 || GameSlot.IsMsgBoxOn || GameSlot.isSystemOrderFunctionOn) {
			return;
		}
		if (Input.GetKeyUp(KeyCode.F1)) {
			Debug.Log("actived");
			// This builds 22 't' chars (one plus 21), then one 'f' for each knot from 22 to
			// knotCountExceptPrologue. For example, a count of 30 gives 22 't' and 9 'f', which is
			// 31 chars.
			GameSlot.HasReachedStoryKnot = "t";
			GameSlot.hasCompleteStoryKnot = "t";
			for (int i = 1; i <= 21; i++) {
				GameSlot.HasReachedStoryKnot += "t";
				GameSlot.hasCompleteStoryKnot += "t";
			}
			for (int i = 22; i <= GameSlot.knotCountExceptPrologue; i++) {
				GameSlot.HasReachedStoryKnot += "f";
				GameSlot.hasCompleteStoryKnot += "f";
			}
			COEndingList.statisticsChanged = true;
		} else if (Input.GetKeyUp(KeyCode.F2)) {
			for (int i = 1; i <= MapDataAbyss.cheatCodeGiveItem.Count; i++) {
				GameSlot.dataBag.AddNewItem(MapDataAbyss.cheatCodeGiveItem[i - 1].x, MapDataAbyss.cheatCodeGiveItem[i - 1].y, 0);
			}
		} else if (!Input.GetKeyUp(KeyCode.F3)) {
			if (Input.GetKeyUp(KeyCode.F4)) {
				PlayerPrefs.DeleteKey("user_knot_slot_" + GameSlot.currentStoryPartLarge);
				GameSlot.dataBag.currentExpGot += 1999;
				Debug.Log("GameSlot.dataBag.currentExpGot = " + GameSlot.dataBag.currentExpGot);
			} else if (Input.GetKeyUp(KeyCode.F5)) {
				GameSlot.abyssRecordList.Clear();
				GameSlot.abyssHeroLvList[0] = 9;
				COAbyss.abyssHeroChanged = true;
				Debug.Log("王小明还原了");
			}
		}

		if (Input.GetKeyUp(KeyCode.Alpha1)) {
			GameSound.PlayForgeSound(1);
		}
		if (Input.GetKeyUp(KeyCode.Alpha2)) {
			GameSound.PlayForgeSound(2);
		}
		if (Input.GetKeyUp(KeyCode.Alpha3)) {
			GameSound.PlayForgeSound(3);
		}
		if (Input.GetKeyUp(KeyCode.Alpha4)) {
			GameSound.PlayForgeSound(4);
		}
		if (Input.GetKeyUp(KeyCode.Alpha5)) {
			GameSound.PlayForgeSound(5);
		}
		if (Input.GetKeyUp(KeyCode.Alpha6)) {
			GameSound.PlayForgeSound(6);
		}
		if (Input.GetKeyUp(KeyCode.Alpha7)) {
			GameSound.PlayForgeSound(7);
		}
		if (Input.GetKeyUp(KeyCode.Alpha8)) {
			GameSound.PlayForgeSound(8);
		}

		if (Input.GetMouseButtonDown(1)) {
			// The mouse position is taken relative to (270, 480) in screen pixels, where y grows
			// upward. Right clicks more than 100 px left or right and more than 200 px up or down
			// add codes 1 to 4, going from upper left to lower right. Clicks nearer the centre add
			// nothing.
			if (Input.mousePosition.x - 270 < -100 && Input.mousePosition.y - 480 > 200) {
				Debug.Log("code 1");
				GameSlot.AddCheatCode(1);
			} else if (Input.mousePosition.x - 270 > 100 && Input.mousePosition.y - 480 > 200) {
				Debug.Log("code 2");
				GameSlot.AddCheatCode(2);
			} else if (Input.mousePosition.x - 270 < -100 && Input.mousePosition.y - 480 < -200) {
				Debug.Log("code 3");
				GameSlot.AddCheatCode(3);
			} else if (Input.mousePosition.x - 270 > 100 && Input.mousePosition.y - 480 < -200) {
				Debug.Log("code 4");
				GameSlot.AddCheatCode(4);
			}
		}

		if (Input.GetMouseButtonDown(2)) {
			Debug.Log("cheat code cleared");
			GameSlot.cheatCodeList.Clear();
		}
	}

	/// <summary>
	/// The timer keeps its overshoot. For example, 10.03 becomes 0.03, so saves stay about ten
	/// seconds apart even when frames are uneven.
	/// </summary>
	private void AutoSave()
	{
		GameSlot.autoSaveCD += Time.deltaTime;
		if (GameSlot.autoSaveCD > 10) {
			GameSlot.autoSaveCD -= 10;
			// Slot 0 is written only when the current large part's endingType is 0. Otherwise the
			// ten seconds pass with no save.
			if (MapDataLib.storyKnot.endingType[GameSlot.current_mss.largePartId - 1] == 0) {
				GameSlot.SaveSlot(0);
			}
		}
	}

	/// <summary>
	/// Handles only the head of the queue per call and removes it at the end whatever its id, so a
	/// queue of three orders takes three calls.
	/// </summary>
	private void CheckSystemOrderList()
	{
		if (GameSlot.systemOrderFunctionList.Count > 0) {
			// Most branches clear this flag again. It stays true after ids 81 to 84 and 86 to 88,
			// after the 10000 and 20000 ranges, and after any id matched by no branch, and Cheat
			// is skipped while it is true.
			GameSlot.isSystemOrderFunctionOn = true;
			if (GameSlot.systemOrderFunctionList[0].id == 1) {
				GameSlot.ClearStoryKnots(ClearStoryKnotsType.ManualClear);
				CheckSlotProgressAndDisplayTimeLayer();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].id == 2) {
				UpdateCurrentBagValue();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].id == 3) {
				AutoDissolveUntilDisappear();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].id == 4) {
				GameSlot.dissolveUntilTargetLv = true;
				Debug.Log("target lv =" + GameSlot.targetDissolveLv);
				TryDissolveToEndStep2();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].id == 5) {
				bagCellBoardCanvas.UpdateItemCell();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].id == 6) {
				UpdateCurrentItemValue(0);
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].id == 7) {
				UpdateSaveLoadSlotBriefText();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].id == 8) {
				GameSlot.lastProtectDissolveWarned = false;
				Debug.Log("target lv =" + GameSlot.targetDissolveLv);
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].id == 11) {
				Forge();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].id == 17) {
				ConfirmThrowItem();
				GameSlot.isSystemOrderFunctionOn = false;
			}else if (GameSlot.systemOrderFunctionList[0].id == 21) {
				StopCoroutine("ShowPlayingUIItemAndMissionCR");
				StartCoroutine("ShowPlayingUIItemAndMissionCR");
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].id == 22) {
				StopCoroutine("HidePlayingUIItemAndMissionCR");
				StartCoroutine("HidePlayingUIItemAndMissionCR");
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].id == 23) {
				ClearAllBubble();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].id == 31) {
				CloseInfoPanel();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].id == 32) {
				CloseInfoPanel();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].id == 41) {
				GameSlot.preIsManualReadState = GameSlot.isManualRead;
				GameSlot.isManualRead = false;
				Time.timeScale = 0.5f / (0.02f + GameSlot.defaultReadSpeed);
				ExitSpeedSkipCurtain.transform.localScale = Vector3.one;
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].id == 42) {
				ExitSpeedSkipCurtain.transform.localScale = Vector3.zero;
				Debug.Log("system call #42");
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].id == 43) {
				ExitSpeedSkipCurtain.transform.localScale = Vector3.zero;
				Debug.Log("system call #43");
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].id == 55 || GameSlot.systemOrderFunctionList[0].id == 65) {
				// An abyss fight changed the bag, a fighter or a buff: the board and the bag values
				// are drawn again.
				bagCellBoardCanvas.UpdateItemCell();
				UpdateCurrentBagValue();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].id == 61) {
				// The survey box of a locked hero; there is no survey screen to go to.
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].id == 71) {
				// Orders 71 and 72 rewrite the id of the item at returnTargetOrderId and mark its
				// board position changed. Both indices are 1-based.
				GameSlot.dataBag.item[GameSlot.returnTargetOrderId - 1].id = GameSlot.returnToItemId;
				GameSlot.dataBag.boardHasChanged[GameSlot.returnTargetPositionId - 1] = true;
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].id == 72) {
				GameSlot.dataBag.item[GameSlot.returnTargetOrderId - 1].id = GameSlot.returnToCrystalId;
				GameSlot.dataBag.boardHasChanged[GameSlot.returnTargetPositionId - 1] = true;
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].id == 81) {
				TextBullet.printErrorInfoBullet("时间线图标变动");
			} else if (GameSlot.systemOrderFunctionList[0].id == 82) {
				TextBullet.printErrorInfoBullet("精灵界标题出现");
			} else if (GameSlot.systemOrderFunctionList[0].id == 83) {
				GotoEndingListAndChangeEndingTimeLayer();
			} else if (GameSlot.systemOrderFunctionList[0].id == 84) {
				FromChangeEndingTimeLayerToPlaying();
			} else if (GameSlot.systemOrderFunctionList[0].id == 85) {
				UnlockLargePart();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].id == 86) {
				UnlockLargePartAndGotoEndingList();
			} else if (GameSlot.systemOrderFunctionList[0].id == 87) {
				GotoEndingListAndShowMapRealFace_StopChange();
			} else if (GameSlot.systemOrderFunctionList[0].id == 88) {
				GotoSCFight(GameSlot.systemOrderFunctionList[0].coef);
			} else if (GameSlot.systemOrderFunctionList[0].id >= 1000 && GameSlot.systemOrderFunctionList[0].id <= 1999) {
				// Ids 1000 to 1999 save to slot id - 1000. For example, 1003 saves slot 3 and then
				// refreshes the slot texts.
				GameSlot.SaveSlot(GameSlot.systemOrderFunctionList[0].id - 1000);
				UpdateSaveLoadSlotBriefText();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].id >= 2000 && GameSlot.systemOrderFunctionList[0].id <= 2999) {
				// Ids 2000 to 2999 close the load list and the pause screen, run the curtain,
				// reset the playing UI, load slot id - 2000, start the sentence and redraw the
				// bag, in that order.
				StopCoroutine("CloseLoadListCR");
				StartCoroutine("CloseLoadListCR");
				
				StopCoroutine("ExitPausePlayingCR");
				StartCoroutine("ExitPausePlayingCR");
				
				StopCoroutine("CurtainLeafInOutInPlaying");
				StartCoroutine("CurtainLeafInOutInPlaying");

				ResetPlayingUIUnits();
				GameSlot.LoadSingleSlot(GameSlot.systemOrderFunctionList[0].id - 2000);
				StartGameAndStartNewSentence();
				bagCellBoardCanvas.UpdateItemCell();
				UpdateCurrentBagValue();

				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].id > 10000 && GameSlot.systemOrderFunctionList[0].id < 20000) {
				StartGameFromKnot(GameSlot.systemOrderFunctionList[0].id - 10000);
			} else if (GameSlot.systemOrderFunctionList[0].id > 20000 && GameSlot.systemOrderFunctionList[0].id < 30000) {
				StartGameFromKnotAtSwitchMission(GameSlot.systemOrderFunctionList[0].id - 20000);
			} else if (GameSlot.systemOrderFunctionList[0].id > 1000000 && GameSlot.systemOrderFunctionList[0].id < 2000000) {
				// The offset is split into the large part (thousands) and the small part
				// (remainder). For example, 1003012 becomes part 3, small part 12.
				int switchToPartLarge = (GameSlot.systemOrderFunctionList[0].id - 1000000) / 1000;
				int switchToPartSmall = (GameSlot.systemOrderFunctionList[0].id - 1000000) % 1000;
				GameSlot.StoryJumpTo(switchToPartLarge, switchToPartSmall, false);
				GameSlot.StartNewSentence();
				GameSlot.isSystemOrderFunctionOn = false;
			}
			// Removal comes last because branches such as UnlockLargePart and GotoSCFight read
			// coef from entry [0].
			GameSlot.systemOrderFunctionList.RemoveAt(0);
		}
	}

	/// <summary>
	/// Reads coef from the head of the queue, so it must run before CheckSystemOrderList removes
	/// that entry. The new string is saved to PlayerPrefs straight away.
	/// </summary>
	private void UnlockLargePart()
	{
		int targetUnlock = GameSlot.systemOrderFunctionList[0].coef;
		// One more char of the reached string is set to 't'; the knots reached so far stay.
		GameSlot.HasReachedStoryKnot = MyStrFunc.ChangeStrChar(GameSlot.HasReachedStoryKnot, targetUnlock, 't');
		PlayerPrefs.SetString("hasReachedStoryKnot3", GameSlot.HasReachedStoryKnot);
	}

	private void UnlockLargePartAndGotoEndingList()
	{
		UnlockLargePart();
		StopCoroutine("FromPlayingToEndingListCR");
		StartCoroutine("FromPlayingToEndingListCR");
	}

	/// <summary>
	/// Only yields each frame until about one second of frame time has passed, with no other
	/// effect.
	/// </summary>
	private IEnumerator GotoEndingListAndReturnToPlayingCR()
	{
		for (float t = 0f; t <= 1f; t += Time.deltaTime) {
			yield return 0;
		}
	}

	private void ResetAvatarAndOthers()
	{
		ResetAvatar();
		ResetInquiryBtn();
	}

	/// <summary>
	/// Puts every avatar back at avatarStartPosition, hidden, and marks all of them off, so
	/// SwitchStoryAvatar will then find no previous avatar.
	/// </summary>
	private void ResetAvatar()
	{
		for (int i = 1; i <= avatarList.Count; i++) {
			avatarIsOnList[i - 1] = false;
			avatarList[i - 1].transform.localPosition = avatarStartPosition;
			avatarList[i - 1].transform.localScale = Vector3.zero;
		}
	}

	/// <summary>
	/// Avatar ids are 1-based and 0 means none. The previous avatar is the first one marked on, and
	/// the new one comes from scenePrefabSwitchInt[1].
	/// </summary>
	private void SwitchStoryAvatar()
	{
		SwitchStoryAvatarPreId = 0;
		SwitchStoryAvatarCurId = GameSlot.current_mss.scenePrefabSwitchInt[1];

		for (int i = 1; i <= avatarList.Count; i++) {
			if (avatarIsOnList[i - 1]) {
				SwitchStoryAvatarPreId = i;
				break;
			}
		}

		// If the same avatar is already on, nothing is animated.
		if (SwitchStoryAvatarCurId > 0 && SwitchStoryAvatarCurId == SwitchStoryAvatarPreId) {
			return;
		}

		// The coroutines read SwitchStoryAvatarPreId and SwitchStoryAvatarCurId each frame, not
		// copies, so a later call changes which avatar a running animation moves.
		if (SwitchStoryAvatarPreId > 0) {
			avatarIsOnList[SwitchStoryAvatarPreId - 1] = false;
			StopCoroutine("SwitchStoryAvatarCR1");
			StartCoroutine("SwitchStoryAvatarCR1");
		}
		
		if (SwitchStoryAvatarCurId > 0) {
			avatarIsOnList[SwitchStoryAvatarCurId - 1] = true;
			StopCoroutine("SwitchStoryAvatarCR2");
			StartCoroutine("SwitchStoryAvatarCR2");
		}
	}

	/// <summary>
	/// Slides the old avatar 400 units left over about 0.7 s, then hides it and puts it back at the
	/// start position.
	/// </summary>
	private IEnumerator SwitchStoryAvatarCR1()
	{
		avatarList[SwitchStoryAvatarPreId - 1].transform.localScale = Vector3.one;
		avatarList[SwitchStoryAvatarPreId - 1].transform.localPosition = avatarStartPosition;

		for (float t = 0f; t <= 0.7f; t += Time.deltaTime) {
			// Each frame covers 8 × deltaTime of the remaining distance, capped at all of it. At
			// 60 fps that is about 13% per frame, which leaves roughly 1.5 of the 400 units after
			// 0.7 s.
			avatarList[SwitchStoryAvatarPreId - 1].transform.localPosition =
				Vector3.Lerp(avatarList[SwitchStoryAvatarPreId - 1].transform.localPosition, avatarStartPosition + new Vector3(-400, 0, 0), Mathf.Min(1, 8 * Time.deltaTime));
			yield return 0;
		}
		
		avatarList[SwitchStoryAvatarPreId - 1].transform.localScale = Vector3.zero;
		avatarList[SwitchStoryAvatarPreId - 1].transform.localPosition = avatarStartPosition;
	}
	
	/// <summary>
	/// The mirror of CR1: the new avatar starts 400 units left, eases in, and is snapped into place
	/// at the end.
	/// </summary>
	private IEnumerator SwitchStoryAvatarCR2()
	{
		avatarList[SwitchStoryAvatarCurId - 1].transform.localPosition = avatarStartPosition + new Vector3(-400, 0, 0);
		avatarList[SwitchStoryAvatarCurId - 1].transform.localScale = Vector3.one;

		for (float t = 0f; t <= 0.7f; t += Time.deltaTime) {
			avatarList[SwitchStoryAvatarCurId - 1].transform.localPosition =
				Vector3.Lerp(avatarList[SwitchStoryAvatarCurId - 1].transform.localPosition, avatarStartPosition, Mathf.Min(1, 8 * Time.deltaTime));
			yield return 0;
		}

		avatarList[SwitchStoryAvatarCurId - 1].transform.localPosition = avatarStartPosition;
		Debug.Log("avatar complete");
	}

	private void ResetInquiryBtn()
	{
		GameSlot.IsPreSentenceOpenInquiry = false;
		inquiryBtn.transform.localScale = Vector3.zero;
	}

	private void UpdateUnlockCalcText()
	{
		unlockcalctextText.text = "";
	}

	/// <summary>
	/// Animations start only when IsOpenInquiry changes between sentences. Both coroutines are
	/// stopped first so a show and a hide never run together.
	/// </summary>
	private void CheckInquiryBtn()
	{
		if (GameSlot.current_mss.IsOpenInquiry) {
			if (GameSlot.IsPreSentenceOpenInquiry == false) {
				StopCoroutine("ShowInquiryBtnCR");
				StopCoroutine("HideInquiryBtnCR");
				StartCoroutine("ShowInquiryBtnCR");
			}
			GameSlot.IsPreSentenceOpenInquiry = true;
		} else {
			if (GameSlot.IsPreSentenceOpenInquiry == true) {
				StopCoroutine("ShowInquiryBtnCR");
				StopCoroutine("HideInquiryBtnCR");
				StartCoroutine("HideInquiryBtnCR");
			}
			GameSlot.IsPreSentenceOpenInquiry = false;
		}
	}

	private IEnumerator ShowInquiryBtnCR()
	{
		inquiryBtn.transform.localScale = Vector3.zero;
		// The scale grows linearly over 0.5 s, and the final line makes sure it ends at exactly
		// one.
		for (float t = 0f; t <= 0.5f; t += Time.deltaTime) {
			inquiryBtn.transform.localScale = new Vector3(t / 0.5f, t / 0.5f, 1);
			yield return 0;
		}

		inquiryBtn.transform.localScale = Vector3.one;
	}

	private IEnumerator HideInquiryBtnCR()
	{
		inquiryBtn.transform.localScale = Vector3.one;
		for (float t = 0.5f; t >= 0f; t -= Time.deltaTime) {
			inquiryBtn.transform.localScale = new Vector3(t / 0.5f, t / 0.5f, 1);
			yield return 0;
		}

		inquiryBtn.transform.localScale = Vector3.zero;
	}

	/// <summary>
	/// Runs at most once until hasSwitchedPlayingBack is cleared again. That flag is set even when
	/// no change is needed, and nothing starts while a fade is running.
	/// </summary>
	private void SwitchPlayingBack()
	{
		//检测：开启切换、未切换中、需要切换
		if (!GameSlot.hasSwitchedPlayingBack && !isSwitchingPlayingBackCR) {
			GameSlot.hasSwitchedPlayingBack = true;
			for (int i = 1; i <= playingBackLayer_list.Count; i++) {
				// The current background is the first layer with x scale above 0.1. If none is
				// visible, preSceneBackPicId keeps its earlier value.
				if (playingBackLayer_list[i - 1].transform.localScale.x > 0.1f) {
					preSceneBackPicId = i;
					break;
				}
			}

			if (preSceneBackPicId != GameSlot.current_mss.scenePrefabSwitchInt[0]) {
				isSwitchingPlayingBackCR = true;
				StopCoroutine("SwitchPlayingBackCR");
				StartCoroutine("SwitchPlayingBackCR");
			}
		}
	}

	/// <summary>
	/// Fades a black mask in over about 1 s, swaps the two layers while the screen is fully black,
	/// then fades the mask out over about 1 s. The busy flag is cleared only at the very end.
	/// </summary>
	private IEnumerator SwitchPlayingBackCR()
	{
		int preId = preSceneBackPicId;
		int nextId = GameSlot.current_mss.scenePrefabSwitchInt[0];

		playingBackLayer_list[preId - 1].transform.localScale = Vector3.one;
		playingBackLayer_list[nextId - 1].transform.localScale = Vector3.zero;
		playingBackLayer_mask_image.color = new Color(0, 0, 0, 0);

		for (float t = 0f; t <= 1f; t += Time.deltaTime) {
			playingBackLayer_mask_image.color = new Color(0, 0, 0, t);
			yield return 0;
		}

		playingBackLayer_mask_image.color = new Color(0, 0, 0, 1);
		playingBackLayer_list[preId - 1].transform.localScale = Vector3.zero;
		playingBackLayer_list[nextId - 1].transform.localScale = Vector3.one;

		for (float t = 1f; t >= 0f; t -= Time.deltaTime) {
			playingBackLayer_mask_image.color = new Color(0, 0, 0, t);
			yield return 0;
		}

		playingBackLayer_mask_image.color = new Color(0, 0, 0, 0);

		isSwitchingPlayingBackCR = false;
	}
	
	/// <summary>
	/// The instant form of the switch: hides every layer and shows only the target layer.
	/// </summary>
	private void UpdatePlayingBack()
	{
		int targetId = GameSlot.current_mss.scenePrefabSwitchInt[0];
		
		for (int i = 1; i <= playingBackLayer_list.Count; i++) {
			playingBackLayer_list[i - 1].transform.localScale = Vector3.zero;
		}

		playingBackLayer_list[targetId - 1].transform.localScale = Vector3.one;
	}

	public void SubmitInquiry()
	{
		if (GameSlot.current_mss.caseItemIdList.Count > 0) {
			// Acts only when the first value of the first case item list is -7, and only once
			// while HasClickSubmitInquiry stays false.
			if (GameSlot.current_mss.caseItemIdList[0][0] == -7) {
				if (!GameSlot.HasClickSubmitInquiry) {
					Debug.Log("开始跳转");
					GameSound.PlaySystemSound(8);
					GameSlot.HasClickSubmitInquiry = true;
					// x and y of toPart[0] are passed in the same slots as the large and small
					// part numbers in the 1000000-range order.
					GameSlot.StoryJumpTo(GameSlot.current_mss.toPart[0].x, GameSlot.current_mss.toPart[0].y, false);
					GameSlot.StartNewSentence();
				}
			}
		}
	}
	
}
