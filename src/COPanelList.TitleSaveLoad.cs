/*
 * Runs the panel's screen transitions, the item info pop-up, the progress bars and the save/load
 * slot lists, all as per-frame coroutines that tween transforms and curtain alpha.
 * GameStatus.CurrentSceneState gates most public entry points, and each one changes that state
 * before its animation starts, so a second click in the new state falls through. Coroutines are
 * mostly started and stopped by string name, and a running copy is stopped before a fresh one
 * starts. Save, load and delete turn a page-relative button id into the PlayerPrefs key
 * "ProgressSlotStr_" plus a slot number. Overwrite and in-game load confirmations go to message
 * boxes tagged 1000+slot and 2000+slot.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public partial class COPanelList : MonoBehaviour
{
	//info panel control
	IEnumerator OpenInfoPanelCR(){
		// Enters the info-panel state and refreshes item and bag values before the pop-in, so the
		// panel opens with current numbers.
		GameStatus.CurrentSceneState=SceneState.playing_infopanel;
		GameSlot.itemInfoPanelState=ItemInfoPanelState.normal;
		UpdateCurrentItemValue();
		UpdateCurrentBagValue();
		
		Vector3 forgeTarget;
		// With dissolve available, the forge button moves to x -90 to share the row with the
		// dissolve button at x 90; otherwise it is centred at x 0.
		if(GameSlot.IsOpenDissolve){
			forgeTarget=new Vector3(-90f,120f,0);
		}else forgeTarget=new Vector3(0,120f,0);
		
		Vector3 dissolveTarget=new Vector3(90,120f,0);
		// Auto-forge drops from y 990 to y 270 at x -90, and auto-dissolve mirrors it at x 90. The
		// start positions are applied before the loop so the buttons always slide in from above.
		Vector3 autoForgeTarget,autoForgeStart;
		if(GameSlot.IsOpenAutoDissolve){
			autoForgeStart=new Vector3(-90,990,0);
			autoForgeTarget=new Vector3(-90,270,0);
		}
		else{
			autoForgeStart=new Vector3(-90,990,0);
			autoForgeTarget=new Vector3(-90,270,0);
		}
		Vector3 autoDissolveStart=new Vector3(90,990,0);
		
		Vector3 autoDissolveTarget=new Vector3(90,270,0);
		
		btnAutoForgePanel.transform.localPosition=autoForgeStart;
		btnAutoDissolvePanel.transform.localPosition=autoDissolveStart;
		itemInfoPanelExitBtn.transform.localScale=new Vector3(1,1,1);
		// The panel starts at the chosen bag cell's centre with zero scale, so it appears to grow
		// out of that cell. currentChoosedPositionId is 1-based, hence the -1, and it must be at
		// least 1.
		infoPanel.transform.localPosition=bagCellBoardCanvas.cellCenterPosition[GameSlot.dataBag.currentChoosedPositionId-1];
		infoPanel.transform.localScale=new Vector3(0,0,0);
		
		// Each Lerp moves a speed*deltaTime fraction of the remaining gap, an ease-out that never
		// quite arrives. For example, speed 10 at 60 fps closes about a sixth of the gap per
		// frame. After transTime seconds the values are snapped below.
		for(float t=0;t<=transTime;t+=Time.deltaTime){
			infoPanel.transform.localPosition=Vector3.Lerp(infoPanel.transform.localPosition,new Vector3(0f,-90f,0), info_panel_trans_speed1*Time.deltaTime);
			infoPanel.transform.localScale=Vector3.Lerp(infoPanel.transform.localScale,new Vector3(1f,1f,1f), info_panel_trans_speed1*Time.deltaTime);
			btnForgePanel.transform.localPosition=Vector3.Lerp(btnForgePanel.transform.localPosition,forgeTarget, info_panel_trans_speed1*Time.deltaTime);
			btnDissolvePanel.transform.localPosition=Vector3.Lerp(btnDissolvePanel.transform.localPosition,dissolveTarget, info_panel_trans_speed1*Time.deltaTime);
			
			btnAutoForgePanel.transform.localPosition=Vector3.Lerp(btnAutoForgePanel.transform.localPosition,autoForgeTarget, info_panel_trans_speed1*Time.deltaTime);
			btnAutoDissolvePanel.transform.localPosition=Vector3.Lerp(btnAutoDissolvePanel.transform.localPosition,autoDissolveTarget, info_panel_trans_speed1*Time.deltaTime);
			
			// Resumes on the next frame.
			yield return 0;
		}
		
		// Snapping removes the tail the easing leaves, so every element ends exactly on its target
		// whatever the frame rate.
		infoPanel.transform.localPosition=new Vector3(0,-90f,0);
		infoPanel.transform.localScale=new Vector3(1,1,1);
		btnForgePanel.transform.localPosition=forgeTarget;
		btnDissolvePanel.transform.localPosition=dissolveTarget;
		btnAutoForgePanel.transform.localPosition=autoForgeTarget;
		btnAutoDissolvePanel.transform.localPosition=autoDissolveTarget;
	}
	
	//start bar and num control one by one
	void CheckNumAndBarChange(){
		// Each target list is a queue of (current, max) pairs and only the head is animated. The
		// head is dropped once the bar is within 0.001 of x/y. The Lerp factor is multiplied by
		// the queue length so a backlog drains faster, and it is capped at 1 so the bar cannot
		// overshoot. For example, speed 5, dt 0.02 and 3 queued gives 0.3.
		if(GameStatus.targetItemProgressList.Count>0){
			if(Mathf.Abs(itemProgressBar.transform.localScale.x-GameStatus.targetItemProgressList[0].x*1f/GameStatus.targetItemProgressList[0].y)>0.001f){
				itemProgressBar.transform.localScale=Vector3.Lerp(itemProgressBar.transform.localScale,new Vector3(GameStatus.targetItemProgressList[0].x*1f/GameStatus.targetItemProgressList[0].y,1,1), Mathf.Min(1,bar_trans_speed*Time.deltaTime*GameStatus.targetItemProgressList.Count));
				// The text follows the bar rather than the target: scale 0.42 with max 50 shows
				// "21/50".
				int tempA=Mathf.RoundToInt(itemProgressBar.transform.localScale.x*GameStatus.targetItemProgressList[0].y);
				int tempB=GameStatus.targetItemProgressList[0].y;
				itemProgressValueText.text=tempA+"/"+tempB;
			}
			else{
				// On arrival the text shows the exact pair. The item bar keeps the scale it
				// reached within 0.001.
				itemProgressValueText.text=GameStatus.targetItemProgressList[0].x+"/"+GameStatus.targetItemProgressList[0].y;
				GameStatus.targetItemProgressList.RemoveAt(0);
			}
		}
		
		if(GameStatus.targetBagEnergyList.Count>0){
			if(Mathf.Abs(bagEnergyBar.transform.localScale.x-GameStatus.targetBagEnergyList[0].x*1f/GameStatus.targetBagEnergyList[0].y)>0.001f){
				bagEnergyBar.transform.localScale=Vector3.Lerp(bagEnergyBar.transform.localScale,new Vector3(GameStatus.targetBagEnergyList[0].x*1f/GameStatus.targetBagEnergyList[0].y,1,1), Mathf.Min(1,bar_trans_speed*Time.deltaTime*GameStatus.targetBagEnergyList.Count));
				int tempA=Mathf.RoundToInt(bagEnergyBar.transform.localScale.x*GameStatus.targetBagEnergyList[0].y);
				int tempB=GameStatus.targetBagEnergyList[0].y;
				bagEnergyText.text=tempA+"/"+tempB;
			}
			else{
				// Energy and exp bars are snapped to the exact ratio when their head entry is
				// removed.
				bagEnergyBar.transform.localScale=new Vector3(GameStatus.targetBagEnergyList[0].x*1f/GameStatus.targetBagEnergyList[0].y,1,1);
				bagEnergyText.text=GameStatus.targetBagEnergyList[0].x+"/"+GameStatus.targetBagEnergyList[0].y;
				GameStatus.targetBagEnergyList.RemoveAt(0);
			}
		}
		if(GameStatus.targetBagExpList.Count>0){
			if(Mathf.Abs(bagExpBar.transform.localScale.x-GameStatus.targetBagExpList[0].x*1f/GameStatus.targetBagExpList[0].y)>0.001f){
				bagExpBar.transform.localScale=Vector3.Lerp(bagExpBar.transform.localScale,new Vector3(GameStatus.targetBagExpList[0].x*1f/GameStatus.targetBagExpList[0].y,1,1), Mathf.Min(1,bar_trans_speed*Time.deltaTime*GameStatus.targetBagExpList.Count));
				int tempA=Mathf.RoundToInt(bagExpBar.transform.localScale.x*GameStatus.targetBagExpList[0].y);
				int tempB=GameStatus.targetBagExpList[0].y;
				bagExpText.text=tempA+"/"+tempB;
			}
			else{
				bagExpBar.transform.localScale=new Vector3(GameStatus.targetBagExpList[0].x*1f/GameStatus.targetBagExpList[0].y,1,1);
				bagExpText.text=GameStatus.targetBagExpList[0].x+"/"+GameStatus.targetBagExpList[0].y;
				GameStatus.targetBagExpList.RemoveAt(0);
			}
		}
	}
	
	//start scene
	public void FromTitleToPlaying_newgame(){
		// Restores normal time, since deltaTime-driven loops cannot advance while timeScale is 0.
		Time.timeScale=1;
		if(GameStatus.CurrentSceneState==SceneState.title){
			// Slot data is reset before the playing scene is built from it.
			GameSlot.InitData();
			StopCoroutine("FromTitleToPlayingIn");
			// Passing true selects the curtain-and-zoom entry path in FromTitleToPlayingIn.
			StartCoroutine("FromTitleToPlayingIn",true);
		}
	}
	
	/// <summary>
	/// Fades the black curtain in over 1/speedScale seconds, holds it for 0.25 s and fades it out
	/// again. It then collapses the curtain's x-scale to 0 to hide it. With speedScale 2 the whole
	/// run takes about 1.25 s.
	/// </summary>
	IEnumerator CurtainInOut(float speedScale=1){
		imageCurtain.color=new Color(0,0,0,0);
		curtain.transform.localScale=new Vector3(1,1,1);
		for(float i=0;i<=1;i+=Time.deltaTime*speedScale){
			imageCurtain.color=new Color(0,0,0,i);
			yield return 0;
		}
		imageCurtain.color=new Color(0,0,0,1);
		for(float i=0;i<=0.25f;i+=Time.deltaTime){
		yield return 0;
		}
		for(float i=1;i>=0;i-=Time.deltaTime*speedScale){
			imageCurtain.color=new Color(0,0,0,i);
			yield return 0;
		}
		imageCurtain.color=new Color(0,0,0,0);
		curtain.transform.localScale=new Vector3(0,1,1);
	}
	
	IEnumerator CurtainLeafInOut(){
		imageCurtain.color=new Color(0,0,0,0);
		curtain.transform.localScale=new Vector3(1,1,1);
		
		// Spawns 10 columns by 17 rows, 170 leaves in all. Columns run from x -1020 to -300 in
		// steps of 80 and rows from y -440 to 440 in steps of 55, each jittered by -20..19.
		// Random.Range(0,2) picks prefab 0 or 1.
		for(int j=-6;j<=3;j++){
			for(int i=-8;i<=8;i++){
				leavesInTitle.Add(Object.Instantiate(leaf[Random.Range(0,2)],effectsCurtain.transform));
				leavesInTitle[leavesInTitle.Count-1].transform.localPosition=new Vector3(j*80+Random.Range(-20,20)-540,i*55+Random.Range(-20,20),0);
				leavesInTitle[leavesInTitle.Count-1].transform.localRotation=Quaternion.Euler(0,0,Random.Range(-30,30));
				leavesInTitle[leavesInTitle.Count-1].GetComponent<TurningLeafUnit>().startLeaf(Random.Range(0,180), new Vector3(660+Random.Range(0,300),0,0),3,LeafTurningType.moveToRight);
			}
		}
		
		// Over one second the playing layer slides from x -540 to 0 while the title slides from 0
		// to 540. Both are then snapped, and the title is hidden by zero x-scale.
		for(float t=0;t<=1f;t+=Time.deltaTime){
			playing.transform.localPosition=new Vector3(-540+540*t,0,0);
			title.transform.localPosition=new Vector3(540*t,0,0);
			yield return 0;
		}
		title.transform.localScale=new Vector3(0,1,1);
		title.transform.localPosition=new Vector3(0,0,0);
		playing.transform.localPosition=new Vector3(0,0,0);
		curtain.transform.localScale=new Vector3(0,1,1);
	}

	IEnumerator CurtainLeafInOutInPlaying(){
		imageCurtain.color=new Color(0,0,0,0);
		curtain.transform.localScale=new Vector3(1,1,1);
		
		// Spawns the same 170 leaves, but clustered within about 50 units of the centre. The x in
		// the vector grows by row, from 330 for i=-8 to 1130 for i=8.
		for(int j=-6;j<=3;j++){
			for(int i=-8;i<=8;i++){
				leavesInTitle.Add(Object.Instantiate(leaf[Random.Range(0,2)],effectsCurtain.transform));
				leavesInTitle[leavesInTitle.Count-1].transform.localPosition=new Vector3(Random.Range(-50,50),Random.Range(-50,50),0);
				leavesInTitle[leavesInTitle.Count-1].transform.localRotation=Quaternion.Euler(0,0,Random.Range(-30,30));
				leavesInTitle[leavesInTitle.Count-1].GetComponent<TurningLeafUnit>().startLeaf(Random.Range(0,180), new Vector3(330+(8+i)*50,0,0),2,LeafTurningType.swirlOutside);
			}
		}
		
		// Only a delay of about one second before the curtain is collapsed.
		for(float t=0;t<=1f;t+=Time.deltaTime){
			yield return 0;
		}
		curtain.transform.localScale=new Vector3(0,1,1);
	}
	
	/// <summary>
	/// Zooms the title layer up to 1.8x while shifting it toward (-213, 372) over 1/speedScale
	/// seconds. It then resets the layer and hides the title, so the title is unzoomed the next
	/// time it is shown.
	/// </summary>
	IEnumerator newGameBtnStartCR(float speedScale=1){
		for(float i=0;i<=1;i+=Time.deltaTime*speedScale){
			
			title_total_layer.transform.localScale=new Vector3(1+i*0.8f,1+i*0.8f,1);
			title_total_layer.transform.localPosition=new Vector3(-i*213,i*372f,1);
			
			yield return 0;
		}
		
		title_total_layer.transform.localScale=new Vector3(1,1,1);
		title_total_layer.transform.localPosition=new Vector3(0,0,0);
		
		title.transform.localScale=new Vector3(0,1,1);
	}
	
	IEnumerator FromTitleToPlayingIn(bool isNew=true){
		
		// Control is off while the UI is reset and only comes back on at the check below. That
		// check runs in the same frame, before any yield.
		GameStatus.canControl=false;
		GameStatus.CurrentSceneState=SceneState.playing;
		GameStatus.CurrentPlayMode=PlayMode.story;
		ResetPlayingUIUnits();
		
		if(isStoryModeOn){
			StartGameAndStartNewSentence();
		}
		
		bagCellBoardCanvas.UpdateItemCell();
		UpdateCurrentBagValue();
		
		float speedScale=1;
		
		
		// Passes unless one of the calls above changed the scene state.
		if(GameStatus.CurrentSceneState==SceneState.playing){
			GameStatus.canControl=true;
		}
		
		speedScale=1;
		// A new game runs the curtain fade and the title zoom together and waits about one second,
		// when the curtain is at full black. The playing layer is then put in place out of sight.
		// A loaded game instead parks the playing layer at x -540 for CurtainLeafInOut to slide
		// in.
		if(isNew){
			
			StopCoroutine("CurtainInOut");
			StartCoroutine("CurtainInOut",speedScale);
			
			StopCoroutine("newGameBtnStartCR");
			StartCoroutine("newGameBtnStartCR",speedScale);
			
			for(float i=0;i<=1;i+=Time.deltaTime*speedScale){
				yield return 0;
			}
			playing.transform.localPosition=new Vector3(0,0,0);
			playing.transform.localScale=new Vector3(1,1,1);
		}else{
			playing.transform.localPosition=new Vector3(-540,0,0);
			playing.transform.localScale=new Vector3(1,1,1);
			StopCoroutine("CurtainLeafInOut");
			StartCoroutine("CurtainLeafInOut");
		}
	}
	
	public void FromPlayingToTitle(){
		// Only allowed from the pause menu with control enabled.
		if(GameStatus.canControl&&GameStatus.CurrentSceneState==SceneState.playing_pause){
			ResetPauseBtnsPosition();
			
			// Story paragraph animations are stopped so they do not keep running once the title is
			// shown.
			StopCoroutine("StoryParagraphAnimationCRFull");
			StopCoroutine("StoryParagraphAnimationCR");
			
			StopCoroutine("FromPlayingToTitleIn");
			StartCoroutine(FromPlayingToTitleIn());
			StopCoroutine("PausePlayingCR");
			StopCoroutine("ExitPausePlayingCR");
			// The pause menu's exit animation runs alongside the return to the title.
			StartCoroutine("ExitPausePlayingCR");
			
		}
	}
	
	IEnumerator FromPlayingToTitleIn(){
		
		// The state switches to title at once, before the fade finishes.
		GameStatus.CurrentSceneState=SceneState.title;
		
		imageCurtain.color=new Color(0,0,0,0);
		curtain.transform.localScale=new Vector3(1,1,1);
		for(float i=0;i<=1f;i+=Time.deltaTime){
			imageCurtain.color=new Color(0,0,0,i);
			yield return 0;
		}
		imageCurtain.color=new Color(0,0,0,1);
		
		// Layers are swapped while the screen is fully black: title and ending list are shown, and
		// the playing layer and story backdrops are collapsed.
		storyParagraphBackLayer.transform.localScale=new Vector3(0,1,1);
		storyParagraphBackBack.transform.localScale=new Vector3(0,1,1);
		title.transform.localScale=new Vector3(1,1,1);
		playing.transform.localScale=new Vector3(0,1,1);
		endingList.transform.localScale=new Vector3(1,1,1);
		for(float i=1;i>=0;i-=Time.deltaTime){
			imageCurtain.color=new Color(0,0,0,i);
			yield return 0;
		}
		imageCurtain.color=new Color(0,0,0,0);
		curtain.transform.localScale=new Vector3(0,1,1);
	}
	
	void StartGameAndStartNewSentence(){
		GameSlot.StartNewSentence();
		UpdatePlayingBack();
	}
	
	//save and load
	public void TrySaveOrLoadInSlot(int id=0){
		if(GameStatus.CurrentSceneState==SceneState.playing_savelist){
			TrySaveInSlot(id);
		}else if(GameStatus.CurrentSceneState==SceneState.playing_loadlist||GameStatus.CurrentSceneState==SceneState.title_loadlist){
			TryLoadInSlot(id);
		}
	}
	
	void TrySaveInSlot(int id =0){
		if(GameSlot.CanSave){
			int slotId=0;
			// Id 0 or less stays slot 0. Ids 1 to 6 map onto the current page, so page 2, id 3
			// gives (2-1)*6+3 = 9.
			if(id>0){
				slotId=(GameSlot.currentSlotPage-1)*6+id;
			}
			// An occupied slot asks for confirmation through a box tagged 1000+slot. An empty slot
			// issues order 1000+slot directly.
			if(PlayerPrefs.HasKey("ProgressSlotStr_"+slotId)){
				GameSlot.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["warning"].ToString(),SentenceBank.pack.sentences["isOverWriteOrNot"].ToString(),1000+slotId,false));
			}else{
				GameSlot.AddSystemOrderFunction(1000+slotId);
			}
		}else{
			GameSlot.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["error"].ToString(),SentenceBank.pack.sentences["cannot_save_in_this_slot"].ToString(),0,false));
		}
	}
	void TryLoadInSlot(int id=0){
		int slotId=0;
		if(id>0){
			slotId=(GameSlot.currentSlotPage-1)*6+id;
		}
		// An empty slot does nothing.
		if(PlayerPrefs.HasKey("ProgressSlotStr_"+slotId)){
			// In game, loading is confirmed through a box tagged 2000+slot. From the title it
			// proceeds at once: the list closes, data is reset and the slot is read, then the leaf
			// transition (false) enters the playing scene.
			if(GameStatus.CurrentSceneState==SceneState.playing_loadlist){
				GameSlot.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["warning"].ToString(),SentenceBank.pack.sentences["isLoadHereOrNot"].ToString(),2000+slotId,false));
			}else if(GameStatus.CurrentSceneState==SceneState.title_loadlist){
				StopCoroutine("CloseLoadListCR");
				StartCoroutine("CloseLoadListCR");
				
				GameSlot.InitData();
				
				GameSlot.LoadSingleSlot(slotId);
				
				StopCoroutine("FromTitleToPlayingIn");
				StartCoroutine("FromTitleToPlayingIn",false);
			}
		}
	}
	
	public void TryDeleteSlot(int id=0){
		int slotId=0;
		if(id>0){
			slotId=(GameSlot.currentSlotPage-1)*6+id;
		}
		// Runs in any state and whether or not the key exists. PlayerPrefs.DeleteKey on a missing
		// key has no effect.
		PlayerPrefs.DeleteKey("ProgressSlotStr_"+slotId);
		UpdateSaveLoadSlotBriefText();
		GameSlot.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["complete"].ToString(),SentenceBank.pack.sentences["has_delete_slot"].ToString(),0,false));
	}
	
	public void OpenSaveMenuInPlaying(){
		if(GameStatus.CurrentSceneState==SceneState.playing_pause){
			// When saving is not allowed, an error box is shown instead and the state stays at
			// pause.
			if(GameSlot.CanSave){
				GameStatus.CurrentSceneState=SceneState.playing_savelist;
				StopCoroutine("OpenSaveListCR");
				StopCoroutine("CloseSaveListCR");
				StartCoroutine("OpenSaveListCR");
				UpdateSaveLoadSlotBriefText();
			}else{
				GameSlot.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["error"].ToString(),SentenceBank.pack.sentences["cannot_save_in_changing"].ToString(),0,false));
			}
		}
	}
	
	public void OpenLoadMenuInPlaying(){
		if(GameStatus.CurrentSceneState==SceneState.playing_pause){
			GameStatus.CurrentSceneState=SceneState.playing_loadlist;
			StopCoroutine("OpenLoadListCR");
			StopCoroutine("CloseLoadListCR");
			StartCoroutine("OpenLoadListCR");
			UpdateSaveLoadSlotBriefText();
		}
	}
	
	public void OpenLoadMenuInTitle(){
		Time.timeScale=1;
		if(GameStatus.CurrentSceneState==SceneState.title){
			GameStatus.CurrentSceneState=SceneState.title_loadlist;
			StopCoroutine("OpenLoadListCR");
			StopCoroutine("CloseLoadListCR");
			StartCoroutine("OpenLoadListCR");
			UpdateSaveLoadSlotBriefText();
		}
	}
	
	public void CloseSaveOrLoadList(){
		if(GameStatus.CurrentSceneState==SceneState.playing_savelist){
			CloseSaveList();
		}else if(GameStatus.CurrentSceneState==SceneState.playing_loadlist||GameStatus.CurrentSceneState==SceneState.title_loadlist){
			CloseLoadList();
		}
	}
	
	void UpdateSaveLoadSlotBriefText(){
		// Button 0 always shows slot 0, and its id label is left as is. Buttons 1 to 6 show slots
		// (page-1)*6+1 to +6, so page 3 shows slots 13 to 18.
		btnSaveLoadSlotBriefText[0].text=GameSlot.GetSlotBriefStr(0);
		for(int i=2;i<=7;i++){
			int slotId=(GameSlot.currentSlotPage-1)*6+i-1;
			btnSaveLoadSlotBriefText[i-1].text=GameSlot.GetSlotBriefStr(slotId);
			btnSaveLoadSlotIdText[i-1].text="#"+slotId;
		}
		saveSlotPageStrText.text="页："+GameSlot.currentSlotPage+"/"+GameSlot.maxSlotPage;
	}
	
	public void SwitchSaveLoadSlotPage(int delta){
		// Wraps at both ends: going below 1 lands on maxSlotPage and going above the maximum lands
		// on page 1. A large step such as -5 from page 2 therefore lands on the last page.
		GameSlot.currentSlotPage+=delta;
		if(GameSlot.currentSlotPage<1){GameSlot.currentSlotPage=GameSlot.maxSlotPage;}
		if(GameSlot.currentSlotPage>GameSlot.maxSlotPage){GameSlot.currentSlotPage=1;}
		UpdateSaveLoadSlotBriefText();
	}
	
	//save and load list start
	IEnumerator OpenSaveListCR(){
		saveLoadExitBtn.transform.localScale=new Vector3(0,0,0);
		saveLoadTitle.transform.localPosition=saveLoadTitleStartPosition;
		saveAndLoadWhiteMaskImage.color=new Color(1,1,1,0);
		
		saveLoadTitleStrText.text=SentenceBank.pack.sentences["save_slots"].ToString();
		UpdateSaveLoadSlotBriefText();
		
		// The save list moves only buttons at indices 1 to 7, so the slot-0 button at index 0 is
		// not brought in. The load list moves all 8.
		for(int i=2;i<=8;i++){
			btnSaveLoadSlot[i-1].transform.localPosition=btnSaveSlotStartPosition[i-1];
		}
		// Over 0.5 s with a 15*dt easing factor, the exit button grows from 0, the title and
		// buttons slide from their start to their end positions, and the white mask fades in.
		// Everything is then snapped.
		for(float i=0;i<=0.5f;i+=Time.deltaTime){
			saveLoadExitBtn.transform.localScale=Vector3.Lerp(saveLoadExitBtn.transform.localScale, new Vector3(1,1,1),15f*Time.deltaTime);
			saveLoadTitle.transform.localPosition=Vector3.Lerp(saveLoadTitle.transform.localPosition,saveLoadTitleEndPosition,
				15f*Time.deltaTime);
			for(int j=2;j<=8;j++){
				btnSaveLoadSlot[j-1].transform.localPosition=Vector3.Lerp(btnSaveLoadSlot[j-1].transform.localPosition,btnSaveSlotEndPosition[j-1],
				15f*Time.deltaTime);
			}
			saveAndLoadWhiteMaskImage.color=Color.Lerp(saveAndLoadWhiteMaskImage.color,new Color(1,1,1,1),
				15f*Time.deltaTime);
			yield return 0;
		}
		saveLoadExitBtn.transform.localScale=new Vector3(1,1,1);
		saveLoadTitle.transform.localPosition=saveLoadTitleEndPosition;
		saveAndLoadWhiteMaskImage.color=new Color(1,1,1,1);
		for(int j=2;j<=8;j++){
			btnSaveLoadSlot[j-1].transform.localPosition=btnSaveSlotEndPosition[j-1];
		}
	}
	
	void CloseSaveList(){
		// Ignored while a message box is open. The state returns to pause before the close
		// animation starts.
		if(GameStatus.CurrentSceneState==SceneState.playing_savelist&&!GameSlot.IsMsgBoxOn){
			GameStatus.CurrentSceneState=SceneState.playing_pause;
			StopCoroutine("OpenSaveListCR");
			StopCoroutine("CloseSaveListCR");
			StartCoroutine("CloseSaveListCR");
		}
	}
	
	IEnumerator CloseSaveListCR(){
		// Starting from the snapped open layout makes the close play the same way even when the
		// open animation was stopped partway.
		saveLoadExitBtn.transform.localScale=new Vector3(1,1,1);
		saveLoadTitle.transform.localPosition=saveLoadTitleEndPosition;
		saveAndLoadWhiteMaskImage.color=new Color(1,1,1,1);
		for(int j=2;j<=8;j++){
			btnSaveLoadSlot[j-1].transform.localPosition=btnSaveSlotEndPosition[j-1];
		}
		
		for(float i=0;i<=0.5f;i+=Time.deltaTime){
			saveLoadExitBtn.transform.localScale=Vector3.Lerp(saveLoadExitBtn.transform.localScale, new Vector3(0,0,0),15f*Time.deltaTime);
			saveLoadTitle.transform.localPosition=Vector3.Lerp(saveLoadTitle.transform.localPosition,saveLoadTitleStartPosition,
				15f*Time.deltaTime);
			for(int j=2;j<=8;j++){
				btnSaveLoadSlot[j-1].transform.localPosition=Vector3.Lerp(btnSaveLoadSlot[j-1].transform.localPosition,btnSaveSlotStartPosition[j-1],
				15f*Time.deltaTime);
			}
			saveAndLoadWhiteMaskImage.color=Color.Lerp(saveAndLoadWhiteMaskImage.color,new Color(1,1,1,0),
				15f*Time.deltaTime);
			yield return 0;
		}
		saveLoadExitBtn.transform.localScale=new Vector3(0,0,0);
		saveLoadTitle.transform.localPosition=saveLoadTitleStartPosition;
		saveAndLoadWhiteMaskImage.color=new Color(1,1,1,0);
		for(int j=2;j<=8;j++){
			btnSaveLoadSlot[j-1].transform.localPosition=btnSaveSlotStartPosition[j-1];
		}
	}
	
	IEnumerator OpenLoadListCR(){
		saveLoadExitBtn.transform.localScale=new Vector3(0,0,0);
		saveLoadTitle.transform.localPosition=saveLoadTitleStartPosition;
		saveAndLoadWhiteMaskImage.color=new Color(1,1,1,0);
		
		saveLoadTitleStrText.text=SentenceBank.pack.sentences["load_slots"].ToString();
		UpdateSaveLoadSlotBriefText();
		
		// Unlike the save list, index 0 is included, so slot 0 can be loaded.
		for(int i=1;i<=8;i++){
			btnSaveLoadSlot[i-1].transform.localPosition=btnLoadSlotStartPosition[i-1];
		}
		
		for(float i=0;i<=0.5f;i+=Time.deltaTime){
			saveLoadExitBtn.transform.localScale=Vector3.Lerp(saveLoadExitBtn.transform.localScale, new Vector3(1,1,1),15f*Time.deltaTime);
			saveLoadTitle.transform.localPosition=Vector3.Lerp(saveLoadTitle.transform.localPosition,saveLoadTitleEndPosition,
				15f*Time.deltaTime);
			for(int j=1;j<=8;j++){
				btnSaveLoadSlot[j-1].transform.localPosition=Vector3.Lerp(btnSaveLoadSlot[j-1].transform.localPosition,btnLoadSlotEndPosition[j-1],
				15f*Time.deltaTime);
			}
			saveAndLoadWhiteMaskImage.color=Color.Lerp(saveAndLoadWhiteMaskImage.color,new Color(1,1,1,1),
				15f*Time.deltaTime);
			yield return 0;
		}
		
		saveLoadExitBtn.transform.localScale=new Vector3(1,1,1);
		saveLoadTitle.transform.localPosition=saveLoadTitleEndPosition;
		saveAndLoadWhiteMaskImage.color=new Color(1,1,1,1);
		for(int j=1;j<=8;j++){
			btnSaveLoadSlot[j-1].transform.localPosition=btnLoadSlotEndPosition[j-1];
		}
	}
	
	void CloseLoadList(){
		// Returns to pause or to the title depending on where the list was opened. Like saving, it
		// is ignored while a message box is open.
		if(GameStatus.CurrentSceneState==SceneState.playing_loadlist&&!GameSlot.IsMsgBoxOn){
			GameStatus.CurrentSceneState=SceneState.playing_pause;
			StopCoroutine("OpenLoadListCR");
			StopCoroutine("CloseLoadListCR");
			StartCoroutine("CloseLoadListCR");
		}else if(GameStatus.CurrentSceneState==SceneState.title_loadlist&&!GameSlot.IsMsgBoxOn){
			GameStatus.CurrentSceneState=SceneState.title;
			StopCoroutine("OpenLoadListCR");
			StopCoroutine("CloseLoadListCR");
			StartCoroutine("CloseLoadListCR");
		}
	}
}
