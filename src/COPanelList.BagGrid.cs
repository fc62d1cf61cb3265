/*
 * Turns left-mouse input on the bag grid into item actions and runs the info panel's forge and
 * dissolve controls. CheckBagCellClick reads the button in three phases that share hasClickDown,
 * startPosition/startPositionId and endPosition/endPositionId: a press on a cell records the
 * start, each held frame places the two drag hints over the target, and the release clicks, moves,
 * combines or throws. Combines go through CombineTwoItem and throws through ConfirmThrowItem. The
 * forge and dissolve targets in GameSlot are clamped by CheckTargetLvLegal whenever they change.
 * The to-end methods repeat TryForge or TryDissolve within one frame, while the auto methods run
 * them in coroutines started and stopped by name, and each entry point stops both coroutines
 * first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Random = UnityEngine.Random;


public partial class COPanelList : MonoBehaviour
{
    #region Free
    /// <summary>
    /// Reads the left mouse button in three phases: a press on a cell arms the handling, a held
    /// button updates the hints, and the release acts and clears the press. Cell ids from
    /// GetCellClickPosition are 1-based, and a value of 0 or less means the pointer is over no
    /// cell.
    /// </summary>
    void CheckBagCellClick()
    {
        // Input is ignored outside the playing state, while a message box is open, during speed
        // skip, and while the current sentence hides the panel.
        if (GameStatus.CurrentSceneState == SceneState.playing && !GameSlot.IsMsgBoxOn && !GameSlot.IsInSpeedSkip && !GameSlot.IsCurrentSentenceHidePanel)
        {
                // A press outside any cell does not set hasClickDown, so only a press that starts
                // on a cell can lead to a click, move, combine or throw on release.
                if (Input.GetMouseButtonDown(0))
                    {
                        if (GetCellClickPosition(Input.mousePosition) > 0)
                        {
                            hasClickDown = true;

                            // startPosition keeps the raw screen position for the 30-pixel drag
                            // test, and startPositionId keeps the cell under it.
                            startPosition = Input.mousePosition;
                            startPositionId = GetCellClickPosition(Input.mousePosition);
                        }
                    }
                    else if (Input.GetMouseButton(0))
                    {
                        // Drag time builds up on every held frame, even off the grid, and is set
                        // back to 0 on release.
                        GameSlot.currentPlayingDragTime += Time.deltaTime;

                    // When the pointer leaves the grid while held, the else branch hides both
                    // hints and endPositionId keeps the last cell it was over.
                    if (GetCellClickPosition(Input.mousePosition) > 0)
                        {
                            endPosition = Input.mousePosition;
                            endPositionId = GetCellClickPosition(Input.mousePosition);

                            // upOrDown is read on every frame but only matters in the advanced
                            // both mode, where 1 enlarges the combine hint and 2 enlarges the feed
                            // hint.
                            int upOrDown = GetUpOrDown(Input.mousePosition);

                            // Item ids index MapDataLib.mdItemLib.item from 1, and 0 means the
                            // cell is empty.
                            int itemId_start = GameSlot.dataBag.GetItemId(startPositionId);
                            int itemId_end = GameSlot.dataBag.GetItemId(endPositionId);


                            if (itemId_start > 0)
                            {

                                // A drag counts only once the pointer is more than 30 screen
                                // pixels from the press point and on another cell. Until then the
                                // start item is shown as being chosen. The release uses the same
                                // 30-pixel test to tell a click from a drag.
                                if (Vector3.Distance(startPosition, endPosition) > 30 && startPositionId != endPositionId)
                                {
                                    //拖动   
                                    if (itemId_end > 0)
                                    {
                                        // Dragging item id 8 onto any other kind of item shows the
                                        // copy hint. This test comes before every combine rule, as
                                        // in the release branch that gives the dragged item the
                                        // target's id.
                                        if (itemId_start == 8 && itemId_end != 8) {
                                            // Hint 0 sits above the target cell. Cells run four to
                                            // a row, 120 units apart, so id 6 gives x = -180 + (5
                                            // % 4) * 120 = -60 and y = 330 - ceil(6 / 4) * 120 =
                                            // 90. Hint 1 uses 270 in place of 330 and so lands 60
                                            // units lower, at y = 30.
                                            dragHintBack[0].transform.localPosition = new Vector3(-180 + ((endPositionId - 1) % 4) * 120, 330 - Mathf.CeilToInt(endPositionId / 4f) * 120, 0);
                                            dragHintText[0].text = SentenceBank.pack.sentences["copy"].ToString() + MapDataLib.mdItemLib.item[itemId_end - 1].name;
                                            dragHintBack[0].transform.localScale = Vector3.one;
                                            dragHintBack[1].transform.localScale = Vector3.zero;

                                        }
                                        else if (GameSlot.IsOpenCombine)
                                        {

                                            // The rule is looked up for the ordered pair (dragged,
                                            // target). A result id c equal to the target's id
                                            // means the pair makes nothing new, and the drop only
                                            // feeds experience.
                                            CombineRule cr = MapDataLib.mdItemLib.GetNewItemId(itemId_start, itemId_end);
                                            int combineItemId = cr.c;
                                            CombineHintType hintType = cr.hintType;

                                            bool isCrystalToCrystal = false;
                                            // isCrystalToCrystal is set only for a dragged id
                                            // above 9 dropped onto a target id below 9, so id 9 on
                                            // either side never sets it. In the advanced mode such
                                            // a pair shows only the feed hint, and CombineTwoItem
                                            // never turns it into a new item.
                                            if (itemId_end < 9 && itemId_start > 9)
                                            {
                                                isCrystalToCrystal = true;
                                            }


                                            if (combineItemId != itemId_end)
                                            {
                                                //可融合
                                                if (GameSlot.IsOpenAdvanceCombine)
                                                {
                                                if (isCrystalToCrystal)
                                                {
                                                    dragHintBack[0].transform.localScale = Vector3.zero;
                                                    dragHintBack[1].transform.localScale = Vector3.one;
                                                    dragHintBack[1].transform.localPosition = new Vector3(- 180 + ((endPositionId - 1) % 4) * 120, 270 - Mathf.CeilToInt(endPositionId / 4f) * 120, 0);
                                                    dragHintText[1].text = SentenceBank.pack.sentences["feed_exp"].ToString();
                                                }
                                                else
                                                {

                                                    // With the advanced combine, the player's combine
                                                    // mode chooses the hints. Both mode shows the two
                                                    // hints stacked on the target, combine_first shows
                                                    // only the combine hint, and feed_first shows only
                                                    // the feed hint.
                                                    if (GameStatus.currentCombineMode == CombineBtnMode.both)
                                                    {
                                                        // In both mode the hints appear only while
                                                        // GetUpOrDown reports 1 or 2, and any other value
                                                        // hides them. The enlarged hint (1.2 against 0.8)
                                                        // names the action a release at that spot will
                                                        // perform.
                                                        if (upOrDown == 1 || upOrDown == 2)
                                                        {


                                                            dragHintBack[0].transform.localPosition = new Vector3(-180 + ((endPositionId - 1) % 4) * 120, 330 - Mathf.CeilToInt(endPositionId / 4f) * 120, 0);
                                                            dragHintBack[1].transform.localPosition = new Vector3(-180 + ((endPositionId - 1) % 4) * 120, 270 - Mathf.CeilToInt(endPositionId / 4f) * 120, 0);
                                                            // The combine sentence is looked up by the name of
                                                            // the rule's hintType, followed by the name of the
                                                            // resulting item.
                                                            dragHintText[0].text = SentenceBank.pack.sentences[cr.hintType.ToString()].ToString() + MapDataLib.mdItemLib.item[combineItemId - 1].name;
                                                            dragHintText[1].text = SentenceBank.pack.sentences["feed_exp"].ToString();

                                                            if (upOrDown == 1)
                                                            {
                                                                dragHintBack[0].transform.localScale = Vector3.one * 1.2f;
                                                                dragHintBack[1].transform.localScale = Vector3.one * 0.8f;

                                                            }
                                                            else if (upOrDown == 2)
                                                            {
                                                                dragHintBack[0].transform.localScale = Vector3.one * 0.8f;
                                                                dragHintBack[1].transform.localScale = Vector3.one * 1.2f;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            dragHintBack[0].transform.localScale = Vector3.zero;
                                                            dragHintBack[1].transform.localScale = Vector3.zero;


                                                        }
                                                    }
                                                    else if (GameStatus.currentCombineMode == CombineBtnMode.combine_first)
                                                    {
                                                        {
                                                            // combine_first always shows the combine hint,
                                                            // whatever half of the cell the pointer is in,
                                                            // because the release forces side 1 in this mode.
                                                            dragHintBack[0].transform.localPosition = new Vector3(- 180 + ((endPositionId - 1) % 4) * 120, 330 - Mathf.CeilToInt(endPositionId / 4f) * 120, 0);

                                                            dragHintText[0].text = SentenceBank.pack.sentences[cr.hintType.ToString()].ToString() + MapDataLib.mdItemLib.item[combineItemId - 1].name;

                                                            dragHintBack[0].transform.localScale = Vector3.one;
                                                            dragHintBack[1].transform.localScale = Vector3.zero;


                                                        }

                                                    }
                                                    else if (GameStatus.currentCombineMode == CombineBtnMode.feed_first)
                                                    {
                                                        {
                                                            // feed_first always shows the feed hint, because the
                                                            // release forces side 2 in this mode.
                                                            dragHintBack[0].transform.localScale = Vector3.zero;
                                                            dragHintBack[1].transform.localScale = Vector3.one;
                                                            dragHintBack[1].transform.localPosition = new Vector3(-180 + ((endPositionId - 1) % 4) * 120, 270 - Mathf.CeilToInt(endPositionId / 4f) * 120, 0);
                                                            dragHintText[1].text = SentenceBank.pack.sentences["feed_exp"].ToString();


                                                        }

                                                    }
                                                }
                                                }
                                                else
                                                {
                                                    // Without the advanced combine, only a combine-type
                                                    // rule shows the combine hint. Any other hint type
                                                    // shows feeding, as on release, where such a rule is
                                                    // passed side 2.
                                                    if (hintType == CombineHintType.combine )
                                                    {
                                                        //融合
                                                        dragHintBack[0].transform.localPosition = new Vector3(-180 + ((endPositionId - 1) % 4) * 120, 330 - Mathf.CeilToInt(endPositionId / 4f) * 120, 0);
                                                        dragHintText[0].text = SentenceBank.pack.sentences[cr.hintType.ToString()].ToString() + MapDataLib.mdItemLib.item[combineItemId - 1].name;
                                                        dragHintBack[0].transform.localScale = Vector3.one;
                                                        dragHintBack[1].transform.localScale = Vector3.zero;
                                                    }
                                                    else
                                                    {
                                                        //融合消耗

                                                        dragHintBack[0].transform.localScale = Vector3.zero;
                                                        dragHintBack[1].transform.localScale = Vector3.one;
                                                        dragHintBack[1].transform.localPosition = new Vector3(- 180 + ((endPositionId - 1) % 4) * 120, 270 - Mathf.CeilToInt(endPositionId / 4f) * 120, 0);
                                                        dragHintText[1].text = SentenceBank.pack.sentences["feed_exp"].ToString();
                                                        

                                                    }
                                                }
                                            }
                                            else
                                            {
                                                //纯消耗
                                                dragHintBack[0].transform.localScale = Vector3.zero;
                                                // Same result id as the target: only feeding is
                                                // possible, so only the lower hint is shown.
                                                dragHintBack[1].transform.localScale = Vector3.one;
                                                dragHintBack[1].transform.localPosition =new Vector3( -180 + ((endPositionId - 1) % 4) * 120, 270 - Mathf.CeilToInt(endPositionId / 4f) * 120, 0);
                                                dragHintText[1].text = SentenceBank.pack.sentences["feed_exp"].ToString();
                                            }
                                        }

                                        else
                                        {
                                            //融合未开启
                                            dragHintBack[0].transform.localScale = Vector3.one;
                                            // When combining is locked, hint 0 carries the locked
                                            // message; the release shows the same sentence as a
                                            // text bullet.
                                            dragHintBack[1].transform.localScale = Vector3.zero;
                                            dragHintBack[0].transform.localPosition = new Vector3(-180 + ((endPositionId - 1) % 4) * 120, 330 - Mathf.CeilToInt(endPositionId / 4f) * 120, 0);
                                            dragHintText[0].text = SentenceBank.pack.sentences["combine_not_open"].ToString();



                                        }
                                    }
                                    else
                                    {
                                        // Dropping onto an empty cell is a move, and the move hint
                                        // appears at the target.
                                        dragHintBack[0].transform.localScale = Vector3.zero;
                                        dragHintBack[1].transform.localScale = Vector3.one;
                                        dragHintBack[1].transform.localPosition =new Vector3( -180 + ((endPositionId - 1) % 4) * 120, 270 - Mathf.CeilToInt(endPositionId / 4f) * 120, 0);
                                        dragHintText[1].text = SentenceBank.pack.sentences["move"].ToString();
                                    }
                                }
                                else
                                {
                                    dragHintBack[0].transform.localScale = Vector3.one;
                                    dragHintBack[1].transform.localScale = Vector3.zero;
                                    // Before the drag threshold is passed, the hint is anchored on
                                    // the start cell and names the item being chosen.
                                    dragHintBack[0].transform.localPosition =new Vector3( -180 + ((startPositionId - 1) % 4) * 120, 330 - Mathf.CeilToInt(startPositionId / 4f) * 120, 0);
                                    dragHintText[0].text = SentenceBank.pack.sentences["choosing"].ToString() + MapDataLib.mdItemLib.item[itemId_start - 1].name;
                                }
                            }
                            else
                            {
                                // A press on an empty cell shows no hint while held.
                                dragHintBack[0].transform.localScale = Vector3.zero;
                                dragHintBack[1].transform.localScale = Vector3.zero;
                            }

                        }
                        else
                        {
                            dragHintBack[0].transform.localScale = Vector3.zero;
                            dragHintBack[1].transform.localScale = Vector3.zero;

                        }

                    }
                    else if (Input.GetMouseButtonUp(0))
                    {

                        GameSlot.currentPlayingDragTime = 0;

                        // Both hints are hidden on every release, before any action runs.
                        dragHintBack[0].transform.localScale = Vector3.zero;
                        dragHintBack[1].transform.localScale = Vector3.zero;




                        // hasClickDown ensures that a release acts only on a press that began on a
                        // cell. A release over a cell without such a press falls to the throw
                        // branches, which also require hasClickDown, so it does nothing.
                        if (GetCellClickPosition(Input.mousePosition) > 0 && hasClickDown)
                        {
                            hasClickDown = false;
                            int upOrDown = GetUpOrDown(Input.mousePosition);

                            endPosition = Input.mousePosition;

                            // A click: startPositionId is read again from the release cell.
                            // Because of the 30-pixel limit this is usually the press cell, but
                            // near a border it can be a neighbouring one.
                            if (Vector3.Distance(startPosition, endPosition) <= 30)
                            {
                                //开启源质信息面板
                                startPositionId = GetCellClickPosition(Input.mousePosition);

                                // Order ids index dataBag.item from 1, and 0 means the cell is
                                // empty. Clicking an empty cell tries to create a level 1 crystal
                                // there.
                                if (GameSlot.dataBag.GetItemOrderId(startPositionId) == 0)
                                {
                                    //点击物品
                                    if (!GameSlot.IsOpenCreateCrystal)
                                    {
                                        //该功能未开启
                                        GameStatus.itemPanelEffectList.Add(new ItemPanelEffect(ParticleEffectsType.dissolve, 0.2f, new Vector3(UnityEngine.Random.Range(-210, 210), UnityEngine.Random.Range(-300, 120), 0)));
                                        // A locked feature answers with a dissolve effect at a
                                        // random spot in the panel, system sound 3 and
                                        // RushReadStory. The item info panel path below answers
                                        // the same way.
                                        GameSound.PlaySystemSoundByMode(3);
                                        RushReadStory();
                                    }
                                    else if (GameSlot.dataBag.BagEnergy >= MapDataLib.mdItemLib.GetExpNeedByLv(1))
                                    {
                                        GameSlot.dataBag.currentChoosedPositionId = startPositionId;
                                        CreateCrystal(1);
                                    }
                                    else
                                    {
                                        //能量不足

                                        SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["error_notenouphenergy"].ToString(), 39, new Color(0.7f, 0.2f, 0.2f), forgeErrorPosition, "", 0.5f));
                                    }
                                }
                                else
                                {
                                    // Clicking an item opens the info panel on that cell only when
                                    // IsOpenPanel is set.
                                    if (GameSlot.IsOpenPanel)
                                    {
                                        //点击源质
                                        GameSlot.dataBag.currentChoosedPositionId = startPositionId;
                                        OpenInfoPanel();
                                    }
                                    else
                                    {
                                        //该功能未开启
                                        GameStatus.itemPanelEffectList.Add(new ItemPanelEffect(ParticleEffectsType.dissolve, 0.2f, new Vector3(UnityEngine.Random.Range(-210, 210), UnityEngine.Random.Range(-300, 120), 0)));
                                        GameSound.PlaySystemSoundByMode(3);
                                        RushReadStory();
                                    }
                                }

                            }
                            else
                            {
                                // A drag: endPositionId is taken again from the release cell, not
                                // from the last held frame.
                                endPositionId = GetCellClickPosition(Input.mousePosition);

                                // A drag that ends on its own start cell does nothing.
                                if (startPositionId != endPositionId)
                                {

                                    // Only a drag from an occupied cell acts, so dragging from an
                                    // empty cell is ignored.
                                    if (GameSlot.dataBag.GetItemOrderId(startPositionId) != 0)
                                    {

                                        if (GameSlot.dataBag.GetItemOrderId(endPositionId) == 0)
                                     {
                                         //物品移动
                                         int orderItemID_start = GameSlot.dataBag.GetItemOrderId(startPositionId);


                                         // The moved item's id, level, exp and generate cooldown
                                         // are read out first, because the item is rebuilt as a
                                         // new DataItem at the target after the start entry is
                                         // removed.
                                         int id = GameSlot.dataBag.item[orderItemID_start - 1].id;
                                         int lv = GameSlot.dataBag.item[orderItemID_start - 1].lv;
                                         int exp = GameSlot.dataBag.item[orderItemID_start - 1].exp;
                                         float genCd = GameSlot.dataBag.item[orderItemID_start - 1].generateCD;

                                         RemoveItem(startPositionId);


                                         // The insert order is asked for only after RemoveItem, so
                                         // it comes from the bag as it stands once the start item
                                         // is gone.
                                         int orderInsertItemID_start = GameSlot.dataBag.GetInsertOrderId(endPositionId);


                                         GameSlot.dataBag.AddItemByOrder(orderInsertItemID_start, new DataItem(id, lv, exp, endPositionId, genCd));

                                     }
                                     else
                                     {
                                         //融合
                                         int cost_id = GameSlot.dataBag.GetItemId(startPositionId);
                                         int left_id = GameSlot.dataBag.GetItemId(endPositionId);

                                            //交换材质植物

                                            if (cost_id == 8 && left_id != 8) {
                                                // Dropping item id 8 onto another kind gives the
                                                // dragged item the target's id. Both items stay, and
                                                // only the start cell is marked in boardHasChanged.
                                                int orderItemID_start = GameSlot.dataBag.GetItemOrderId(startPositionId);

                                                GameSlot.dataBag.item[orderItemID_start - 1].id = left_id;
                                                GameSlot.dataBag.boardHasChanged[startPositionId - 1] = true;
                                            }
                                            //正常合成
                                            else if (GameSlot.IsOpenCombine)
                                         {

                                                //判断合成或消耗
                                                if (!GameSlot.IsOpenAdvanceCombine)
                                             {
                                                 // Without the advanced combine the side starts as 1,
                                                 // which lets CombineTwoItem turn the target into the
                                                 // new item. The hint-type check below replaces it
                                                 // with 2 for non-combine rules.
                                                 upOrDown = 1;
                                             }
                                             else
                                             {
                                                // With the advanced combine, combine_first forces
                                                // side 1 and feed_first forces side 2. Both mode
                                                // keeps the half of the cell that GetUpOrDown read
                                                // at release.
                                                if ( GameStatus.currentCombineMode != CombineBtnMode.both)
                                                {
                                                    if (GameStatus.currentCombineMode == CombineBtnMode.combine_first)
                                                    {
                                                        upOrDown = 1;
                                                    }
                                                    else if (GameStatus.currentCombineMode == CombineBtnMode.feed_first)
                                                    {
                                                        upOrDown = 2;
                                                    }

                                                }
                                             }



                                            CombineRule cr = MapDataLib.mdItemLib.GetNewItemId(cost_id, left_id);
                                            CombineHintType hintType = cr.hintType;


                                             // A combine-type or zero hint type uses the chosen
                                             // side, and so does any type once the advanced
                                             // combine is open. Otherwise side 2 is passed, and
                                             // CombineTwoItem only feeds experience.
                                             if (hintType == CombineHintType.combine || hintType == 0)
                                             {
                                                 CombineTwoItem(startPositionId , endPositionId, upOrDown);
                                             }
                                             else
                                             {
                                                 //不是融合消耗
                                                 if (GameSlot.IsOpenAdvanceCombine)
                                                 {
                                                     CombineTwoItem(startPositionId , endPositionId, upOrDown);

                                                 }
                                                 else 
                                                 {
                                                     CombineTwoItem(startPositionId, endPositionId, 2);

                                                 }
                                             }
                                         }
                                         else
                                         {
                                             // With combining locked, a drop of an item onto
                                             // another item (other than the id 8 copy) is refused
                                             // with an effect, sound 3 and a text bullet, and
                                             // neither item changes.
                                             GameStatus.itemPanelEffectList.Add(new ItemPanelEffect(ParticleEffectsType.dissolve, 0.2f, new Vector3(UnityEngine.Random.Range(-210, 210), UnityEngine.Random.Range(-300, 120), 0)));
                                             GameSound.PlaySystemSoundByMode(3);
                                             SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["combine_not_open"].ToString(), 39, new Color(0.588f, 0.478f, 0.4f), new Vector3(0, -90, 0), "", 0.5f));
                                         }
                                     }
                                 }
                             }

                         }
                     }
                            else if (hasClickDown && GameSlot.IsOpenThrow && GameSlot.dataBag.GetItemOrderId(startPositionId) > 0)
                            {
                                endPosition = Input.mousePosition;

                                if (GameStatus.CurrentPlayMode == PlayMode.normal)
                                {

                                    // ConfirmThrowItem reads the item to throw from
                                    // ToConfirmThrowItemOrderId, so this is set before either
                                    // throw path runs.
                                    GameSlot.ToConfirmThrowItemOrderId = GameSlot.dataBag.GetItemOrderId(startPositionId);

                                    string throwItemName = GameSlot.dataBag.item[GameSlot.ToConfirmThrowItemOrderId - 1].Name;

                                    Debug.Log(GameSlot.ThrowLevel + "," + GameSlot.dataBag.item[GameSlot.ToConfirmThrowItemOrderId - 1].ThrowLevel);

                                    // Items whose throw level is above the player's throw level
                                    // are refused here. The press is cleared before the return, as
                                    // at the end of this block.
                                    if (GameSlot.ThrowLevel < GameSlot.dataBag.item[GameSlot.ToConfirmThrowItemOrderId - 1].ThrowLevel) {
                                        hasClickDown = false;

                                        SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["throw_not_open_lv2"].ToString(), 39, new Color(0.588f, 0.478f, 0.4f), new Vector3(0, -90, 0), "", 0.5f));
                                        return;
                                    }

                                    // Little items are thrown at once, without confirmation.
                                    if (GameSlot.dataBag.item[GameSlot.ToConfirmThrowItemOrderId - 1].IsLittleItem)
                                    {
                                        //丢弃小物品

                                        ConfirmThrowItem();

                                    }
                                    else
                                    {
                                        // Other items get a confirmation box, created with code
                                        // 17, that shows the item's name in brackets. Nothing is
                                        // removed at this point.
                                        GameSlot.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["confirm_throw_title"].ToString(), "【" + throwItemName + "】" + SentenceBank.pack.sentences["confirm_throw_sentence"].ToString(), 17, false));
                                    }
                                }

                }
                        else if (hasClickDown && GameSlot.dataBag.GetItemOrderId(startPositionId) > 0)
                        {
                   // With throwing locked, releasing an item off the grid only shows a message,
                   // and the item stays.
                   SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["throw_not_open"].ToString(), 39, new Color(0.588f, 0.478f, 0.4f), new Vector3(0, -90, 0), "", 0.5f));
               }
               // Every release ends with hasClickDown cleared. The only exception is the early
               // return for a throw level that is too high, which clears it itself.
               hasClickDown = false;


                    }
        }
    }
#endregion

    #region Forge
    /// <summary>
    /// Throws the item at GameSlot.ToConfirmThrowItemOrderId. Its id and level are read first,
    /// because the abyss and mission steps below still need them after the entry is removed. In
    /// normal mode with a non-empty throwJumpToList, IsRefuseTypeThrowJump can keep the item; in
    /// every other case it is removed.
    /// </summary>
    void ConfirmThrowItem()
    {
        int orderItemId = GameSlot.ToConfirmThrowItemOrderId;

        int throwItemId = GameSlot.dataBag.item[orderItemId - 1].id;
        int throwItemLv = GameSlot.dataBag.item[orderItemId - 1].lv;

        //丢弃


        if (GameStatus.CurrentPlayMode == PlayMode.normal)
        {
            //检查是否有强制丢弃
            if (GameSlot.current_mss.throwJumpToList.Count > 0)
            {
                //检查是否拒绝丢弃
                if (GameSlot.current_mss.IsRefuseTypeThrowJump(throwItemId, throwItemLv)) {
                    Debug.Log("拒绝丢弃");
                } else {
                    GameSlot.dataBag.RemoveItemByOrder(orderItemId);
                }

            }
            else
            {
                GameSlot.dataBag.RemoveItemByOrder(orderItemId);
            }
        }
        else
        {
            GameSlot.dataBag.RemoveItemByOrder(orderItemId);
        }

        // In abyss mode, throwing item id 36 raises the rain pool target by the item's level,
        // capped at 960. For example, 955 + 8 gives 963, which is stored as 960.
        if (GameStatus.CurrentPlayMode == PlayMode.abyss)
        {
            if (throwItemId == 36)
            {
                COWeather.rainPoolTargetLevel += throwItemLv;
                if (COWeather.rainPoolTargetLevel > 960)
                {
                    COWeather.rainPoolTargetLevel = 960;
                }
            }
        }
        else
        {
            // In normal mode a matching throw-jump rule gives a nonzero mission id. With no rules,
            // or no match (0), the throw is recorded in manualThrowOutItem as (id, level).
            if (GameStatus.CurrentPlayMode == PlayMode.normal)
            {
                //丢弃跳转任务返回 
                int missionId = 0;
                if (GameSlot.current_mss.throwJumpToList.Count > 0) {
                    Debug.Log("has throw switch");
                    missionId = GameSlot.current_mss.CheckThrowJump(throwItemId, throwItemLv);
                }

                //手动丢弃
                if (missionId == 0) {
                    Debug.Log("not match throw switch");
                    GameSlot.manualThrowOutItem.Add(new Vector2Int(throwItemId, throwItemLv));
                }

            }
        }




    }

    /// <summary>
    /// Feeds the item at costPositionId into the one at leftPositionId. The cost item's combine
    /// value goes into the target's exp, and any level gain and overflow are applied. The cost item
    /// is then removed. Only side 1 can turn the target into the combined item; the default 0 and 2
    /// only feed.
    /// </summary>
    void CombineTwoItem(int costPositionId, int leftPositionId,int side = 0)
    {
        // Order ids, item ids and the target's level and exp are all read before any change,
        // because the cost item is removed further down.
        int costOrderItemId = GameSlot.dataBag.GetItemOrderId(costPositionId);

        int costItemId = GameSlot.dataBag.GetItemId(costPositionId);       
        int leftItemId = GameSlot.dataBag.GetItemId(leftPositionId);
        int addedExp = 0;
        int leftOrderItemId = GameSlot.dataBag.GetItemOrderId(leftPositionId);

        // Level, exp and id changes below all apply to the item that stays.
        int lv = GameSlot.dataBag.item[leftOrderItemId - 1].lv;
        int exp = GameSlot.dataBag.item[leftOrderItemId - 1].exp;

        // The combine value is taken while the cost item is still in the bag.
        addedExp = GameSlot.dataBag.ValueOfCombine(costOrderItemId);

        GameStatus.itemPanelEffectList.Add(new ItemPanelEffect(ParticleEffectsType.dissolve, 2, new Vector3(0, 0)));
        GameStatus.itemPanelEffectList.Add(new ItemPanelEffect(ParticleEffectsType.forge, 1, new Vector3(0, 0)));


        int combinedItemId = 0;

        // GetNewItemData works from the target's level and exp plus addedExp, under
        // NormalItemMaxLevel. Its progress always replaces the target's exp, while its level is
        // applied only when it rose above the old one.
        combinedItemId = MapDataLib.mdItemLib.GetNewItemId(costItemId, leftItemId).c;
        ItemNewData itemData = MapDataLib.mdItemLib.GetNewItemData(lv, exp, addedExp, GameSlot.dataBag.NormalItemMaxLevel);
        GameSlot.dataBag.item[leftOrderItemId - 1].exp = itemData.progress;
        // A level gain shows "lv+N" and grants bag exp equal to getExp scaled by the total bonus
        // percent. For example, getExp 50 with a bonus of 20 gives round(50 * 120 / 100) = 60. The
        // cell used for this is the field endPositionId, which the drag handler sets to the target
        // cell before calling.
        if (itemData.level > lv)
        {
            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["lv"] + "+" + (itemData.level - lv), 39, new Color(0.7f, 0.2f, 0.2f), bagCellBoardCanvas.cellCenterPosition[endPositionId - 1], "", 0.5f));
            GameSlot.dataBag.item[leftOrderItemId - 1].lv = itemData.level;


            BagAddExp(endPositionId, Mathf.RoundToInt(itemData.getExp * (100 + GameSlot.dataBag.GetTotalExpBonus()) / 100f), false);
        }

        // A positive overflow from the combine goes into bag energy.
        if (itemData.overflow > 0) {
            BagAddEnergy(itemData.overflow);
        }
        //融合变动
        bool isNewItem = false;

        // The target becomes the combined item only when three things hold: the pair has a
        // distinct result, side is 1, and it is not a dragged id above 9 onto a target below 9.
        // Every other case only feeds.
        if (combinedItemId != leftItemId)
         {
             if ((costItemId > 9 && leftItemId < 9 ))
             {
                 isNewItem = false;
             }else if ( side == 1)
             {
                 //向左滑
                 isNewItem = true;
             }
             else {
                 isNewItem = false;
             }
         }
         else
         {
             isNewItem = false;
         }

         if (isNewItem)
         {
             //升级为新源质
             GameSlot.dataBag.item[leftOrderItemId - 1].id = combinedItemId;
             // The id is changed in place and the cell marked in boardHasChanged before the cost
             // item is removed.
             GameSlot.dataBag.boardHasChanged[leftPositionId - 1] = true;

             RemoveItem(costPositionId);
         }
         else
         {

             //移除消耗源质
             RemoveItem(costPositionId);


             //显示经验增加

             bagCellBoardCanvas.itemIconUnitList[endPositionId - 1].ChangeValue();
         }

        // The bag value is refreshed once, after the item list has its final state.
        UpdateCurrentBagValue();

        // The sound follows the result: a new id of 9 or below plays the crystal sound, a higher
        // one plays the item sound, and feeding plays the feed sound.
        if (isNewItem){
            if (combinedItemId <=9) {
                GameSound.PlayCombineCrystalSound();
            }else{
                GameSound.PlayCombineItemSound();

            }
        }else{
            GameSound.PlayFeedExpSound();
        }
    }

    /// <summary>
    /// Moves the forge target by delta (negative to lower it), then clamps it and writes both
    /// targets back to their text fields.
    /// </summary>
    public void AddForgeTargetLv(int delta)
    {
        GameSlot.targetForgeLv += delta;

        CheckTargetLvLegal();
    }
    /// <summary>
    /// Moves the dissolve target by delta and clamps it the same way as the forge target.
    /// </summary>
    public void AddDissolveTargetLv(int delta)
    {
        GameSlot.targetDissolveLv += delta;

        CheckTargetLvLegal();
    }

    /// <summary>
    /// Clamps the forge target into [current level, CurrentMaxLevel] and the dissolve target into
    /// [0, current level], then writes both to the text fields. With level 5 and a max of 10, a
    /// forge target of 12 becomes 10 and 3 becomes 5, while a dissolve target of 7 becomes 5 and -2
    /// becomes 0. For each target the upper bound is applied last, so it wins if the bounds cross.
    /// </summary>
    void CheckTargetLvLegal()
    {
        int item_max_lv = GameSlot.dataBag.CurrentItem.CurrentMaxLevel;
        if (GameSlot.targetForgeLv< GameSlot.dataBag.CurrentItem.lv)
        {
            GameSlot.targetForgeLv = GameSlot.dataBag.CurrentItem.lv;
        }
        
        if (GameSlot.targetForgeLv > item_max_lv)
        {
            GameSlot.targetForgeLv = item_max_lv;
        }



        if (GameSlot.targetDissolveLv < 0)
        {
            GameSlot.targetDissolveLv = 0;
        }

        if (GameSlot.targetDissolveLv > GameSlot.dataBag.CurrentItem.lv)
        {
            GameSlot.targetDissolveLv = GameSlot.dataBag.CurrentItem.lv;
        }
        Debug.Log("GameSlot.targetForgeLv= " + GameSlot.targetForgeLv);
        UpdateTargetLv();

       
    }

    /// <summary>
    /// Handles the forge target text. A parsable integer is stored, clamped and written back. Any
    /// parse failure, such as empty, non-numeric or outside the int range, throws before the
    /// assignment, so the old value stays and is put back into the text.
    /// </summary>
    public void TargetLvForgeValueChanged()
    {
        //判断是否为数字
        try
        {
        GameSlot.targetForgeLv = int.Parse(autoForgeTargetLvStrText.text);
            Debug.Log(GameSlot.targetForgeLv);
            CheckTargetLvLegal();
        }
        catch (Exception)
        {
            autoForgeTargetLvStrText.text = GameSlot.targetForgeLv.ToString();
        }
    }
    /// <summary>
    /// Same as the forge handler, for the dissolve target text and its own field.
    /// </summary>
    public void TargetLvDissolveValueChanged()
    {
        //判断是否为数字
        try {
        GameSlot.targetDissolveLv = int.Parse(autoDissolveTargetLvStrText.text);
            Debug.Log(GameSlot.targetDissolveLv);
            CheckTargetLvLegal();
        }
        catch (Exception)
        {
            autoDissolveTargetLvStrText.text = GameSlot.targetDissolveLv.ToString();
        }
    }

    /// <summary>
    /// Writes both stored targets into their text fields, so after any change the clamped values
    /// are what the player sees.
    /// </summary>
    void UpdateTargetLv()
    {
        autoForgeTargetLvStrText.text = GameSlot.targetForgeLv.ToString();
        autoDissolveTargetLvStrText.text = GameSlot.targetDissolveLv.ToString();
    }

    //自动合成至结束
    public void TryForgeToEnd()
    {
        // Forges within a single frame, calling TryForge(true) until it returns nonzero or the
        // scene leaves the info panel. Any running auto forge or dissolve coroutine is stopped
        // first so that two loops never act on the item at once.
        if (GameStatus.CurrentSceneState == SceneState.playing_infopanel)
        {
            StopCoroutine("OpenPanelAutoForgeCR");
            StopCoroutine("OpenPanelAutoDissolveCR");

            float deltaCD = 0;

            int result = TryForge(true);

            while (result == 0 && GameStatus.CurrentSceneState == SceneState.playing_infopanel)
            {
                //正在限时任务中，检查任务状态
                if (GameSlot.toShowMissionList.Count > 0 && GameSlot.IsLimitTimeStaticMission)
                {
                    // MaxMissionMS, the timer of a mission with no time limit, turns off the
                    // countdown. Below that, each forge step takes a fixed time slice, 0.16 or
                    // 0.016, from the mission timer. The loop returns without sound or UI refresh
                    // once the timer drops below 0.
                    if (GameSlot.missionCompleteCheckCD < GameSlot.MaxMissionMS)
                    {

                        if (GameSlot.IsOpenPanelRealTime)
                        {
                            deltaCD = 0.16f;
                        }
                        else
                        {
                            deltaCD = 0.016f;
                        }
                        GameSlot.missionCompleteCheckCD -= deltaCD;
                        if (GameSlot.missionCompleteCheckCD < 0)
                        {
                            return;
                        }
                    }
                }


                result = TryForge(true);
            }

            // Sound 9 and the item and bag refresh run once, after the loop, not on each step. The
            // early return for an expired timer skips them.
            GameSound.PlaySystemSound(9);
            UpdateCurrentItemValue(0);
            UpdateCurrentBagValue();
        }
    }
    public void TryDissolveToEnd()
    {

      
        // Missions with largePartId 5 or below dissolve all the way to the target level regardless
        // of bag energy. Later ones also stop when the bag energy is full.
        if (GameStatus.CurrentSceneState == SceneState.playing_infopanel)
        {

            StopCoroutine("OpenPanelAutoForgeCR");
            StopCoroutine("OpenPanelAutoDissolveCR");

            if (GameSlot.current_mss.largePartId <= 5)
            {
                GameSlot.dissolveUntilTargetLv = true;
            }
            else
            {
                GameSlot.dissolveUntilTargetLv = false;
            }



            TryDissolveToEndStep2();
        }
    }

    /// <summary>
    /// Dissolves within a single frame. It returns at once, with no sound or refresh, when the item
    /// is already at or below the dissolve target. The loop stops on a nonzero TryDissolve result,
    /// on reaching the target, or, unless dissolveUntilTargetLv is set, when bag energy is full.
    /// The limited-time mission timer is charged on every step, as in TryForgeToEnd.
    /// </summary>
    void TryDissolveToEndStep2()
    {
        if (GameSlot.dataBag.CurrentItem.lv <= GameSlot.targetDissolveLv)
        {
            return;
        }

        int result = TryDissolve(true);
        float deltaCD = 0;

        while (result == 0)
        {
            //正在限时任务中，检查任务状态
            if (GameSlot.toShowMissionList.Count > 0 && GameSlot.IsLimitTimeStaticMission)
            {
                if (GameSlot.missionCompleteCheckCD < GameSlot.MaxMissionMS)
                {
                    if (GameSlot.IsOpenPanelRealTime)
                    {
                        deltaCD = 0.16f;
                    }
                    else
                    {
                        deltaCD = 0.016f;
                    }
                    GameSlot.missionCompleteCheckCD -= deltaCD;
                    if (GameSlot.missionCompleteCheckCD < 0)
                    {
                        return;
                    }
                }
            }

            // The stop test runs after each successful step and the timer charge, so the item
            // never passes below the target by more than one dissolve.
            if ((!GameSlot.dissolveUntilTargetLv && GameSlot.dataBag.BagEnergyIsFull) || GameSlot.dataBag.CurrentItem.lv <= GameSlot.targetDissolveLv)
            {
                break;
            }

            result = TryDissolve(true);
        }

        // dissolveUntilTargetLv is cleared here, so each run that set it also ends it. Without it,
        // an open panel with a chosen item reports why the run stopped: a bullet when the target
        // was reached, otherwise a message box with code 4 built from the energy-full and
        // dissolve-until-target sentences.
        if (GameSlot.dissolveUntilTargetLv)
        {
            Debug.Log("end of dissolve");
            GameSlot.dissolveUntilTargetLv = false;
        }
        else if (GameStatus.CurrentSceneState == SceneState.playing_infopanel && GameSlot.dataBag.CurrentChoosedOrderId != 0)
        {
            if (GameSlot.dataBag.CurrentItem.lv <= GameSlot.targetDissolveLv)
            {
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["has_reached_target_lv"].ToString(), 39, new Color(0.7f, 0.2f, 0.2f), forgeErrorPosition, "", 0.5f));
            }
            else
            {
                GameSlot.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["bag_energy_has_full"].ToString(), SentenceBank.pack.sentences["dissolve_until_target_lv"].ToString(), 4, SentenceBank.pack.sentences["stop_dissolve"].ToString(), 0));
            }
        }

        // Sound 10 and the refresh are skipped only by the early returns above.
        GameSound.PlaySystemSound(10);
        UpdateCurrentItemValue(0);
        UpdateCurrentBagValue();
    }

    public void OpenPanelAutoForge()
    {
        // The coroutines are started and stopped by their string names, which lets StopCoroutine
        // with the same name end them. Both are stopped first so only one auto action runs at a
        // time. The panel state is set after StartCoroutine but still before the coroutine's loop
        // reads it, because the coroutine first yields inside its half-second animation.
        if (GameStatus.CurrentSceneState == SceneState.playing_infopanel)
        {

            StopCoroutine("OpenPanelAutoForgeCR");
            StopCoroutine("OpenPanelAutoDissolveCR");
            StartCoroutine("OpenPanelAutoForgeCR");

            GameSlot.itemInfoPanelState = ItemInfoPanelState.auto_forge;

        }
    }

    /// <summary>
    /// Slides the four button pictures toward their auto-forge positions for about half a second,
    /// then forges in time with a rhythm. Each TryForge waits for the next interval from
    /// MyStrFunc.getTempoList_4_4, and the list is fetched again once it is used up. The coroutine
    /// ends when TryForge returns nonzero, the scene leaves the info panel, or itemInfoPanelState
    /// is no longer auto_forge.
    /// </summary>
    IEnumerator OpenPanelAutoForgeCR()
    {

        for (float t1 = 0; t1 <= 0.5f; t1 += Time.deltaTime)
        {
            // Lerping with a factor of speed * deltaTime moves each picture part of the way on
            // every frame, so it need not arrive exactly within 0.5 s.
            btnAutoForgePanelPic.transform.localPosition = Vector3.Lerp(btnAutoForgePanelPic.transform.localPosition, new Vector3(20, 0, 0), info_panel_trans_speed1 * Time.deltaTime);
            btnAutoForgeToEndPanelPic.transform.localPosition = Vector3.Lerp(btnAutoForgeToEndPanelPic.transform.localPosition, new Vector3(-100, 0, 0), info_panel_trans_speed1 * Time.deltaTime);
            btnAutoDissolvePanelPic.transform.localPosition = Vector3.Lerp(btnAutoDissolvePanelPic.transform.localPosition, new Vector3(0, 0, 0), info_panel_trans_speed1 * Time.deltaTime);
            btnAutoDissolveToEndPanelPic.transform.localPosition = Vector3.Lerp(btnAutoDissolveToEndPanelPic.transform.localPosition, new Vector3(0, 0, 0), info_panel_trans_speed1 * Time.deltaTime);

            yield return 0;
        }

        float timer = 0;
        // One forge runs straight away. deltaT starts at 0, so the next one fires on the first
        // later frame with a positive deltaTime.
        int result = TryForge(false);


        int p = 1;
        List<float> deltaTs = new List<float>();
        float deltaT = 0;

        deltaTs = MyStrFunc.getTempoList_4_4();

        while (result == 0 && GameStatus.CurrentSceneState == SceneState.playing_infopanel && GameSlot.itemInfoPanelState == ItemInfoPanelState.auto_forge)
        {
            timer += Time.deltaTime;
            if (timer > deltaT)
            {
                // Subtracting instead of zeroing keeps the leftover time, so late frames do not
                // stretch the rhythm. With deltaT 0.25 and timer 0.27, 0.02 carries over. p is the
                // 1-based index of the next interval.
                timer -= deltaT;
                if (p <= deltaTs.Count)
                {
                    deltaT = deltaTs[p - 1];
                    p++;
                }
                else
                {
                    deltaTs = MyStrFunc.getTempoList_4_4();
                    p = 1;
                    deltaT = deltaTs[p - 1];
                    p++;
                }
                result = TryForge(false);
            }
            yield return 0;
        }




    }


    public void OpenPanelAutoDissolve()
    {
        // Works like OpenPanelAutoForge for dissolving. Before starting, it sets
        // dissolveUntilTargetLv from largePartId, as TryDissolveToEnd does.
        if (GameStatus.CurrentSceneState == SceneState.playing_infopanel)
        {
            StopCoroutine("OpenPanelAutoForgeCR");
            StopCoroutine("OpenPanelAutoDissolveCR");

            if (GameSlot.current_mss.largePartId <= 5)
            {
                GameSlot.dissolveUntilTargetLv = true;
            }
            else
            {
                GameSlot.dissolveUntilTargetLv = false;
            }
            StartCoroutine("OpenPanelAutoDissolveCR");


            GameSlot.itemInfoPanelState = ItemInfoPanelState.auto_dissolve;

        }
    }

    /// <summary>
    /// Restarts the dissolve coroutine with dissolveUntilTargetLv forced on. It does not check the
    /// scene state or change itemInfoPanelState.
    /// </summary>
    void AutoDissolveUntilDisappear()
    {
        GameSlot.dissolveUntilTargetLv = true;
        StopCoroutine("OpenPanelAutoForgeCR");
        StopCoroutine("OpenPanelAutoDissolveCR");
        StartCoroutine("OpenPanelAutoDissolveCR");
    }
    
#endregion
}
