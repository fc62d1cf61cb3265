/*
 * Drives the story and dialogue display frame by frame, the mission text and marks, and the entry
 * to the stage fight mode. The per-frame methods read and write the shared sentence state and
 * timer held in GameSlot. Each sentence moves from start_new_sentence through bubbleShift, reading
 * and wait, and then the next sentence is started. The switches between play and story are
 * flag-driven: a set flag is consumed once and a coroutine runs the curtain, UI hiding and
 * background setup. The fight methods build the hero and enemies and then, each frame, spawn
 * bullets from their ready skill queues.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class COPanelList : MonoBehaviour {

	/**********************************/
	// 说话内容更新逻辑
	/**********************************/
	private void UpdateShowStorySpeak () {
		// While a switch from play into story is still pending, no sentence advances;
		// UpdateShowStoryParagraph consumes that flag first.
		if (GameSlot.toChangeFromPlayingToStory) {
			return;
		}
		// In the story scene state, speech bubbles are removed every frame, so only the paragraph
		// text shows.
		if (GameStatus.CurrentSceneState == SceneState.playing_story) {
			ClearAllBubble ();
		}
		if (GameSlot.currentSentenceState == SentenceState.start_new_sentence) {
			// A story sentence stays in start_new_sentence until toContinueStory is set, and then
			// goes straight to reading without a bubble shift.
			if (GameSlot.current_mss.sentenceType == (int)SentenceType.story) {
				if (GameSlot.toContinueStory) {
					GameSlot.currentSentenceState = SentenceState.reading;
					GameSlot.currentSentenceTime = GameSlot.textFlowTime;
				}
			} else {
				// Every other type first creates its bubble or chapter back, then spends
				// bubbleShiftInTime in the shift phase, which moves the older bubbles.
				CheckNewSpeakBubble ();
				SwitchStoryAvatar ();
				CheckInquiryBtn ();
				GameSlot.currentSentenceState = SentenceState.bubbleShift;
				GameSlot.currentSentenceTime = GameSlot.bubbleShiftInTime;
			}
		} else {
			// Choice and mission sentences run their timer only while not at the end of a part;
			// any other type is never advanced here.
			if (GameSlot.current_mss.sentenceType == (int)SentenceType.speak || GameSlot.current_mss.sentenceType == (int)SentenceType.story
				|| (GameSlot.current_mss.sentenceType == (int)SentenceType.choice && (!GameSlot.justEndOfPart))
				|| (GameSlot.current_mss.sentenceType == (int)SentenceType.mission && (!GameSlot.justEndOfPart))
				|| GameSlot.current_mss.sentenceType == (int)SentenceType.confirmToStart) {
				// The timer drops by the frame time plus the rush power. It is frozen only in the
				// wait phase under manual reading, where RushReadStory zeroes it instead.
				if ((GameSlot.currentSentenceState != SentenceState.wait) || (!GameSlot.IsRealManualRead)) {
					GameSlot.currentSentenceTime -= Time.deltaTime + GameSlot.RealReadRushPower;
				}
				if (GameSlot.currentSentenceTime <= 0) {
					if (GameSlot.currentSentenceState == SentenceState.bubbleShift) {
						// Calling the fade with the time set to 0 first snaps every bubble to its
						// final slot, so no bubble is left mid-move when the shift ends early.
						if (GameSlot.current_mss.sentenceType == (int)SentenceType.speak) {
							GameSlot.currentSentenceTime = 0;
							UpdateFadeOutSpeakBubbles ();
						}
						GameSlot.currentSentenceState = SentenceState.reading;
						GameSlot.currentSentenceTime = GameSlot.textFlowTime;
						if (GameSlot.current_mss.sentenceType == (int)SentenceType.speak) {
							// Once the shift is over, slot 5 holds the bubble that has scrolled
							// out, and that slot is dropped.
							ClearFarBubble ();
						}
						if (GameSlot.current_mss.sentenceType == (int)SentenceType.confirmToStart) {
							// A confirmToStart sentence gets 2 extra seconds of reading before its
							// wait begins.
							GameSlot.currentSentenceTime += 2.0f;
						}
					} else if (GameSlot.currentSentenceState == SentenceState.reading) {
						// At the end of reading the full text is set, so any characters that the
						// per-frame reveal had not reached yet still show.
						if (GameSlot.current_mss.sentenceType == (int)SentenceType.speak) {
							bubbleUnitArray [0].sentenceText.text = bubbleUnitArray [0].fullStr;
						} else if (GameSlot.current_mss.sentenceType == (int)SentenceType.story) {
							// This matches UpdateSpeakParagraph: a story sentence with a speaker
							// shows that speaker in the title, and otherwise the sentence in the
							// paragraph.
							if (GameSlot.current_mss.speaker != "") {
								storyParagraphTitleStrText.text = GameSlot.current_mss.speaker;
							} else {
								storyParagraphStrText.text = GameSlot.current_mss.sentence;
							}
						}
						GameSlot.currentSentenceState = SentenceState.wait;
						// The pause after a sentence is stored in milliseconds; for example, 1500
						// gives a wait of 1.5 s.
						GameSlot.currentSentenceTime = GameSlot.current_mss.msAfterSentence * 0.001f;
					} else {
						// When the wait ends mid-part, the next id is started. At the end of a
						// part an auto jump is taken if the sentence has one, and otherwise a
						// switch case is checked; with neither, the state stays in wait.
						if (!GameSlot.justEndOfPart) {
							GameSlot.currentSentenceId++;
							GameSlot.StartNewSentence ();
						} else {
							if (GameSlot.current_mss.canAutoJump) {
								GameSlot.StoryJumpTo (GameSlot.current_mss.autoJumpTo.x, GameSlot.current_mss.autoJumpTo.y, false);
								GameSlot.StartNewSentence ();
							} else if (GameSlot.HasSwitch) {
								GameSlot.CheckSwitchCase ();
							}
						}
					}
				} else {
					// While the timer runs, speak sentences animate the bubble shift or reveal
					// text, and story sentences reveal the paragraph. Other types only count down.
					if (GameSlot.current_mss.sentenceType == (int)SentenceType.speak) {
						if (GameSlot.currentSentenceState == SentenceState.bubbleShift) {
							UpdateFadeOutSpeakBubbles ();
						} else if (GameSlot.currentSentenceState == SentenceState.reading) {
							UpdateSpeakBubble ();
						}
					} else if (GameSlot.current_mss.sentenceType == (int)SentenceType.story) {
						if (GameSlot.currentSentenceState == SentenceState.reading) {
							UpdateSpeakParagraph ();
						}
					}
				}
			}
		}
	}

	/**************************************/
	// 退出剧情逻辑
	/**************************************/
	private void CheckExitStoryParagraph () {
		// The flag is cleared before the exit starts, so the exit runs once for each request.
		if (GameSlot.toChangeFromStoryToPlaying) {
			GameSlot.toChangeFromStoryToPlaying = false;
			StartExitStoryParagraph ();
		}
	}
	private void StartExitStoryParagraph () {
		// Stopping by name first means a second request restarts the exit instead of running two
		// in parallel.
		StopCoroutine ("ExitStoryParagraphCR");
		StartCoroutine ("ExitStoryParagraphCR");
	}
	private IEnumerator ExitStoryParagraphCR () {
		// The curtain runs for 2 s, and about 0.5 s into it the play UI starts to return and the
		// story layers collapse.
		float curtainOutTime = 2f;
		StartCoroutine ("CurtainInOut", curtainOutTime);
		for (float t = 0.5f; t >= 0; t -= Time.deltaTime) {
			yield return 0;
		}
		// A hide or unhide still running is stopped first; both are started by name, so the stops
		// reach them.
		StopCoroutine ("HidePlayingUIUnitsCR");
		StopCoroutine ("UnHidePlayingUIUnitsCR");
		StartCoroutine ("UnHidePlayingUIUnitsCR");
		// An x scale of 0 hides the story background layers without deactivating them.
		storyParagraphBackLayer.transform.localScale = new Vector3 (0f, 1f, 1f);
		storyParagraphBackBack.transform.localScale = new Vector3 (0f, 1f, 1f);
		GameStatus.canControl = true;
	}
	// 更新进入剧情的逻辑
	private void UpdateShowStoryParagraph () {
		// The flag is consumed, and the texts are blanked, so the last paragraph does not flash
		// while the curtain comes in.
		if (GameSlot.toChangeFromPlayingToStory) {
			GameSlot.toChangeFromPlayingToStory = false;
			// 清理文本
			storyParagraphStrText.text = "";
			storyParagraphTitleStrText.text = "";
			// 协程过场
			StopCoroutine ("StoryParagraphAnimationCRFull");
			StartCoroutine (StoryParagraphAnimationCRFull ());
		}
	}
	private IEnumerator StoryParagraphAnimationCRFull () {
		float curtainInTime = 1f;
		StartCoroutine ("CurtainInOut", curtainInTime);
		StopCoroutine ("UnHidePlayingUIUnitsCR");
		StopCoroutine ("HidePlayingUIUnitsCR");
		StartCoroutine ("HidePlayingUIUnitsCR");
		// This wait is about 1 s, and shorter under rushing, because the rush power is added to
		// each frame step.
		for (float t = 0f; t <= 1f; t += Time.deltaTime + GameSlot.RealReadRushPower) {
			yield return 0;
		}
		// 换背景图
		Destroy (storyParaBack);
		storyParaBack = null;
		// diaBoxType is 1-based; type 1 selects the first prefab.
		storyParaBack = Instantiate (storyParaBackPrefab [GameSlot.current_mss.diaBoxType - 1], storyParagraphBackLayer.transform);
		// 全屏
		storyParagraphBackLayer.transform.localScale = new Vector3 (1f, 1f, 1f);
		storyParagraphBackBack.transform.localScale = new Vector3 (1f, 1f, 1f);
		// 改字体颜色
		storyParagraphTitleStrText.color = GameSlot.current_mss.speakerFontColor;
		storyParagraphStrText.color = GameSlot.current_mss.sentenceFontColor;
		// 开始剧情朗读步骤
		GameSlot.currentSentenceState = SentenceState.reading;
		GameSlot.currentSentenceTime = GameSlot.textFlowTime;
	}
	private IEnumerator HidePlayingUIUnitsCR () {
		// Each frame moves a fraction min(1, 15·dt) of the remaining way toward zero. At 60 fps
		// that is 0.25, and after 0.7 s only a tiny remainder is left, which the assignments after
		// the loop clear.
		for (float t = 0f; t <= 0.7f; t += Time.deltaTime) {
			playingPanelMission.transform.localScale = Vector3.Lerp (playingPanelMission.transform.localScale, Vector3.zero, Mathf.Min (1f, 15f * Time.deltaTime));
			playingPanelItemCell.transform.localScale = Vector3.Lerp (playingPanelItemCell.transform.localScale, Vector3.zero, Mathf.Min (1f, 15f * Time.deltaTime));
			playingPanelBagInfo.transform.localScale = Vector3.Lerp (playingPanelBagInfo.transform.localScale, Vector3.zero, Mathf.Min (1f, 15f * Time.deltaTime));
			playingPanelPausePanel.transform.localScale = Vector3.Lerp (playingPanelPausePanel.transform.localScale, Vector3.zero, Mathf.Min (1f, 15f * Time.deltaTime));
			yield return 0;
		}
		playingPanelMission.transform.localScale = Vector3.zero;
		playingPanelItemCell.transform.localScale = Vector3.zero;
		playingPanelBagInfo.transform.localScale = Vector3.zero;
		playingPanelPausePanel.transform.localScale = Vector3.zero;
	}
	private IEnumerator UnHidePlayingUIUnitsCR () {
		for (float t = 0f; t <= 0.7f; t += Time.deltaTime) {
			// This uses the same eased approach as the hide, toward full scale.
			playingPanelMission.transform.localScale = Vector3.Lerp (playingPanelMission.transform.localScale, Vector3.one, Mathf.Min (1f, 15f * Time.deltaTime));
			playingPanelItemCell.transform.localScale = Vector3.Lerp (playingPanelItemCell.transform.localScale, Vector3.one, Mathf.Min (1f, 15f * Time.deltaTime));
			playingPanelBagInfo.transform.localScale = Vector3.Lerp (playingPanelBagInfo.transform.localScale, Vector3.one, Mathf.Min (1f, 15f * Time.deltaTime));
			playingPanelPausePanel.transform.localScale = Vector3.Lerp (playingPanelPausePanel.transform.localScale, Vector3.one, Mathf.Min (1f, 15f * Time.deltaTime));
			yield return 0;
		}
		playingPanelMission.transform.localScale = Vector3.one;
		playingPanelItemCell.transform.localScale = Vector3.one;
		playingPanelBagInfo.transform.localScale = Vector3.one;
		playingPanelPausePanel.transform.localScale = Vector3.one;
	}
	private IEnumerator ShowPlayingUIItemAndMissionCR () {
		// The panels are placed at their hidden position first, so the slide always starts
		// offscreen, wherever an earlier slide stopped.
		playingPanelMission.transform.localPosition = playingPanelMissionHidePosition;
		playingPanelItemCell.transform.localPosition = playingPanelItemCellHidePosition;
		// 从左侧推出这个panel
		for (float t = 0f; t <= 0.7f; t += Time.deltaTime) {
			playingPanelMission.transform.localPosition = Vector3.Lerp (playingPanelMission.transform.localPosition, playingPanelMissionShowPosition, Mathf.Min (1f, 15f * Time.deltaTime));
			playingPanelItemCell.transform.localPosition = Vector3.Lerp (playingPanelItemCell.transform.localPosition, playingPanelItemCellShowPosition, Mathf.Min (1f, 15f * Time.deltaTime));
			yield return 0;
		}
		playingPanelMission.transform.localPosition = playingPanelMissionShowPosition;
		playingPanelItemCell.transform.localPosition = playingPanelItemCellShowPosition;
		// isHidingPanel is cleared only after the panels reach their shown position; the hide sets
		// it at its start.
		GameSlot.isHidingPanel = false;
	}
	private IEnumerator HidePlayingUIItemAndMissionCR () {
		GameSlot.isHidingPanel = true;
		playingPanelMission.transform.localPosition = playingPanelMissionShowPosition;
		playingPanelItemCell.transform.localPosition = playingPanelItemCellShowPosition;
		// 推到左边移出这个panel
		for (float t = 0f; t <= 0.7f; t += Time.deltaTime) {
			playingPanelMission.transform.localPosition = Vector3.Lerp (playingPanelMission.transform.localPosition, playingPanelMissionHidePosition, Mathf.Min (1f, 15f * Time.deltaTime));
			playingPanelItemCell.transform.localPosition = Vector3.Lerp (playingPanelItemCell.transform.localPosition, playingPanelItemCellHidePosition, Mathf.Min (1f, 15f * Time.deltaTime));
			yield return 0;
		}
		playingPanelMission.transform.localPosition = playingPanelMissionHidePosition;
		playingPanelItemCell.transform.localPosition = playingPanelItemCellHidePosition;
	}

	private void UpdateSpeakParagraph () {
		// The time already shown is the full flow time minus the remaining timer. The count of
		// characters is that time divided by the per-character delay in seconds, rounded up. For
		// example, msPerWord 100 and 0.35 s shown give ceil(3.5), which is 4 characters.
		float alreadyShowTime = GameSlot.textFlowTime - GameSlot.currentSentenceTime;
		if (GameSlot.current_mss.speaker != "") {
			storyParagraphTitleStrText.text = GameSlot.current_mss.speaker.Substring (0, Mathf.CeilToInt (alreadyShowTime / (GameSlot.current_mss.msPerWord * 0.001f)));
			// Only one of the two texts is filled at a time, and the other is blanked.
			storyParagraphStrText.text = "";
		} else {
			storyParagraphStrText.text = GameSlot.current_mss.sentence.Substring (0, Mathf.CeilToInt (alreadyShowTime / (GameSlot.current_mss.msPerWord * 0.001f)));
			storyParagraphTitleStrText.text = "";
		}
	}
	private void UpdateSpeakBubble () {
		// With no bubble created yet, slot 0 has nothing to reveal.
		if (newBubbleList.Count <= 0) {
			return;
		}
		float alreadyShowTime = GameSlot.textFlowTime - GameSlot.currentSentenceTime;
		bubbleUnitArray [0].transform.localScale = new Vector3 (1f, 1f, 1f);
		// This is the same reveal as the paragraph, but it uses the bubble's own speed in
		// milliseconds per character.
		bubbleUnitArray [0].sentenceText.text = bubbleUnitArray [0].fullStr.Substring (0, Mathf.CeilToInt (alreadyShowTime / (bubbleUnitArray [0].speed * 0.001f)));
	}
	private void UpdateFadeOutSpeakBubbles () {
		// k is the remaining shift time, counting down to 0, where every bubble reaches its final
		// layout.
		float k = GameSlot.currentSentenceTime;
		if (bubbleArray [5] != null) {
			// The oldest slot shrinks to nothing as k falls to 0.
			bubbleArray [5].transform.localScale = new Vector3 (k * 0.7f, k * 0.7f, 1f);
		}
		for (int i = 5; i >= 3; i--) {
			if (bubbleArray [i - 1] != null) {
				bubbleArray [i - 1].transform.localScale = new Vector3 (0.7f, 0.7f, 1f);
				// Slots 2 to 4 step down one bubbleHeight per slot, and the shared offset of -(1 -
				// 2k) * bubbleHeight goes from 0 to -bubbleHeight as k drops, so the stack scrolls together.
				bubbleArray [i - 1].transform.localPosition = bubbleUnitArray [i - 1].startPosition + new Vector3 (displaySideWidth * bubbleUnitArray [i - 1].displaySide, -(i - 2) * bubbleHeight - (1f - k * 2) * bubbleHeight, 0f);
			}
		}
		// Slot 1 shrinks from 1.0 to 0.7 and slides sideways to its display side. For example, at
		// k = 0.5 it has scale 0.85, half the side offset and no vertical offset yet.
		if (bubbleArray [1] != null) {
			bubbleArray [1].transform.localScale = new Vector3 (0.7f + k * 0.3f, 0.7f + k * 0.3f, 1f);
			bubbleArray [1].transform.localPosition = bubbleUnitArray [1].startPosition + new Vector3 ((1f - k) * displaySideWidth * bubbleUnitArray [1].displaySide, -(1f - k * 2) * bubbleHeight, 0f);
		}
		if (bubbleArray [0] != null) {
			// The newest bubble grows from 0 to full size as k goes from 0.5 to 0.
			bubbleArray [0].transform.localScale = new Vector3 ((0.5f - k) * 2, (0.5f - k) * 2, 1f);
		}
	}
	/**********************************/
	// 新气泡
	/**********************************/
	private void CheckNewSpeakBubble () {
		// A confirmToStart sentence places a chapter back at x = -1000 on the chapter layer
		// instead of a bubble, and leaves the bubble slots untouched.
		if (GameSlot.current_mss.sentenceType == (int)SentenceType.confirmToStart) {
			GameObject newBack = Instantiate (chapterBackPrefab, chapterStageLayer.transform);
			newBack.transform.localPosition = new Vector3 (-1000f, 0f, 0f);
			newBack.GetComponent<SpeakBubbleUnit> ().StartAnimation (GameSlot.current_mss);
		} else if (GameSlot.current_mss.sentenceType == (int)SentenceType.speak) {
			newBubbleList.Add (Instantiate (bubblePrefab [GameSlot.current_mss.diaBoxType - 1], LayerSpeakCenter.transform));
			// The bubble starts at the slot 1 start position, with x mirrored by the sentence
			// side.
			newBubbleList [newBubbleList.Count - 1].transform.localPosition = new Vector3 (startBubblePosition [1].x * GameSlot.current_mss.side, startBubblePosition [1].y, startBubblePosition [1].z);
			bubbleUnitList.Add (newBubbleList [newBubbleList.Count - 1].GetComponent<SpeakBubbleUnit> ());
			bubbleUnitList [bubbleUnitList.Count - 1].StartAnimation (GameSlot.current_mss);
			// At most six bubble objects are kept; above that, the oldest, at list position 1, is
			// destroyed.
			if (newBubbleList.Count > 6) {
				ClearBubble (1);
			}
			// Every slot moves one place toward the end and the last one falls off, so slot 0 is
			// free for the new bubble. The fade then animates this shift.
			for (int i = bubbleArray.Length; i >= 2; i--) {
				bubbleArray [i - 1] = bubbleArray [i - 2];
				bubbleUnitArray [i - 1] = bubbleUnitArray [i - 2];
			}
			bubbleArray [0] = newBubbleList [newBubbleList.Count - 1];
			bubbleUnitArray [0] = bubbleUnitList [bubbleUnitList.Count - 1];
		}
	}
	/// <summary>
	/// A tap on the locked board, or on the rush button. In manual reading a sentence that has been
	/// read waits for it and goes on. Otherwise it rushes the reading: each tap adds 0.02 s a frame
	/// to the story's timers, up to 0.1, and CheckUIHintDisplay lets it fall back to the default
	/// reading speed.
	/// </summary>
	public void RushReadStory () {
		if (GameSlot.currentSentenceState == SentenceState.wait && GameSlot.IsRealManualRead) {
			GameSlot.hasClickManualComplete = true;
			GameSlot.currentSentenceTime = 0;
		} else {
			GameSlot.playerReadRushPower = Mathf.Min (0.1f, Mathf.Max (GameSlot.playerReadRushPower, GameSlot.defaultReadSpeed) + 0.02f);
		}
	}
	private void ClearFarBubble () {
		// The object count is cut to five before slot 5 is nulled, so the dropped slot and the
		// oldest object go together.
		if (newBubbleList.Count > 5) {
			ClearBubble (1);
		}
		bubbleArray [5] = null;
		bubbleUnitArray [5] = null;
	}
	// 清理不需要的气泡
	private void CheckClear () {
		// Bubbles are removed in any scene state other than the play, play overlay, story, volume
		// and transition states listed here.
		if ((GameStatus.CurrentSceneState != SceneState.playing) &&
			(GameStatus.CurrentSceneState != SceneState.playing_infopanel) &&
			(GameStatus.CurrentSceneState != SceneState.playing_chapter) &&
			(GameStatus.CurrentSceneState != SceneState.playing_historySentences) &&
			(GameStatus.CurrentSceneState != SceneState.playing_loadlist) &&
			(GameStatus.CurrentSceneState != SceneState.playing_pause) &&
			(GameStatus.CurrentSceneState != SceneState.playing_savelist) &&
			(GameStatus.CurrentSceneState != SceneState.playing_story) &&
			(GameStatus.CurrentSceneState != SceneState.volume_setting) &&
			(GameStatus.CurrentSceneState != SceneState.transing)) {
			ClearAllBubble ();
		}
	}
	private void ClearAllBubble () {
		// Removal goes from the end back to the start, so the 1-based indices still valid stay
		// correct as items are removed.
		for (int i = newBubbleList.Count; i >= 1; i--) {
			ClearBubble (i);
		}
		// All six slots are nulled, so the fade and reveal do not touch destroyed objects.
		for (int i = 1; i <= 6; i++) {
			bubbleArray [i - 1] = null;
			bubbleUnitArray [i - 1] = null;
		}
	}
	private void ClearBubble (int id) {
		// The id is 1-based. The object is destroyed, and its entry in both parallel lists is
		// removed at the same index, so they stay aligned.
		Destroy (newBubbleList [id - 1]);
		newBubbleList [id - 1] = null;
		newBubbleList.RemoveAt (id - 1);
		bubbleUnitList [id - 1] = null;
		bubbleUnitList.RemoveAt (id - 1);
	}

	/**********************************/
	// 任务显示逻辑
	/**********************************/

	// 检测任务是否被改变了
	private void CheckMissionDisplay () {
		// Only one change is handled per call: a completed mark wins over a failed mark, which
		// wins over a plain list change. Both marks reload the list text themselves.
		if (GameSlot.missionCheckedToShow) {
			StartShowCheckMark ();
		} else if (GameSlot.missionFailedToShow) {
			Debug.Log ("failed mission");
			StartShowFailMark ();
		} else if (GameSlot.missionListChanged) {
			StartMissionTextShowing (GameSlot.GetMissionListStr ());
		}
	}
	// 类似说话的字体文字显示并显示黄框
	private void StartMissionTextShowing (string str) {
		// The change flag is cleared first, so the next frame does not restart the reveal.
		GameSlot.missionListChanged = false;
		try {
			Color tempColor;
			// The colour is assigned even if the parse fails, and then it is the default colour
			// that TryParseHtmlString writes out.
			ColorUtility.TryParseHtmlString ("#C1A387", out tempColor);
			currentMissionText.color = tempColor;
		} catch {

		}
		// Stopping by name before starting means only one reveal writes to the text at a time.
		StopCoroutine ("MissionTextShowing");
		StartCoroutine ("MissionTextShowing", str);
	}
	private IEnumerator MissionTextShowing (string str) {
		GameSlot.hasCompleteMissionShowing = false;

		// Characters appear 0.15 s apart; a 10-character list takes 1.5 s. An empty string runs
		// once, with Substring(0, 0).
		for (float t = 0f; t <= str.Length * 0.15f; t += Time.deltaTime) {
			currentMissionText.text = str.Substring (0, Mathf.CeilToInt (t / 0.15f));
			yield return 0;
		}
		GameSlot.hasCompleteMissionShowing = true;
	}

	// 显示完成动画
	private void StartShowCheckMark () {
		GameSlot.missionCheckedToShow = false;
		GameSlot.missionListChanged = false;
		StopCoroutine ("ShowingCheckMark");
		StartCoroutine ("ShowingCheckMark");
	}
	private IEnumerator ShowingCheckMark () {
		// For 0 to 0.5 s the mark grows from 0 to full size while wobbling ±20 degrees, then it
		// holds for 0.5 s.
		for (float t = 0f; t <= 0.5f; t += Time.deltaTime) {
			missionCheck.transform.localScale = new Vector3 (t * 2f, t * 2f, 1f);
			missionCheck.transform.localRotation = Quaternion.Euler (0f, 0f, 20f * Mathf.Cos (Time.time * 10));
			yield return 0;
		}
		for (float t = 0.5f; t <= 1f; t += Time.deltaTime) {
			missionCheck.transform.localScale = Vector3.one;
			missionCheck.transform.localRotation = Quaternion.Euler (0f, 0f, 20f * Mathf.Cos (Time.time * 10));
			yield return 0;
		}
		// The list text restarts at the 1 s point, after the mark has been seen, and then the mark
		// shrinks back to 0 by 1.5 s.
		StopCoroutine ("MissionTextShowing");
		StartCoroutine ("MissionTextShowing", GameSlot.GetMissionListStr ());
		for (float t = 1f; t <= 1.5f; t += Time.deltaTime) {
			missionCheck.transform.localScale = new Vector3 ((1.5f - t) * 2f, (1.5f - t) * 2f, 1f);
			missionCheck.transform.localRotation = Quaternion.Euler (0f, 0f, 20f * Mathf.Cos (Time.time * 10));
			yield return 0;
		}
		missionCheck.transform.localScale = new Vector3 (0f, 0f, 1f);
	}
	private void StartShowFailMark () {
		// This follows the same timeline as the completed mark, with the failure mark.
		GameSlot.missionFailedToShow = false;
		GameSlot.missionListChanged = false;
		StopCoroutine ("ShowingFailMark");
		StartCoroutine ("ShowingFailMark");
	}
	private IEnumerator ShowingFailMark () {
		for (float t = 0f; t <= 0.5f; t += Time.deltaTime) {
			missionFail.transform.localScale = new Vector3 (t * 2f, t * 2f, 1f);
			missionFail.transform.localRotation = Quaternion.Euler (0f, 0f, 20f * Mathf.Cos (Time.time * 10));
			yield return 0;
		}
		for (float t = 0.5f; t <= 1f; t += Time.deltaTime) {
			missionFail.transform.localScale = Vector3.one;
			missionFail.transform.localRotation = Quaternion.Euler (0f, 0f, 20f * Mathf.Cos (Time.time * 10));
			yield return 0;
		}
		StopCoroutine ("MissionTextShowing");
		StartCoroutine ("MissionTextShowing", GameSlot.GetMissionListStr ());
		for (float t = 1f; t <= 1.5f; t += Time.deltaTime) {
			missionFail.transform.localScale = new Vector3 ((1.5f - t) * 2f, (1.5f - t) * 2f, 1f);
			missionFail.transform.localRotation = Quaternion.Euler (0f, 0f, 20f * Mathf.Cos (Time.time * 10));
			yield return 0;
		}
		missionFail.transform.localScale = new Vector3 (0f, 0f, 1f);
	}
	// 放弃当前的剧情列表任务
	public void GiveUpStoryMission () {
		GameSlot.missionCompleteCheckCD = 0f;
	}
	// 检测剧情是否结束
	private void CheckMissionComplete () {
		GameSlot.CheckMissionComplete ();
	}

	/*****************************************/
	// 切换场景战斗
	/*****************************************/
	private void GotoSCFight (int stageId) {
		SwitchStoryAvatar ();
		// If an inquiry button was opened by the previous sentence, it is hidden before the fight
		// panel opens.
		if (GameSlot.IsPreSentenceOpenInquiry) {
			StopCoroutine ("ShowInquiryBtnCR");
			StopCoroutine ("HideInquiryBtnCR");
			StartCoroutine ("HideInquiryBtnCR");
		}
		GameSlot.IsPreSentenceOpenInquiry = false;
		// The stage must be stored before InitSCFight, because the hero bonus lookup there reads
		// SCFightCurrentStage and not its argument.
		SCFightCurrentStage = stageId;
		InitSCFight (stageId);
		SCFightPanel.transform.localScale = Vector3.one;
		GameStatus.CurrentSceneState = SceneState.playing_stopchange_fight;
	}
	private void InitSCFight (int stageId) {
		// Stage ids are 1-based. The mode panel shows only when the stage's canSwitchFightMode is
		// 1.
		if (MapDataLib.SCFightStageLib.stageList [stageId - 1].canSwitchFightMode == 1) {
			SCFightModePanel.transform.localScale = Vector3.one;
		} else {
			SCFightModePanel.transform.localScale = Vector3.zero;
		}
		SCFightBigSkillCDTime = 0f;
		SCFightBigSkillBar.transform.localScale = Vector3.zero;
		SCFightBigSkillBall.transform.localScale = Vector3.zero;
		// Round, cooldown and the enemy and bullet lists are reset before the new round spawns, so
		// nothing carries over into the stage.
		SCFightCurrentRound = 1;
		SCFightEnemyList.Clear ();
		SCFightEnemyDataList.Clear ();
		SCFightBullets.Clear ();
		SCFightBulletsData.Clear ();
		// The hero always uses entry 1 of the role prefabs and of the hero data, and it starts in
		// mode 2.
		SCFightHero = Instantiate (SCFightRolePrefab [1], SCFightPanel.transform);
		SCFightHeroData = SCFightHero.GetComponent<AniRole> ();
		SCFightCurrentMode = 2;
		SCFightHeroData.Init (MapDataLib.SCFightStageLib.heroData [1], MapDataLib.SCFightStageLib.stageList [SCFightCurrentStage - 1].heroBonus);
		SCFightModeArrow.transform.localPosition = new Vector3 (0f, 36f, 0f);
		StopCoroutine ("GotoSCFightHeroEnterCR");
		StartCoroutine ("GotoSCFightHeroEnterCR");
		SCFightInitNewEnemyRound (SCFightCurrentStage, SCFightCurrentRound);
	}
	private IEnumerator GotoSCFightHeroEnterCR () {
		SCFightHero.transform.localPosition = SCFightHeroEnterPosition;
		for (float t = 0; t <= 1f; t += Time.deltaTime) {
			// The hero eases toward its start position by min(1, 8·dt) of the remaining distance
			// each frame for 1 s, then snaps there and clears the system order flag.
			SCFightHero.transform.localPosition = Vector3.Lerp (SCFightHero.transform.localPosition, SCFightHeroStartPosition, Mathf.Min (1f, 8f * Time.deltaTime));
			yield return 0;
		}
		SCFightHero.transform.localPosition = SCFightHeroStartPosition;
		GameSlot.isSystemOrderFunctionOn = false;
	}
	private IEnumerator GotoSCFightEnemyEnterCR () {
		for (int i = 1;
			i <= SCFightEnemyList.Count;
			i++) {
			// Enemy i uses entry i of both position arrays, so those arrays need at least as many
			// entries as there are enemies.
			SCFightEnemyList [i - 1].transform.localPosition = SCFightEnemyEnterPosition [i - 1];
		}
		for (float t = 0; t <= 1f; t += Time.deltaTime) {
			for (int i = 1; i <= SCFightEnemyList.Count; i++) {
				SCFightEnemyList [i - 1].transform.localPosition = Vector3.Lerp (SCFightEnemyList [i - 1].transform.localPosition, SCFightEnemyStartPosition [i - 1], Mathf.Min (1f, 8f * Time.deltaTime));
			}
			yield return 0;
		}
		for (int i = 1; i <= SCFightEnemyList.Count; i++) {
			SCFightEnemyList [i - 1].transform.localPosition = SCFightEnemyStartPosition [i - 1];
		}
		GameSlot.isSystemOrderFunctionOn = false;
	}
	private void UpdateSCFight () {
		string tempStr = "";
		// If the status text cannot be built, the scene state is printed and the frame goes on.
		try {
			tempStr = SCFightHeroData.OutputStr;
			for (int i = 1; i <= SCFightEnemyDataList.Count; i++) {
				tempStr += ("\n" + SCFightEnemyDataList [i - 1].OutputStr);
			}
			SCFightInfoText.text = tempStr;
		} catch {
			TextBullet.printErrorInfoBullet ("Current Scene State = " + GameStatus.CurrentSceneState);
		}
		// debug
		if (GameSlot.SCFightCheatCode > 0) {
			if (GameSlot.SCFightCheatCode == 1) {
				SCFightHeroData.HP = SCFightHeroData.HPMAX;
			} else {
				SCFightHeroData.HPMAX = SCFightHeroData.HPMAX * 2;
				SCFightHeroData.atk = SCFightHeroData.atk * 2;
				SCFightHeroData.def = SCFightHeroData.def * 2;
				SCFightModePanel.transform.localScale = Vector3.zero;
			}
			GameSlot.SCFightCheatCode = 0;
		}
		// end debug
		SCFightHeroData.Update ();
		// Only the first ready hero skill is used each frame. It fires one bullet at each enemy,
		// starting from the last enemy and stopping after three.
		if (SCFightHeroData.readyList.Count > 0) {
			int tempFireBeamNumber = 0;
			for (int i = SCFightEnemyList.Count; i >= 1; i--) {
				// skillAniType is 1-based into the bullet prefabs.
				SCFightBullets.Add (Instantiate (SCFightBulletPrefab [(int)SCFightHeroData.readyList [0].skillAniType - 1], SCBulletLayer.transform));
				int tempBulletId = SCFightBullets.Count;
				SCFightBullets [tempBulletId - 1].transform.localPosition = SCFightHero.transform.localPosition;
				SCFightBulletsData.Add (SCFightBullets [tempBulletId - 1].GetComponent<AniBullet> ());
				Vector2 tempBulletSize = SCFightBullets [tempBulletId - 1].GetComponent<RectTransform> ().sizeDelta;
				Vector3 tempBulletSpeed = GetBulletSpeed (SCFightHero.transform.localPosition, SCFightEnemyList [i - 1].transform.localPosition);
				// Owner code 1 marks hero bullets and 2 marks enemy bullets.
				SCFightBulletsData [tempBulletId - 1].Init (SCFightHeroData.readyList [0].atk, 1, tempBulletSize, tempBulletSpeed);
				tempFireBeamNumber++;
				if (tempFireBeamNumber >= 3) {
					break;
				}
			}
			SCFightHeroData.readyList.RemoveAt (0);
		}
		for (int j = 1; j <= SCFightEnemyDataList.Count; j++) {
			SCFightEnemyDataList [j - 1].Update ();
			// Each enemy fires at most one bullet per frame, at the hero, from the front of its
			// own ready queue.
			if (SCFightEnemyDataList [j - 1].readyList.Count > 0) {
				SCFightBullets.Add (Instantiate (SCFightBulletPrefab [(int)SCFightEnemyDataList [j - 1].readyList [0].skillAniType - 1], SCBulletLayer.transform));
				int tempBulletId = SCFightBullets.Count;
				SCFightBullets [tempBulletId - 1].transform.localPosition = SCFightEnemyList [j - 1].transform.localPosition;
				SCFightBulletsData.Add (SCFightBullets [tempBulletId - 1].GetComponent<AniBullet> ());
				Vector2 tempBulletSize = SCFightBullets [tempBulletId - 1].GetComponent<RectTransform> ().sizeDelta;
				Vector3 tempBulletSpeed = GetBulletSpeed (SCFightEnemyList [j - 1].transform.localPosition, SCFightHero.transform.localPosition);
				SCFightBulletsData [tempBulletId - 1].Init (SCFightEnemyDataList [j - 1].readyList [0].atk, 2, tempBulletSize, tempBulletSpeed);
				SCFightEnemyDataList [j - 1].readyList.RemoveAt (0);
			}
		}
		// big skill cd update
		if (SCFightCurrentMode <= 2) {
			SCFightBigSkillCDTime += Time.deltaTime;
		}
		if (SCFightBigSkillCDTime >= SCFightBigSkillCD) {
			SCFightBigSkillBar.transform.localScale = Vector3.one;
			SCFightBigSkillBall.transform.localScale = Vector3.one;
		} else {
			SCFightBigSkillBar.transform.localScale = new Vector3 (SCFightBigSkillCDTime / SCFightBigSkillCD, 1f, 1f);
		}
		UpdateSCFightBullet ();
		UpdateSCFightRoleCheck ();
	}
	private Vector3 GetBulletSpeed (Vector3 startPosition, Vector3 endPosition) {
		// The direction is normalised and scaled to 200 units per second. For example, from
		// (0,0,0) to (30,40,0) the distance is 50 and the speed is (120,160,0). Equal positions
		// give a zero distance and NaN components.
		float dis = Vector3.Distance (startPosition, endPosition);
		return ((endPosition - startPosition) / dis * 200f);
	}
}
