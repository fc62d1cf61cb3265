/*
 * Runs the screen changes of one UI controller: pausing and resuming play, the history of read
 * sentences, the ending list (a zoomable tree of story knots) with its more-info panel, the
 * other-mode menu, and the abyss mode's choose, run and ranking flow. Most public entries check
 * GameStatus.CurrentSceneState, switch it at once, stop the coroutine for the opposite direction
 * by name, and start a coroutine. That coroutine eases transforms toward their targets for a fixed
 * time measured in summed Time.deltaTime, then sets the exact end values. Shared fields carry
 * layout between coroutines: endingTreeTargetPositionBeforeZoom holds the tree's view across open,
 * close and zoom, and IsPlayChangeTimeLayerAnimation makes the time-layer slide play once.
 * Starting play from a knot goes through message boxes queued on GameSlot.newMsgBoxList, whose ids
 * are 10000 plus the knot id.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class COPanelList : MonoBehaviour
{
    /// <summary>
    /// The eight slots, the title, the exit button and the mask are first set to their open layout,
    /// so the close always starts from the same frame. Each frame then moves every part by a share
    /// of 15 * deltaTime of the gap still left. At 60 fps that share is 0.25, so three frames cover
    /// about 58% of the way. Lerp clamps its factor, so a frame longer than 1/15 s lands straight
    /// on the target.
    /// </summary>
    IEnumerator CloseLoadListCR() // Close SaveList or LoadList
    {
        saveLoadExitBtn.transform.localScale = Vector3.one;
        saveLoadTitle.transform.localPosition = saveLoadTitleEndPosition;
        saveAndLoadWhiteMaskImage.color = new Color(1, 1, 1, 1);
        // The slot arrays are indexed 0 to 7 here, so each must hold at least eight entries.
        for (int i = 1; i <= 8; i++) btnSaveLoadSlot[i - 1].transform.localPosition = btnLoadSlotEndPosition[i - 1];
        // The loop ends on the first frame after the summed frame times pass 0.5 s, whatever the
        // frame rate.
        for (float t = 0.0f; t <= 0.5f; t += Time.deltaTime)
        {
            saveLoadExitBtn.transform.localScale = Vector3.Lerp(saveLoadExitBtn.transform.localScale, Vector3.zero, 15.0f * Time.deltaTime);
            saveLoadTitle.transform.localPosition = Vector3.Lerp(saveLoadTitle.transform.localPosition, saveLoadTitleStartPosition, 15.0f * Time.deltaTime);
            for (int i = 1; i <= 8; i++)
                btnSaveLoadSlot[i - 1].transform.localPosition = Vector3.Lerp(btnSaveLoadSlot[i - 1].transform.localPosition, btnLoadSlotStartPosition[i - 1], 15.0f * Time.deltaTime);
            saveAndLoadWhiteMaskImage.color = Color.Lerp(saveAndLoadWhiteMaskImage.color, new Color(1, 1, 1, 0), 15.0f * Time.deltaTime);
            yield return 0;
        }

        // Easing by a share of the remaining gap never quite reaches the target, so the closed
        // values are set exactly here.
        saveLoadExitBtn.transform.localScale = Vector3.zero;
        saveLoadTitle.transform.localPosition = saveLoadTitleStartPosition;
        saveAndLoadWhiteMaskImage.color = new Color(1, 1, 1, 0);
        for (int i = 1; i <= 8; i++) btnSaveLoadSlot[i - 1].transform.localPosition = btnLoadSlotStartPosition[i - 1];
    }

    /// <summary>
    /// A toggle. Pausing needs both the playing state and the current sentence's CanPause flag,
    /// while resuming needs only the pause state. Clicks in any other state do nothing.
    /// </summary>
    public void ClickPauseBtn()
    {
        if (GameStatus.CurrentSceneState == SceneState.playing && GameSlot.current_mss.CanPause)
            PausePlaying();
        else if (GameStatus.CurrentSceneState == SceneState.playing_pause)
            ExitPausePlaying();
    }

    private void PausePlaying()
    {
        // A pause is refused while a message box is open. The state changes before the animation
        // starts, so a second click during it takes the resume path.
        if (GameStatus.CurrentSceneState == SceneState.playing && GameSlot.IsMsgBoxOn == false)
        {
            GameStatus.CurrentSceneState = SceneState.playing_pause;
            // Both directions are stopped, so a resume animation that is still running cannot
            // fight the new pause animation over the same transforms.
            StopCoroutine("PausePlayingCR");
            StopCoroutine("ExitPausePlayingCR");
            StartCoroutine("PausePlayingCR");
        }
    }

    /// <summary>
    /// Type 0 is the hidden layout: pause buttons 2 to 4 (array indices 1 to 3) shrink to zero
    /// scale on top of button 1's position, and the backdrop is transparent. Any other value is the
    /// shown layout, with each button at its own position, full scale and an opaque backdrop.
    /// Button 1 itself is never moved here.
    /// </summary>
    private void ResetPauseBtnsPosition(int type = 0)
    {
        if (type == 0)
        {
            for (int i = 2; i <= 4; i++)
            {
                btnsPause[i - 1].transform.localPosition = btnsPausePosition[0];
                btnsPause[i - 1].transform.localScale = Vector3.zero;
            }
            pauseBackImage.color = new Color(0, 0, 0, 0);
        }
        else
        {
            for (int i = 2; i <= 4; i++)
            {
                btnsPause[i - 1].transform.localPosition = btnsPausePosition[i - 1];
                btnsPause[i - 1].transform.localScale = Vector3.one;
            }
            pauseBackImage.color = new Color(0, 0, 0, 1);
        }
    }

    /// <summary>
    /// The backdrop alpha is t * 2, which rises from 0 to about 1 over the half second. Each button
    /// closes 40% of its remaining gap every frame, so the speed depends on the frame rate. After
    /// three frames a button has covered 1 - 0.6³ = 78.4% of the way.
    /// </summary>
    IEnumerator PausePlayingCR()
    {
        ResetPauseBtnsPosition(0);
        // Giving the pause layer full scale makes it visible. ExitPausePlayingCR collapses it
        // again once its fade ends.
        pauseBack.transform.localScale = Vector3.one;
        for (float t = 0.0f; t <= 0.5f; t += Time.deltaTime)
        {
            pauseBackImage.color = new Color(0, 0, 0, t * 2.0f);
            for (int i = 2; i <= 4; i++)
            {
                btnsPause[i - 1].transform.localPosition = Vector3.Lerp(btnsPause[i - 1].transform.localPosition, btnsPausePosition[i - 1], 0.4f);
                btnsPause[i - 1].transform.localScale = Vector3.Lerp(btnsPause[i - 1].transform.localScale, Vector3.one, 0.4f);
            }
            yield return 0;
        }
        // The loop may stop just short of the targets, so the shown layout is set exactly at the
        // end.
        ResetPauseBtnsPosition(1);
    }

    public void ExitPausePlaying()
    {
        // The same message-box guard as pausing applies here, and play resumes in the state as
        // soon as the check passes, before the animation.
        if (GameStatus.CurrentSceneState == SceneState.playing_pause && GameSlot.IsMsgBoxOn == false)
        {
            GameStatus.CurrentSceneState = SceneState.playing;
            StopCoroutine("PausePlayingCR");
            StopCoroutine("ExitPausePlayingCR");
            StartCoroutine("ExitPausePlayingCR");
        }
    }

    IEnumerator ExitPausePlayingCR()
    {
        ResetPauseBtnsPosition(1);
        // The loop counts down from 0.5, so the alpha t * 2 falls from 1 to 0 while the buttons
        // fold back into button 1's spot.
        for (float t = 0.5f; t >= 0.0f; t -= Time.deltaTime)
        {
            pauseBackImage.color = new Color(0, 0, 0, t * 2.0f);
            for (int i = 2; i <= 4; i++)
            {
                btnsPause[i - 1].transform.localPosition = Vector3.Lerp(btnsPause[i - 1].transform.localPosition, btnsPausePosition[0], 0.4f);
                btnsPause[i - 1].transform.localScale = Vector3.Lerp(btnsPause[i - 1].transform.localScale, Vector3.zero, 0.4f);
            }
            yield return 0;
        }
        // The pause layer is collapsed only after the fade, so the backdrop stays visible for the
        // whole fade-out.
        pauseBack.transform.localScale = Vector3.zero;
        ResetPauseBtnsPosition(0);
    }

    /// <summary>
    /// Opens the history of the sentences read, from play; CloseHistorySentences goes back.
    /// </summary>
    public void OpenHistorySentences()
    {
        // Opening the history works only from plain play with no message box open. The text is
        // filled in before the layer grows, so the layer never shows stale content.
        if (GameStatus.CurrentSceneState == SceneState.playing && GameSlot.IsMsgBoxOn == false)
        {
            GameStatus.CurrentSceneState = SceneState.playing_historySentences;
            historySentenceParaText.text = GameSlot.HistorySentenceParagraph;
            // The label is the running build's Application.version after a fixed prefix.
            appVersionInHistoryLayerText.text = "版本：" + Application.version;
            StopCoroutine("OpenHistorySentencesCR");
            StopCoroutine("CloseHistorySentencesCR");
            StartCoroutine("OpenHistorySentencesCR");
        }
    }

    IEnumerator OpenHistorySentencesCR()
    {
        // The layer is placed at its window position right away. Only its scale animates, growing
        // 40% of the remaining gap per frame.
        historySentenceLayer.transform.localPosition = targetHistorySentenceWindowsPosition;
        for (float t = 0.0f; t <= 0.5f; t += Time.deltaTime)
        {
            historySentenceLayer.transform.localScale = Vector3.Lerp(historySentenceLayer.transform.localScale, Vector3.one, 0.4f);
            yield return 0;
        }
        historySentenceLayer.transform.localScale = Vector3.one;
    }

    public void CloseHistorySentences()
    {
        // Closing the history has no message-box guard, unlike opening it. It only needs the
        // history state, and it returns the state to playing.
        if (GameStatus.CurrentSceneState == SceneState.playing_historySentences)
        {
            GameStatus.CurrentSceneState = SceneState.playing;
            StopCoroutine("OpenHistorySentencesCR");
            StopCoroutine("CloseHistorySentencesCR");
            StartCoroutine("CloseHistorySentencesCR");
        }
    }

    IEnumerator CloseHistorySentencesCR()
    {
        for (float t = 0.0f; t <= 0.5f; t += Time.deltaTime)
        {
            // The layer shrinks toward zero scale by 40% of its remaining size per frame, then is
            // set to exactly zero after half a second.
            historySentenceLayer.transform.localScale = Vector3.Lerp(historySentenceLayer.transform.localScale, Vector3.zero, 0.4f);
            yield return 0;
        }
        historySentenceLayer.transform.localScale = Vector3.zero;
    }

    private void AdjustEL_backback_position()
    {
        // Both the way in from play and the open from the title reset EL_backback to its start
        // position at full scale, so the list never opens with a leftover offset.
        EL_backback.transform.localPosition = endingListWeaponBackStartPosition;
        EL_backback.transform.localScale = Vector3.one;
    }

    public void ClearStoryKnots()
    {
        // No data changes here. The call only queues a type-1 message box that asks the player to
        // confirm, with texts looked up by key in SentenceBank.
        GameSlot.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["warning"].ToString(), SentenceBank.pack.sentences["isClearStoryKnotsOrNot"].ToString(), 1));
    }

    public void TryStartGameFromKnot(int largeKnotId)
    {
        // largeKnotId counts from 1: the ending-type and title arrays are read at largeKnotId - 1,
        // so the id must be at least 1 and no greater than those arrays' length.
        Debug.Log("largeKnotId = " + largeKnotId);
        // Knots can be picked only on the ending list while it is zoomed in (tree scale above
        // 0.9), so a tap during a zoomed-out overview does nothing.
        if (GameStatus.CurrentSceneState == SceneState.endinglist && (!IsEndingListZoomOut))
        {
            Debug.Log("???");
            // In test mode a knot missing from openStoryKnotList gets an error box of type 0, and
            // no start prompt is queued.
            if (MapDataLib.mdTestSetting.isTestMode && !MapDataLib.mdTestSetting.openStoryKnotList.Contains(largeKnotId))
            {
                GameSlot.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["error"].ToString(), SentenceBank.pack.sentences["knot_not_in_free_mode"].ToString(), 0));
                return;
            }
            else if (MapDataLib.storyKnot.endingType[largeKnotId-1]>=1 && MapDataLib.storyKnot.endingType[largeKnotId - 1] <= 3)
            {
                // Knots whose ending type is 1 to 3 get the re-watch prompt instead of the start
                // prompt. Both prompts carry the id 10000 + largeKnotId, so knot 5 gives 10005.
                GameSlot.newMsgBoxList.Add(new MsgBox(MapDataLib.storyKnot.knotTitle[largeKnotId - 1], SentenceBank.pack.sentences["isReWatchEnding"].ToString(), 10000 + largeKnotId));
                return;
            }
            GameSlot.newMsgBoxList.Add(new MsgBox(MapDataLib.storyKnot.knotTitle[largeKnotId - 1], SentenceBank.pack.sentences["startFromKnotBegin"].ToString(), 10000 + largeKnotId));
        }
        else
        {
            // The log records the zoom flag and the scene state, the two values the guard above
            // depends on.
            Debug.Log("TryStartGameFromKnot failed = 1,IsEndingListZoomOut = " + IsEndingListZoomOut.ToString() + ",GameStatus.CurrentSceneState = " + GameStatus.CurrentSceneState);
        }
    }

    public void StartGameFromKnot(int largeKnotId)
    {
        // The slot data is reset, the knot's official slot is loaded and the story jumps to the
        // knot before the transition starts. The transition's first frame resets the playing UI
        // and starts the sentence from the state these calls leave behind.
        GameSlot.InitData();
        GameSlot.dataBag.LoadStoryOfficialSlot(largeKnotId);
        GameSlot.StoryJumpTo(largeKnotId, 1, true);

        this.StopCoroutine("FromEndingListToPlayingIn");
        this.StartCoroutine(FromEndingListToPlayingIn());
    }

    public void StartGameFromKnotAtSwitchMission(int largeKnotId)
    {
        // This is the same start as StartGameFromKnot, but the jump goes through
        // StoryJumpToAndSkipToSwitchMission, with its own arguments, instead of StoryJumpTo.
        GameSlot.InitData();
        GameSlot.dataBag.LoadStoryOfficialSlot(largeKnotId);
        GameSlot.StoryJumpToAndSkipToSwitchMission(largeKnotId, 1, 1);

        this.StopCoroutine("FromEndingListToPlayingIn");
        this.StartCoroutine(FromEndingListToPlayingIn());
    }

    IEnumerator FromEndingListToPlayingIn()
    {
        // Input stays blocked while the playing state is set up. It comes back below only if the
        // setup steps left the scene state at playing.
        GameStatus.canControl = false;

        GameStatus.CurrentSceneState = SceneState.playing;
        GameStatus.CurrentPlayMode = PlayMode.story;
        // The play mode is set to story before this reset, so the reset picks the story layout of
        // the playing panels.
        ResetPlayingUIUnits();
        if (isStoryModeOn)
        {
            Debug.Log("start from knot");
            StartGameAndStartNewSentence();
        }
        bagCellBoardCanvas.UpdateItemCell();
        UpdateCurrentBagValue();
        if (GameStatus.CurrentSceneState == SceneState.playing) GameStatus.canControl = true;
        imageCurtain.color = new Color(0, 0, 0, 0);
        curtain.transform.localScale = new Vector3(1, 1, 1);
        // Each loop yields before adding deltaTime, so the first frame shows the exact start
        // alpha. Each fade lasts about one second of frames.
        float t = 0.0f;
        while (t <= 1.0f)
        {
            imageCurtain.color = new Color(0, 0, 0, t);
            yield return 0;
            t += Time.deltaTime;
        }
        imageCurtain.color = new Color(0, 0, 0, 1);
        // The screens are swapped while the curtain is fully black: play is set to full scale, and
        // the ending list and title are collapsed in x, with the list moved down by 960.
        playing.transform.localPosition = new Vector3(0, 0, 0);
        playing.transform.localScale = new Vector3(1, 1, 1);
        endingList.transform.localPosition = new Vector3(0, -960, 0);
        endingList.transform.localScale = new Vector3(0, 1, 1);
        title.transform.localPosition = new Vector3(0, 0, 0);
        title.transform.localScale = new Vector3(0, 1, 1);
        t = 1.0f;
        while (t >= 0.0f)
        {
            imageCurtain.color = new Color(0, 0, 0, t);
            yield return 0;
            t -= Time.deltaTime;
        }
        imageCurtain.color = new Color(0, 0, 0, 0);
        curtain.transform.localScale = new Vector3(0, 1, 1);
        // The system-order flag is cleared only after the curtain has lifted.
        GameSlot.isSystemOrderFunctionOn = false;
    }

    public void FromPlayingToEndingList()
    {
        // HasReachedStoryKnot is stored under the PlayerPrefs key "hasReachedStoryKnot3" before
        // the screen changes.
        PlayerPrefs.SetString("hasReachedStoryKnot3", GameSlot.HasReachedStoryKnot);
       
        this.StopCoroutine("FromPlayingToEndingListCR");
        this.StartCoroutine("FromPlayingToEndingListCR");
    }

    private void AdjustEndingViewLocation()
    {
        // The tree is moved by the negated coordinates of the current knot, which brings that knot
        // to the view's origin. The index is largePartId - 1, so part ids count from 1.
        Vector3 knotCord = MapDataCord.knotsCord[GameSlot.current_mss.largePartId - 1];
        Debug.Log("knotCord = " + knotCord);
        // The offset is clamped to ±1073 in x and ±1920 in y. For a knot at (1500, -300), x =
        // max(-1073, min(1073, -1500)) = -1073 and y = 300.
        float xValue = Mathf.Max(- 1073.0f, Mathf.Min(1073.0f, -1.0f * knotCord.x));
        float yValue = Mathf.Max(- 1920.0f, Mathf.Min(1920.0f, -1.0f * knotCord.y));
        // The result is also stored as the zoom-return position, so a later zoom in or reopen
        // comes back to this knot.
        endingTreeTargetPositionBeforeZoom = new Vector3(
            xValue,
            yValue,
            0.0f
        );
        Debug.Log("endingTreeTargetPositionBeforeZoom = " + endingTreeTargetPositionBeforeZoom);
        zoomingEndingTree.transform.localPosition = endingTreeTargetPositionBeforeZoom;
    }

    IEnumerator FromPlayingToEndingListCR()
    {
        // The curtain coroutine runs on its own, while this one shrinks the story paragraph
        // backdrop from full size to zero over one second.
        this.StopCoroutine("CurtainInOut");
        this.StartCoroutine("CurtainInOut", 1);
        for (float t = 0f; t <= 1.0f; t += Time.deltaTime)
        {
            storyParagraphBackBack.transform.localScale = new Vector3(1-t, 1-t, 1);
            yield return 0;
        }
        storyParagraphBackBack.transform.localScale = new Vector3(0, 0, 1);
        // The scene becomes the ending list only after the swap, so input during the second of
        // transition is still judged against the earlier state.
        playing.transform.localPosition = new Vector3(0, 0, 0);
        playing.transform.localScale = new Vector3(0, 1, 1);
        endingList.transform.localPosition = new Vector3(0, 0, 0);
        endingList.transform.localScale = new Vector3(1, 1, 1);
        title.transform.localPosition = new Vector3(0, 960, 0);
        title.transform.localScale = new Vector3(1, 1, 1);
        endingListTitle.transform.localScale = new Vector3(1, 1, 1);
        endingListExitBtn.transform.localScale = new Vector3(1, 1, 1);
        AdjustEL_backback_position();
        // currentStoryState records playing as the story state that the ending list was entered
        // from.
        GameSlot.currentStoryState = SceneState.playing;
        GameStatus.CurrentSceneState = SceneState.endinglist;
        GameSlot.isSystemOrderFunctionOn = false;
    }

    public void OpenEndingList()
    {
        // The time scale is reset first because every loop here counts scaled deltaTime. At a
        // scale of 0 the animations would never end.
        Time.timeScale = 1.0f;
        if (GameStatus.CurrentSceneState == SceneState.title)
        {
            // The time layer must match the slot's progress before the list shows. The tree
            // returns to the view it had when the list was last closed or zoomed.
            CheckSlotProgressAndDisplayTimeLayer();
            zoomingEndingTree.transform.localPosition = endingTreeTargetPositionBeforeZoom;
            this.StopCoroutine("OpenEndingListCR");
            this.StopCoroutine("CloseEndingListCR");
            this.StartCoroutine("OpenEndingListCR");
        }
    }

    IEnumerator OpenEndingListCR()
    {
        // The state switches on the first frame, unlike the way in from play. The title slides
        // left to -540 while the list comes in from x 560.
        GameStatus.CurrentSceneState = SceneState.endinglist;
        endingListTitle.transform.localScale = new Vector3(0, 0, 1);
        endingListExitBtn.transform.localScale = new Vector3(0, 0, 1);
        title.transform.localPosition = new Vector3(0, 0, 0);
        endingList.transform.localPosition = new Vector3(560, 0, 0);
        AdjustEL_backback_position();
        for (float t = 0.0f; t <= 1.0f; t += Time.deltaTime)
        {
            // Positions close 5·deltaTime of their gap per frame and the header buttons
            // 10·deltaTime. At 60 fps that is about 8% and 17%, and the factor is capped at 1.
            title.transform.localPosition = Vector3.Lerp(title.transform.localPosition, new Vector3(-540, 0, 0), Mathf.Min(1, 5 * Time.deltaTime));
            endingList.transform.localPosition = Vector3.Lerp(endingList.transform.localPosition, new Vector3(0, 0, 0), Mathf.Min(1, 5 * Time.deltaTime));
            endingListTitle.transform.localScale = Vector3.Lerp(endingListTitle.transform.localScale, new Vector3(1, 1, 1), Mathf.Min(1, 10 * Time.deltaTime));
            endingListExitBtn.transform.localScale = Vector3.Lerp(endingListExitBtn.transform.localScale, new Vector3(1, 1, 1), Mathf.Min(1, 10 * Time.deltaTime));
            yield return 0;
        }
        title.transform.localPosition = new Vector3(-540, 0, 0);
        endingList.transform.localPosition = new Vector3(0, 0, 0);
        endingListTitle.transform.localScale = new Vector3(1, 1, 1);
        endingListExitBtn.transform.localScale = new Vector3(1, 1, 1);
    }

    public void CloseEndingList()
    {
        // The list can be closed only while zoomed in, so the zoomed-out overview has to be zoomed
        // back first.
        if (GameStatus.CurrentSceneState == SceneState.endinglist && (!IsEndingListZoomOut))
        {
            this.StopCoroutine("OpenEndingListCR");
            this.StopCoroutine("CloseEndingListCR");
            this.StartCoroutine("CloseEndingListCR");
        }
    }

    IEnumerator CloseEndingListCR()
    {
        GameStatus.CurrentSceneState = SceneState.title;
        // The tree's current position is saved, so the next OpenEndingList shows the same part of
        // the tree.
        endingTreeTargetPositionBeforeZoom = zoomingEndingTree.transform.localPosition;
        endingListTitle.transform.localScale = new Vector3(1, 1, 1);
        endingListExitBtn.transform.localScale = new Vector3(1, 1, 1);
        title.transform.localPosition = new Vector3(-540, 0, 0);
        endingList.transform.localPosition = new Vector3(0, 0, 0);
        // The close takes 0.5 s, half the open time, and eases the title back to the centre at
        // 8·deltaTime per frame.
        for (float t = 0.0f; t <= 0.5f; t += Time.deltaTime)
        {
            endingListTitle.transform.localScale = Vector3.Lerp(endingListTitle.transform.localScale, new Vector3(0, 0, 1), Mathf.Min(1, 10 * Time.deltaTime));
            endingListExitBtn.transform.localScale = Vector3.Lerp(endingListExitBtn.transform.localScale, new Vector3(0, 0, 1), Mathf.Min(1, 10 * Time.deltaTime));
            title.transform.localPosition = Vector3.Lerp(title.transform.localPosition, new Vector3(0, 0, 0), Mathf.Min(1, 8 * Time.deltaTime));
            endingList.transform.localPosition = Vector3.Lerp(endingList.transform.localPosition, new Vector3(560, 0, 0), Mathf.Min(1, 8 * Time.deltaTime));
            yield return 0;
        }
        title.transform.localPosition = new Vector3(0, 0, 0);
        endingList.transform.localPosition = new Vector3(560, 0, 0);
        endingListTitle.transform.localScale = new Vector3(0, 0, 1);
        endingListExitBtn.transform.localScale = new Vector3(0, 0, 1);
    }

    public void OpenEndingListMoreInfoPanel()
    {
        // Like closing, the panel opens only while zoomed in. The state moves to
        // endinglist_moreinfo on the coroutine's first frame.
        if (GameStatus.CurrentSceneState == SceneState.endinglist && (!IsEndingListZoomOut))
        {
            this.StopCoroutine("OpenEndingListMoreInfoPanelCR");
            this.StopCoroutine("CloseEndingListMoreInfoPanelCR");
            this.StartCoroutine("OpenEndingListMoreInfoPanelCR");
        }
    }

    IEnumerator OpenEndingListMoreInfoPanelCR()
    {
        GameStatus.CurrentSceneState = SceneState.endinglist_moreinfo;
        // The statistics flag on COEndingList is set each time the panel opens.
        COEndingList.statisticsChanged = true; 
        endingListMoreInfo.transform.localScale = new Vector3(0, 0, 1);
        endingListMoreInfo.transform.localPosition = endingListMoreInfoStartPosition;
        for (float t = 0.0f; t <= 0.5f; t += Time.deltaTime)
        {
            // The panel grows from zero scale at its start position toward (0, -100), closing 40%
            // of the gap per frame for half a second.
            endingListMoreInfo.transform.localPosition = Vector3.Lerp(endingListMoreInfo.transform.localPosition, new Vector3(0, -100, 0), 0.4f);
            endingListMoreInfo.transform.localScale = Vector3.Lerp(endingListMoreInfo.transform.localScale, new Vector3(1, 1, 1), 0.4f);
            yield return 0;
        }
        endingListMoreInfo.transform.localPosition = new Vector3(0, -100, 0);
        endingListMoreInfo.transform.localScale = new Vector3(1, 1, 1);
    }

    public void CloseEndingListMoreInfoPanel()
    {
        if (GameStatus.CurrentSceneState == SceneState.endinglist_moreinfo)
        {
            this.StopCoroutine("OpenEndingListMoreInfoPanelCR");
            this.StopCoroutine("CloseEndingListMoreInfoPanelCR");
            this.StartCoroutine("CloseEndingListMoreInfoPanelCR");
        }
    }

    IEnumerator CloseEndingListMoreInfoPanelCR()
    {
        // The state returns to endinglist at once, and the panel is first set to its open layout
        // so the shrink starts from the same place each time.
        GameStatus.CurrentSceneState = SceneState.endinglist;
        endingListMoreInfo.transform.localPosition = new Vector3(0, -100, 0);
        endingListMoreInfo.transform.localScale = new Vector3(1, 1, 1);
        for (float t = 0.5f; t >= 0.0f; t -= Time.deltaTime)
        {
            endingListMoreInfo.transform.localPosition = Vector3.Lerp(endingListMoreInfo.transform.localPosition, endingListMoreInfoStartPosition, 0.4f);
            endingListMoreInfo.transform.localScale = Vector3.Lerp(endingListMoreInfo.transform.localScale, new Vector3(0, 0, 1), 0.4f);
            yield return 0;
        }
        endingListMoreInfo.transform.localPosition = endingListMoreInfoStartPosition;
        endingListMoreInfo.transform.localScale = new Vector3(0, 0, 1);
    }

    public void OpenUnlockEventPanel()
    {
        // No panel opens here. The call only queues a type-0 message box with the
        // "unopened_function" text.
        GameSlot.newMsgBoxList.Add(new MsgBox("404", SentenceBank.pack.sentences["unopened_function"].ToString(), 0));
    }

    private bool IsEndingListZoomOut
    {
        get
        {
            // The tree's x scale decides the zoom. Any value of 0.9 or less counts as zoomed out,
            // so during an animation between 0.2 and 1.0 the answer flips when the scale passes
            // 0.9; a scale of 0.95 counts as zoomed in.
            if (zoomingEndingTree.transform.localScale.x > 0.9f)
                return false;
            return true;
        }
    }

    private void CheckMobileZoomingEndingList()
    {
        if (GameStatus.CurrentSceneState == SceneState.endinglist)
        {
            // Pinch zoom on the ending list. Fewer than two touches disarms the gesture in the
            // else branch.
            if (Input.touchCount >= 2)
            {
                // When the second finger lands, both touches and their distance are recorded and
                // the gesture is armed. startTouchInEndingList must hold at least two entries.
                if (Input.touches[1].phase == TouchPhase.Began)
                {
                    startTouchInEndingList[0] = Input.touches[0];
                    startTouchInEndingList[1] = Input.touches[1];
                    startTouchDistanceInEndingList = Vector2.Distance(startTouchInEndingList[0].position, startTouchInEndingList[1].position);
                    IsTouchedInEndingList = true;
                }
                else if (Input.touches[0].phase == TouchPhase.Moved || Input.touches[0].phase == TouchPhase.Stationary || Input.touches[0].phase == TouchPhase.Canceled
                    || Input.touches[1].phase == TouchPhase.Moved || Input.touches[1].phase == TouchPhase.Stationary || Input.touches[1].phase == TouchPhase.Canceled)
                {
                    if (IsTouchedInEndingList)
                    {
                        // With a start distance of 400 px, pinching below 200 zooms out and
                        // spreading above 800 zooms in. Each zoom disarms the gesture, so one
                        // pinch triggers at most one zoom. A pinch-in while already zoomed out
                        // leaves the gesture armed.
                        if (Vector2.Distance(Input.touches[0].position, Input.touches[1].position) < startTouchDistanceInEndingList * 0.5f)
                        {
                            if (!IsEndingListZoomOut)
                            {
                                this.StopCoroutine("ZoomInCR");
                                this.StopCoroutine("ZoomOutCR");
                                this.StartCoroutine("ZoomOutCR");
                                IsTouchedInEndingList = false;
                            }
                        }
                        else if (Vector2.Distance(Input.touches[0].position, Input.touches[1].position) > startTouchDistanceInEndingList * 2.0f
                            && IsEndingListZoomOut)
                        {
                            this.StopCoroutine("ZoomInCR");
                            this.StopCoroutine("ZoomOutCR");
                            this.StartCoroutine("ZoomInCR");
                            IsTouchedInEndingList = false;
                        }
                    }
                }
            }
            else
                IsTouchedInEndingList = false;
        }
    }

    public void ZoomEndingList()
    {
        // A button toggle, using the same 0.9 scale rule as the pinch.
        if (IsEndingListZoomOut)
        {
            this.StopCoroutine("ZoomInCR");
            this.StopCoroutine("ZoomOutCR");
            this.StartCoroutine("ZoomInCR");
        }
        else
        {
            this.StopCoroutine("ZoomInCR");
            this.StopCoroutine("ZoomOutCR");
            this.StartCoroutine("ZoomOutCR");
        }
    }

    IEnumerator ZoomOutCR()
    {
        // The current view is saved before moving, so ZoomInCR can return to it.
        endingTreeTargetPositionBeforeZoom = zoomingEndingTree.transform.localPosition;
        Debug.Log(endingTreeTargetPositionBeforeZoom);
        for (float t = 0.0f; t <= 0.6f; t += Time.deltaTime)
        {
            // Over 0.6 s the tree eases to the origin at 0.2 scale, and the more-info button moves
            // 200 left of its saved spot, closing 15·deltaTime of each gap per frame.
            zoomingEndingTree.transform.localPosition = Vector3.Lerp(zoomingEndingTree.transform.localPosition, Vector3.zero, Mathf.Min(1, 15 * Time.deltaTime));
            zoomingEndingTree.transform.localScale = Vector3.Lerp(zoomingEndingTree.transform.localScale, Vector3.one * 0.2f, Mathf.Min(1, 15 * Time.deltaTime));
            endingListMoreInfoBtn.transform.localPosition = Vector3.Lerp(endingListMoreInfoBtn.transform.localPosition, (endingListMoreInfoBtnPositionBeforeZoom + new Vector3(-200, 0, 0)), Mathf.Min(1, 15 * Time.deltaTime));
            yield return 0;
        }
        zoomingEndingTree.transform.localPosition = Vector3.zero;
        zoomingEndingTree.transform.localScale = Vector3.one * 0.2f;
        endingListMoreInfoBtn.transform.localPosition = (endingListMoreInfoBtnPositionBeforeZoom + new Vector3(-200, 0, 0));
    }

    IEnumerator ZoomInCR()
    {
        for (float t = 0.0f; t <= 0.6f; t += Time.deltaTime)
        {
            // The tree eases back to the view saved by ZoomOutCR, or to the one set by
            // AdjustEndingViewLocation or CloseEndingListCR, and returns to full scale.
            zoomingEndingTree.transform.localPosition = Vector3.Lerp(zoomingEndingTree.transform.localPosition, endingTreeTargetPositionBeforeZoom, Mathf.Min(1, 15 * Time.deltaTime));
            zoomingEndingTree.transform.localScale = Vector3.Lerp(zoomingEndingTree.transform.localScale, Vector3.one * 1.0f, Mathf.Min(1, 15 * Time.deltaTime));
            endingListMoreInfoBtn.transform.localPosition = Vector3.Lerp(endingListMoreInfoBtn.transform.localPosition, endingListMoreInfoBtnPositionBeforeZoom, Mathf.Min(1, 15 * Time.deltaTime));
            yield return 0;
        }
        zoomingEndingTree.transform.localPosition = endingTreeTargetPositionBeforeZoom;
        zoomingEndingTree.transform.localScale = Vector3.one * 1.0f;
        endingListMoreInfoBtn.transform.localPosition = endingListMoreInfoBtnPositionBeforeZoom;
    }

    private void ResetPlayingUIUnits()
    {
        // Bubbles and avatars are cleared and panels are marked hidden in every mode. The layout
        // that follows depends on CurrentPlayMode, so callers set the mode first.
        ClearAllBubble();
        ResetAvatarAndOthers();
        GameSlot.isHidingPanel = true;
        if (GameStatus.CurrentPlayMode == PlayMode.story)
        {
            // Story mode shows all four panels, but the mission and item-cell panels start at
            // their hide positions.
            playingPanelMission.transform.localScale = Vector3.one;
            playingPanelItemCell.transform.localScale = Vector3.one;
            playingPanelBagInfo.transform.localScale = Vector3.one;
            playingPanelPausePanel.transform.localScale = Vector3.one;

            playingPanelMission.transform.localPosition = playingPanelMissionHidePosition;
            playingPanelItemCell.transform.localPosition = playingPanelItemCellHidePosition;
        }
        else if (GameStatus.CurrentPlayMode == PlayMode.abyss)
        {
            // Abyss play hides the mission and pause panels, while the item cell sits at its show
            // position.
            playingPanelMission.transform.localScale = Vector3.zero;
            playingPanelItemCell.transform.localScale = Vector3.one;
            playingPanelBagInfo.transform.localScale = Vector3.one;
            playingPanelPausePanel.transform.localScale = Vector3.zero;

            playingPanelItemCell.transform.localPosition = playingPanelItemCellShowPosition;
        }
        else if (GameStatus.CurrentPlayMode == PlayMode.abyss_setting)
        {
            // Abyss setting hides all four panels. The item cell is still placed at its show
            // position, ready for the run.
            playingPanelMission.transform.localScale = Vector3.zero;
            playingPanelItemCell.transform.localScale = Vector3.zero;
            playingPanelBagInfo.transform.localScale = Vector3.zero;
            playingPanelPausePanel.transform.localScale = Vector3.zero;

            playingPanelItemCell.transform.localPosition = playingPanelItemCellShowPosition;
        }
    }

    private void GotoEndingListAndChangeEndingTimeLayer()
    {  
        // This only forwards to ChangeEndingTimeLayer.
        ChangeEndingTimeLayer();
    }

    private void ChangeEndingTimeLayer()
    {
        // The coroutine is started by name, so the StopCoroutine call can cancel a run already in
        // progress.
        this.StopCoroutine("ChangeEndingTimeLayerCR");
        this.StartCoroutine("ChangeEndingTimeLayerCR");
    }

    /// <summary>
    /// Order 83: from play to the ending list, where the map's second time layer comes down over
    /// it, unless it has shown before; then order 84 takes the story back to play.
    /// </summary>
    IEnumerator ChangeEndingTimeLayerCR()
    {
        // The transition clears isSystemOrderFunctionOn when it ends.
        yield return FromPlayingToEndingListCR();
        // IsPlayChangeTimeLayerAnimation set to true means the layer is already in place: the
        // slide plays once and later calls skip it. Order 84 is queued either way.
        if (!IsPlayChangeTimeLayerAnimation)
        {
            endingBackPart2.transform.localScale = Vector3.one;
            for (float t = 0.0f; t <= 2.0f; t += Time.deltaTime)
            {
                // The slide interpolates linearly from a fixed start, unlike the easings above, so
                // it takes exactly 2 s. At t = 1 the layer sits at y = 480.
                endingBackPart2.transform.localPosition = Vector3.Lerp(new Vector3(0, 960, 0), Vector3.zero, t / 2.0f);
                yield return 0;
            }
            endingBackPart2.transform.localPosition = Vector3.zero;
            IsPlayChangeTimeLayerAnimation = true;
        }
        GameSlot.AddSystemOrderFunction(84);
    }

    /// <summary>
    /// Order 84: from the ending list back to play under the curtain. The story goes on from the
    /// sentence it was at.
    /// </summary>
    private void FromChangeEndingTimeLayerToPlaying()
    {
        this.StopCoroutine("FromChangeEndingTimeLayerToPlayingCR");
        this.StartCoroutine("FromChangeEndingTimeLayerToPlayingCR");
    }

    IEnumerator FromChangeEndingTimeLayerToPlayingCR()
    {
        // The curtain is started, and this coroutine only waits one second of frames before
        // swapping the screens.
        this.StopCoroutine("CurtainInOut");
        this.StartCoroutine("CurtainInOut", 1);
        for (float t = 0f; t <= 1.0f; t += Time.deltaTime)
        {
            yield return 0;
        }
        // Unlike FromEndingListToPlayingIn, nothing here resets the playing UI or starts a
        // sentence. Only the screens and the state change.
        endingList.transform.localPosition = new Vector3(0, -960, 0);
        endingList.transform.localScale = new Vector3(0, 1, 1);
        title.transform.localPosition = new Vector3(0, 0, 0);
        title.transform.localScale = new Vector3(0, 1, 1);
        playing.transform.localPosition = new Vector3(0, 0, 0);
        playing.transform.localScale = new Vector3(1, 1, 1);
        GameStatus.CurrentSceneState = SceneState.playing;
        GameSlot.isSystemOrderFunctionOn = false;
    }

    /// <summary>
    /// Order 87: from play to the ending list with the map's last time layer already in place.
    /// </summary>
    private void GotoEndingListAndShowMapRealFace_StopChange()
    {
        // The flag is set first, so ChangeEndingTimeLayerCR will not slide the layer in over the
        // one placed here.
        IsPlayChangeTimeLayerAnimation = true;
        endingBackPart2.transform.localScale = Vector3.one;
        endingBackPart2.transform.localPosition = Vector3.zero;
        this.StopCoroutine("FromPlayingToEndingListCR");
        this.StartCoroutine("FromPlayingToEndingListCR");
    }

    public void OpenOtherModeList()
    {
        // Only opening from the title is guarded. Closing has no state check, so the panel can be
        // sent back from any state.
        if (GameStatus.CurrentSceneState == SceneState.title)
        {
            this.StopCoroutine("MoveOtherModeListCR");
            // The target goes through the string overload's single argument. Starting by name lets
            // either direction cancel the other with StopCoroutine.
            this.StartCoroutine("MoveOtherModeListCR", otherModePanelShowPosition);
        }
    }

    public void CloseOtherModeList()
    {
        this.StopCoroutine("MoveOtherModeListCR");
        this.StartCoroutine("MoveOtherModeListCR", otherModePanelHidePosition);
    }

    IEnumerator MoveOtherModeListCR(Vector3 targetPosition)
    {
        for (float t = 0.0f; t <= 0.5f; t += Time.deltaTime)
        {
            // The panel closes 10·deltaTime of its gap per frame for half a second, then lands
            // exactly on the target.
            panel_otherModeList.transform.localPosition = Vector3.Lerp(panel_otherModeList.transform.localPosition, targetPosition, Mathf.Min(1, 10 * Time.deltaTime));
            yield return 0;
        }
        panel_otherModeList.transform.localPosition = targetPosition;
    }

    /// <summary>
    /// From the other-mode menu into the abyss: its hero choose list.
    /// </summary>
    public void OpenAbyssChooseList()
    {
        if (GameStatus.CurrentSceneState == SceneState.title)
        {
            // The other-mode panel is sent back, the mode and state switch to abyss setup, and the
            // title is collapsed in x so the choose list shows in its place.
            CloseOtherModeList();
            GameStatus.CurrentPlayMode = PlayMode.abyss_setting;
            GameStatus.CurrentSceneState = SceneState.abyss_choose;
            // The abyss hero flag on COAbyss is set on entry.
            COAbyss.abyssHeroChanged = true;
            title.transform.localScale = new Vector3(0, 1, 1);
        }
    }

    public void FromAbyssChooseListToTitle()
    {
        if (GameStatus.CurrentSceneState == SceneState.abyss_choose)
        {
            // Leaving the choose list restores story mode, so later screens use the story layout.
            GameStatus.CurrentPlayMode = PlayMode.story;
            GameStatus.CurrentSceneState = SceneState.title;
            title.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// A run chosen on the abyss list (COAbyss.ConfirmHeroChoosed) starts on the playing screen,
    /// under the curtain.
    /// </summary>
    IEnumerator FromAbyssChooseListToPlayingCR()
    {
        this.StopCoroutine("CurtainInOut");
        this.StartCoroutine("CurtainInOut", 1);
        for (float t = 0f; t <= 1.0f; t += Time.deltaTime)
        {
            yield return 0;
        }
        // The mode is set to abyss before ResetPlayingUIUnits so that the abyss panel layout is
        // chosen. The state becomes playing only after the screen, bag and music are ready.
        GameStatus.CurrentPlayMode = PlayMode.abyss;
        ResetPlayingUIUnits();
        bagCellBoardCanvas.UpdateItemCell();
        UpdateCurrentBagValue();
        playing.transform.localPosition = new Vector3(0, 0, 0);
        playing.transform.localScale = new Vector3(1, 1, 1);
        GameSound.NewMusicPage(GameSlot.dataBag.BGMId);
        GameStatus.CurrentSceneState = SceneState.playing;
    }

    /// <summary>
    /// One frame of an abyss run. The stage's monster waits and then enters; the fight goes on
    /// while both live. A beaten monster counts for the hero, its exp is kept for the end, and the
    /// next stage's wait and music begin. The hero's fall ends the run.
    /// </summary>
    private void UpdateAbyssRun()
    {
        DataBag bag = GameSlot.dataBag;
        // The hero's defeat is checked before anything else, so a run ends on the first frame the
        // hero's hp reaches 0, and no further fight update runs that frame.
        if (bag.hero.hp <= 0)
        {
            EndAbyssRun();
            return;
        }
        // While the wait runs it counts down by real frame time. The frame it reaches 0 or below,
        // the stage's monster is created, and fighting follows from the next frame's checks.
        if (bag.monsterWaitCD > 0f)
        {
            bag.monsterWaitCD -= Time.deltaTime;
            if (bag.monsterWaitCD <= 0f)
            {
                bag.monster = new DataAbyssHero(bag.CurrentAbyssStage.monsterId, bag.CurrentAbyssStage.MaxLv, 1);
            }
        }
        else if (bag.monster.hp <= 0)
        {
            // A beaten monster is counted for the hero, its exp is added to the run total, and the
            // stage advances. The stage id changes first, so the wait and music below belong to
            // the next stage.
            GameSlot.AddAbyssHeroBeatCount(bag.hero.id);
            bag.currentExpGot += bag.CurrentAddExp;
            bag.currentAbyssStageId++;
            // The wait is the next stage's first wait value plus TotalAddWaitTime. For example, 3
            // s plus 1 s gives 4 s, about 240 frames at 60 fps.
            bag.monsterWaitCD = bag.CurrentAbyssStage.waitSecondsList[0] + bag.TotalAddWaitTime;
            GameSound.NewMusicPage(bag.CurrentAbyssStage.BGMId);
        }
        // The fight updates every frame of the run, including frames during a wait.
        bag.UpdateAbyssFight();
    }

    /// <summary>
    /// The run's time and stage go into the ranking, the hero gets the run's exp, and the ranking
    /// list shows.
    /// </summary>
    private void EndAbyssRun()
    {
        // The run time is copied into the result field before CheckNewRecord is called, then the
        // hero gets the exp gathered over all stages beaten.
        GameSlot.currentAbyssRoundResultTime = GameSlot.dataBag.currentAbyssRoundTime;
        GameSlot.CheckNewRecord();
        GameSlot.AddAbyssHeroExp(GameSlot.dataBag.hero.id, GameSlot.dataBag.currentExpGot);
        // Play is collapsed in x, and the mode leaves abyss, so the ranking list shows in its
        // place.
        GameStatus.CurrentPlayMode = PlayMode.abyss_setting;
        GameStatus.CurrentSceneState = SceneState.abyss_ranking_list;
        playing.transform.localScale = new Vector3(0, 1, 1);
    }

    public void FromAbyssRankingListToChooseList()
    {
        if (GameStatus.CurrentSceneState == SceneState.abyss_ranking_list)
        {
            // Going from the ranking back to the choose list sets the abyss hero flag again.
            GameStatus.CurrentSceneState = SceneState.abyss_choose;
            COAbyss.abyssHeroChanged = true;
        }
    }

    /// <summary>
    /// Shows the map's second time layer when the knots reached have moved the timeline on
    /// (GameSlot.UnlockCalcKnotCount, the big endings and to-be-continued knots), and hides it
    /// otherwise, as after the knots are cleared.
    /// </summary>
    private void CheckSlotProgressAndDisplayTimeLayer()
    {
        // The flag is true whenever UnlockCalcKnotCount is above 0. That shows the layer at the
        // origin and also stops ChangeEndingTimeLayerCR from replaying the slide. At 0 the layer
        // collapses and the slide can play again.
        IsPlayChangeTimeLayerAnimation = GameSlot.UnlockCalcKnotCount > 0;
        endingBackPart2.transform.localPosition = Vector3.zero;
        endingBackPart2.transform.localScale = IsPlayChangeTimeLayerAnimation ? Vector3.one : Vector3.zero;
    }
}
