/*
 * Runs the item info panel's forge and dissolve actions on the selected bag item: forging spends
 * bag energy to push the item's progress up, and dissolving pushes it down and pays energy back.
 * Forge, Dissolve, TryForge and TryDissolve read the chosen position from GameSlot.dataBag and,
 * unless they stop early, hand a signed strength to ItemAddProgress. ItemAddProgress gets the new
 * level and progress from MapDataLib.mdItemLib, moves energy, grants bag exp on a level gain,
 * removes the item at level 0 and refreshes the panel. It returns 0 when a step was applied and 1
 * when it stopped, and the auto-dissolve coroutine repeats while it gets 0. State is shared
 * through GameSlot and GameStatus: scene state, itemInfoPanelState, the target levels, and the
 * effect, text-bullet and bar-target lists that this code only appends to.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class COPanelList : MonoBehaviour
{
    #region 自动分解

    /// <summary>
    /// Slides the auto-button pictures for half a second, then dissolves the current item again and
    /// again on a rhythm until a stop condition holds. Each pass calls TryDissolve, so each step
    /// runs through ItemAddProgress and can remove the item or end the loop by returning 1.
    /// </summary>
    private IEnumerator OpenPanelAutoDissolveCR()
    {
        float t = 0;

        // Lerp with a factor of speed times deltaTime moves each picture a fraction of the
        // remaining distance per frame, so the pictures ease toward their targets without quite
        // reaching them.
        while (t <= 0.5f)
        {
            btnAutoForgePanelPic.transform.localPosition = Vector3.Lerp(btnAutoForgePanelPic.transform.localPosition, new Vector3(0, 0, 0), info_panel_trans_speed1 * Time.deltaTime);
            btnAutoForgeToEndPanelPic.transform.localPosition = Vector3.Lerp(btnAutoForgeToEndPanelPic.transform.localPosition, new Vector3(0, 0, 0), info_panel_trans_speed1 * Time.deltaTime);
            btnAutoDissolvePanelPic.transform.localPosition = Vector3.Lerp(btnAutoDissolvePanelPic.transform.localPosition, new Vector3(-20, 0, 0), info_panel_trans_speed1 * Time.deltaTime);
            btnAutoDissolveToEndPanelPic.transform.localPosition = Vector3.Lerp(btnAutoDissolveToEndPanelPic.transform.localPosition, new Vector3(100, 0, 0), info_panel_trans_speed1 * Time.deltaTime);

            yield return 0;
            t += Time.deltaTime;
        }

        // When the item is already at or below targetDissolveLv, nothing is dissolved and the
        // coroutine ends after the slide.
        if (GameSlot.dataBag.CurrentItem.lv > GameSlot.targetDissolveLv)
        {
            t = 0;

            // The first dissolve happens at once, before any interval is waited out, and its
            // result decides whether the loop runs at all.
            int i = TryDissolve(false);

            int pointer = 1;
            List<float> fastTimeList = new List<float>();
            float addTime = 0;
            // The list holds the waits, in seconds because t sums deltaTime, between later
            // dissolves; pointer is 1-based into it.
            fastTimeList = MyStrFunc.getTempoList_4_4();

            // Setting itemInfoPanelState away from auto_dissolve (CloseInfoPanel does this) or
            // leaving playing_infopanel (CloseInfoPanelCR does this) ends the loop on its next
            // check.
            while (i == 0 &&
                  (GameStatus.CurrentSceneState == SceneState.playing_infopanel
                  && GameSlot.itemInfoPanelState == ItemInfoPanelState.auto_dissolve
                  ))
            {
                // Without the dissolve-until-target flag, a full bag stops the run; in every mode,
                // reaching the target level stops it.
                if ((GameSlot.dissolveUntilTargetLv == false && GameSlot.dataBag.BagEnergyIsFull)
                    || GameSlot.dataBag.CurrentItem.lv <= GameSlot.targetDissolveLv)
                {
                    break;
                }

                t += Time.deltaTime;

                // addTime starts at 0, so the first frame with a non-zero delta dissolves again
                // and loads the first wait. With a wait of 0.25 and frames of 0.1, t goes 0.1,
                // 0.2, 0.3; at 0.3 it drops to about 0.05 and the next dissolve fires, so leftover
                // time carries over and the average rhythm holds.
                if (t > addTime)
                {
                    t -= addTime;


                    if (pointer <= fastTimeList.Count)
                    {
                        addTime = fastTimeList[pointer - 1];
                        pointer += 1;
                    }
                    else
                    {
                        // Once the 4/4 list is used up, the 3/4 list is loaded and restarted each
                        // time it runs out, so the pace after the opening comes only from the 3/4
                        // list.
                        fastTimeList = MyStrFunc.getTempoList_3_4();
                        pointer = 1;
                        addTime = fastTimeList[pointer - 1];
                        pointer += 1;
                    }

                    i = TryDissolve(false);
                }

                yield return 0;
            }

            // A dissolve-until-target run clears its flag here and shows no message; only a normal
            // run left open with an item chosen reports why it stopped.
            if (GameSlot.dissolveUntilTargetLv == true)
            {
                GameSlot.dissolveUntilTargetLv = false;
            }
            else if (GameStatus.CurrentSceneState == SceneState.playing_infopanel
                && GameSlot.dataBag.CurrentChoosedOrderId != 0)
            {
                if (GameSlot.dataBag.CurrentItem.lv <= GameSlot.targetDissolveLv)
                {
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["has_reached_target_lv"].ToString(), 39, new Color(0.7f, 0.2f, 0.2f), forgeErrorPosition));
                }
                else if (GameSlot.itemInfoPanelState != ItemInfoPanelState.normal)
                {
                    // The loop ended with the item still above target while still in an auto
                    // state, so the box offers to keep going until the target level or to stop.
                    GameSlot.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["bag_energy_has_full"].ToString(), SentenceBank.pack.sentences["dissolve_until_target_lv"].ToString(), 3, SentenceBank.pack.sentences["stop_dissolve"].ToString(), 0));
                }
            }
        }
    }

    #endregion

    #region 通用函数

    /// <summary>
    /// Forges the chosen item once with the bag's forge strength and returns 1 if the panel is
    /// closed, the item is at the normal level cap, it cannot be forged or it has reached
    /// targetForgeLv. Otherwise it returns ItemAddProgress's result, so auto callers can stop on 1.
    /// </summary>
    private int TryForge(bool isMute = false)
    {
        int pId = GameSlot.dataBag.currentChoosedPositionId;
        int orderId = GameSlot.dataBag.GetItemOrderId(pId);
        int itemLv;
        itemLv = GameSlot.dataBag.item[orderId - 1].lv;

        // The item level is read before this check, so a closed panel still needs a valid chosen
        // item to get here.
        if (GameStatus.CurrentSceneState != SceneState.playing_infopanel)
        {
            return 1;
        }

        if (itemLv >= GameSlot.dataBag.NormalItemMaxLevel)
        {
            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["has_maxlv"].ToString(), 39, new Color(0.7f, 0.2f, 0.2f), forgeErrorPosition));
            return 1;
        }

        // Reaching targetForgeLv is shown with the same "has_reached_target_lv" text that
        // auto-dissolve uses.
        if (GameSlot.dataBag.CurrentItem.CanForge == false || itemLv >= GameSlot.targetForgeLv)
        {
            Debug.Log(SentenceBank.pack.sentences["has_reached_target_lv"].ToString());
            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["has_reached_target_lv"].ToString(), 39, new Color(0.7f, 0.2f, 0.2f), forgeErrorPosition));
            return 1;
        }



        // Strength is one plus the bag's forge bonus: a bonus of 3 forges with 4 and spends 4
        // energy if ItemAddProgress goes ahead.
        int newForgeAtk = 1 + GameSlot.dataBag.GetTotalForgeAtkPlus();


        return ItemAddProgress(pId, newForgeAtk, false, isMute);
    }


    /// <summary>
    /// Takes (270, 480) off the input and then subtracts every parent offset in list order. For
    /// example, input (300, 500) with parents [(10, 10)] gives (30, 20) and then (20, 10). An empty
    /// list returns the input minus (270, 480).
    /// </summary>
    private Vector3 GetRelativePosition(Vector3 inputPosition, List<Vector3> fatherPositionList)
    {
        Vector3 result = inputPosition - new Vector3(270, 480);

        for (int i = 1; i <= fatherPositionList.Count; i++)
        {
            result = result - fatherPositionList[i - 1];
        }

        return result;
    }


    /// <summary>
    /// Handles a manual forge press. It shows a distinct error at level 300 and another at the
    /// bag's normal cap, does not check targetForgeLv or CanForge, and ignores ItemAddProgress's
    /// result.
    /// </summary>
    public void Forge()
    {
        int pId = GameSlot.dataBag.currentChoosedPositionId;

        int orderId = GameSlot.dataBag.GetItemOrderId(pId);
        int itemLv;

        itemLv = GameSlot.dataBag.item[orderId - 1].lv;

        if (GameStatus.CurrentSceneState != SceneState.playing_infopanel)
        {
            return;
        }

        // The 300 check runs first, so an item at 300 or above gets "has_maxlv" even when
        // NormalItemMaxLevel is lower.
        if (itemLv >= 300)
        {
            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["has_maxlv"].ToString(), 39, new Color(0.7f, 0.2f, 0.2f), forgeErrorPosition));
            return;
        }

        if (itemLv >= GameSlot.dataBag.NormalItemMaxLevel)
        {
            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["error_notenouphbaglevel"].ToString(), 30, new Color(0.7f, 0.2f, 0.2f), forgeErrorPosition));
            return;
        }


        int newForgeAtk = 1 + GameSlot.dataBag.GetTotalForgeAtkPlus();


        ItemAddProgress(pId, newForgeAtk);
    }

    /// <summary>
    /// Applies one forge step when forgeAtk is positive or one dissolve step when it is negative to
    /// the item at addPositionId. Returns 1 when the step is refused or the item is removed, and 0
    /// when the item stays. isAuto sends text to the item's own cell and skips panel effects;
    /// isMute drops every sound, effect, text and bag-display refresh; isBite dissolves without
    /// paying energy.
    /// </summary>
    private int ItemAddProgress(int addPositionId, int forgeAtk, bool isAuto = false, bool isMute = false, bool isBite = false)
    {
        int orderId = GameSlot.dataBag.GetItemOrderId(addPositionId);
        int itemLv;
        int itemExp;

        itemLv = GameSlot.dataBag.item[orderId - 1].lv;
        itemExp = GameSlot.dataBag.item[orderId - 1].exp;

        // For a dissolve forgeAtk is negative, so this only blocks it when BagEnergy is itself
        // below that negative value; in practice it is the forge energy check.
        if (GameSlot.dataBag.BagEnergy < forgeAtk)
        {
            if (isAuto == false)
            {
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["error_notenouphenergy"].ToString(), 39, new Color(0.7f, 0.2f, 0.2f), forgeErrorPosition));
            }
            return 1;
        }




        // The whole outcome (new level, new progress, bag exp to grant) comes from this call. The
        // code below only applies it, so level changes by more than one are possible.
        ItemNewData newItemData = MapDataLib.mdItemLib.GetNewItemData(itemLv, itemExp, forgeAtk, GameSlot.dataBag.NormalItemMaxLevel);

        // A dissolve that would take the item below the target level is refused before it pays
        // out or changes the item; one that uses the item up is not.
        if (newItemData.level > 0 && newItemData.level < itemLv && itemLv <= GameSlot.targetDissolveLv)
        {
            StopCoroutine("CloseInfoPanelCR");
            StartCoroutine(CloseInfoPanelCR());
            GameSlot.itemInfoPanelState = ItemInfoPanelState.normal;
            return 1;
        }

        // Energy moves before the item is changed, and the later checks can still return 1 after a
        // forge has paid.
        if (forgeAtk > 0)
        {
            BagAddEnergy(-forgeAtk, isMute);
        }
        else
        {
            // A bite changes the item's level and progress but pays no energy.
            if (isBite)
            {

            }
            else
            {
                int totalDissolveGetPlus = GameSlot.dataBag.GetTotalDissolveGetPlus();
                // The dissolve bonus is counted in thousandths. For forgeAtk -10 and a bonus of
                // 250, newValue is 10 times 1.25 = 12.5, and the fractional part is used as the
                // chance to round up: 12 or 13 with even odds.
                float newValue = (-forgeAtk) * (1f + (totalDissolveGetPlus * 1f) / 1000);
                int tempFloor = Mathf.FloorToInt(newValue);
                float tempRandom = UnityEngine.Random.Range(0f, 1f);
                int tempReturn = 0;
                if (tempRandom <= newValue - tempFloor)
                {
                    tempReturn = tempFloor + 1;
                }
                else
                {
                    tempReturn = tempFloor;
                }


                // The payout is capped by what the item holds: 5, plus the expNeedSum entry at
                // index lv-2 for items above level 1, plus current exp.
                int itemExpNeed = 0;

                if (itemLv == 1)
                {
                    itemExpNeed = 5 + itemExp;
                }
                else
                {
                    // Example: at level 3 with expNeedSum[1] of 20 and exp 4, itemExpNeed is 5 +
                    // 20 + 4 = 29, so a roll of 30 pays 29.
                    itemExpNeed = 5 + MapDataLib.mdItemLib.expNeedSum[itemLv - 1 - 1] + itemExp;
                }

                int tempCalculate = Mathf.Min(itemExpNeed, tempReturn);

                // This is true when the roll is more than itemExpNeed minus 5, which is the
                // dissolve that could empty the item. In abyss mode, items with generatePotion or
                // copyItem are then refused with a message before any energy is paid.
                if (tempReturn > itemExpNeed - 5)
                {
                    if (GameSlot.dataBag.item[orderId - 1].AttriTypeList.Contains(AttributeType.generatePotion) || GameSlot.dataBag.item[orderId - 1].AttriTypeList.Contains(AttributeType.copyItem))
                    {
                        if (GameStatus.CurrentPlayMode == PlayMode.abyss)
                        {
                            GameSlot.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["dissolve_disappear_high_crystal_ban_title"].ToString(), SentenceBank.pack.sentences["dissolve_disappear_high_crystal_ban_desc"].ToString(), 0, false));
                            return 1;
                        }
                    }
                }


                BagAddEnergy(tempCalculate, isMute);
            }
        }

        // Progress is written before the level is looked at, so it is set even on the path that
        // removes the item.
        GameSlot.dataBag.item[orderId - 1].exp = newItemData.progress;
        // The horizontal offset runs from -150 to 150 and the vertical offset from -270
        // to 270. Only dissolve effects use it.
        Vector3 randomBias = new Vector3(UnityEngine.Random.Range(-150, 150), UnityEngine.Random.Range(-270, 270), 0);

        // Manual, non-muted steps get the panel effect, sound and number. The dissolve text shows
        // forgeAtk (for example -10), not the energy actually gained.
        if (isAuto == false && isMute == false)
        {
            if (forgeAtk > 0)
            {
                GameStatus.itemPanelEffectList.Add(new ItemPanelEffect(ParticleEffectsType.forge, 1, Vector3.zero));
                GameSound.PlayForgeSoundByMode(1, 1);
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet("+" + forgeAtk, 39, new Color(0.2f, 0.5f, 0.2f), forgeResultPosition));
            }
            else
            {
                GameStatus.itemPanelEffectList.Add(new ItemPanelEffect(ParticleEffectsType.dissolve, 1, randomBias));
                GameSound.PlayForgeSoundByMode(1, 2);
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.drop, forgeAtk.ToString(), 39, new Color(0.2f, 0.5f, 0.2f), forgeResultPosition));
            }
        }


        // On a level gain the new level is stored and bag exp is granted. Auto mode places the
        // text on the item's cell instead of the panel's report spot and plays no second forge
        // effect.
        if (newItemData.level > itemLv)
        {
            if (isMute == false)
            {
                if (isAuto == false)
                {
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["lv"] + "+" + (newItemData.level - itemLv), 39, new Color(0.7f, 0.2f, 0.2f), itemLvUpReportPosition));
                    GameStatus.itemPanelEffectList.Add(new ItemPanelEffect(ParticleEffectsType.forge, 2, Vector3.zero));
                }
                else
                {
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["lv"] + "+" + (newItemData.level - itemLv), 39, new Color(0.7f, 0.2f, 0.2f), bagCellBoardCanvas.cellCenterPosition[addPositionId - 1]));
                }
            }


            GameSlot.dataBag.item[orderId - 1].lv = newItemData.level;
            // The item's exp gain is scaled by the bag's percentage bonus and rounded: getExp 8
            // with a bonus of 30 gives 8 × 130 / 100 = 10.4, which rounds to 10.
            BagAddExp(addPositionId, Mathf.RoundToInt(newItemData.getExp * (100 + GameSlot.dataBag.GetTotalExpBonus()) / 100f), isAuto);

        }
        else if (newItemData.level < itemLv)
        {
            if (isMute == false)
            {
                GameStatus.itemPanelEffectList.Add(new ItemPanelEffect(ParticleEffectsType.dissolve, 2, randomBias));
            }

            // Level 0 uses the item up. The chosen position wins over addPositionId when one is
            // set, the panel closes, and 1 is returned so auto loops stop.
            if (newItemData.level == 0)
            {
                if (GameSlot.dataBag.currentChoosedPositionId == 0)
                {
                    RemoveItem(addPositionId);
                }
                else
                {
                    RemoveItem(GameSlot.dataBag.currentChoosedPositionId);
                }

                CloseInfoPanel();

                return 1;
            }
            else
            {
                GameSlot.dataBag.item[orderId - 1].lv = newItemData.level;

                if (isMute == false)
                {
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.drop, SentenceBank.pack.sentences["lv"] + "-" + (itemLv - newItemData.level), 39, new Color(0.7f, 0.2f, 0.2f), itemLvUpReportPosition));

                }

            }
        }


        // Auto steps always refresh the item's own cell; manual steps refresh the chosen item only
        // when not muted.
        if (isAuto)
        {
            UpdateCurrentItemValue(addPositionId);
        }
        else
        {
            if (isMute == false)
            {
                UpdateCurrentItemValue();
            }
        }

        if (isMute == false)
        {
            UpdateCurrentBagValue();
        }

        return 0;
    }

    /// <summary>
    /// Adds bag exp only while the bag is below its max level, so exp earned at max is dropped. An
    /// auto step starts the flow effect from the item's cell, and a manual one from the default
    /// start.
    /// </summary>
    private void BagAddExp(int pId, int expValue, bool isAuto)
    {
        if (GameSlot.dataBag.bagLevel < GameSlot.dataBag.MaxLevel)
        {
            GameSlot.dataBag.BagExp += expValue;

            if (isAuto)
            {
                AddExpFlowEffect(pId);
            }
            else
            {
                AddExpFlowEffect(0);
            }

        }
    }

    /// <summary>
    /// Changes bag energy by value, with negative values spending. The change is stored even when
    /// muted; only the text and display refresh depend on isMute. The value is not clamped.
    /// </summary>
    private void BagAddEnergy(int value, bool isMute = false)
    {
        GameSlot.dataBag.BagEnergy += value;

        if (isMute == false)
        {
            // A zero change shows no text and also skips the bag display refresh.
            if (value == 0)
            {
                return;
            }

            if (value > 0)
            {
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet("+" + value, 32, new Color(0.7f, 0.7f, 0.3f), energyGotResultPosition));
            }
            else
            {
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.drop, value.ToString(), 26, new Color(0.7f, 0.2f, 0.2f), energyGotResultPosition));
            }


            UpdateCurrentBagValue();
        }
    }

    /// <summary>
    /// Queues four exp-flow effects. A pId above 0 takes its middle points around that cell's
    /// centre, relative to the board; 0 uses expGotFlowStartPosition.
    /// </summary>
    private void AddExpFlowEffect(int pId)
    {
        Vector3[] randomBiasList = new Vector3[4];

        Vector3 addExpStartPosition = expGotFlowStartPosition;

        if (pId > 0)
        {
            addExpStartPosition = (bagCellBoardCanvas.cellCenterPosition[pId - 1] - bagCellBoard.transform.localPosition);
        }

        // Integer Random.Range excludes its maximum, so each offset is 10 to 89 units. There is
        // one point per quadrant: up-right, down-right, down-left, up-left.
        randomBiasList[0] = (addExpStartPosition + new Vector3(UnityEngine.Random.Range(10, 90), UnityEngine.Random.Range(10, 90), 0));
        randomBiasList[1] = (addExpStartPosition + new Vector3(UnityEngine.Random.Range(10, 90), UnityEngine.Random.Range(10, 90) * -1, 0));
        randomBiasList[2] = (addExpStartPosition + new Vector3(UnityEngine.Random.Range(10, 90) * -1, UnityEngine.Random.Range(10, 90) * -1, 0));
        randomBiasList[3] = (addExpStartPosition + new Vector3(UnityEngine.Random.Range(10, 90) * -1, UnityEngine.Random.Range(10, 90), 0));

        for (int i = 1; i <= 4; i++)
        {
            // Every effect begins at expGotFlowStartPosition and ends at expGotResultPosition;
            // only the middle point depends on pId. Each colour channel is picked on its own
            // between 0.3 and 0.5.
            GameStatus.economyFlowEffectList.Add(new EconomyFlowEffect(expGotFlowStartPosition, randomBiasList[i - 1], expGotResultPosition, new Color(UnityEngine.Random.Range(0.3f, 0.5f), UnityEngine.Random.Range(0.3f, 0.5f), UnityEngine.Random.Range(0.3f, 0.5f))));
        }
    }

    /// <summary>
    /// Dissolves the chosen item once at five times the forge strength and returns
    /// ItemAddProgress's result. It returns 1 without touching energy if the panel is closed.
    /// </summary>
    private int TryDissolve(bool isMute = false)
    {
        int pId = GameSlot.dataBag.currentChoosedPositionId;
        int orderId = GameSlot.dataBag.GetItemOrderId(pId);
        int itemLv;
        itemLv = GameSlot.dataBag.item[orderId - 1].lv;

        if (GameStatus.CurrentSceneState != SceneState.playing_infopanel)
        {
            return 1;
        }

        // With a forge bonus of 1 the strength is (1 + 1) × 5 = 10, and it is passed as -10 so
        // ItemAddProgress takes the dissolve branch.
        int newForgeAtk = (1 + GameSlot.dataBag.GetTotalForgeAtkPlus()) * 5;


        return ItemAddProgress(pId, -newForgeAtk, false, isMute);
    }

    /// <summary>
    /// The manual dissolve press, with the same strength as TryDissolve, unmuted and with the
    /// result ignored. It has no target-level check of its own; ItemAddProgress still refuses a
    /// drop below targetDissolveLv.
    /// </summary>
    public void Dissolve()
    {
        int pId = GameSlot.dataBag.currentChoosedPositionId;
        int orderId = GameSlot.dataBag.GetItemOrderId(pId);
        int itemLv;
        itemLv = GameSlot.dataBag.item[orderId - 1].lv;

        if (GameStatus.CurrentSceneState != SceneState.playing_infopanel)
        {
            return;
        }

        int newForgeAtk = (1 + GameSlot.dataBag.GetTotalForgeAtkPlus()) * 5;


        ItemAddProgress(pId, -newForgeAtk);
    }


    /// <summary>
    /// Refreshes a bag cell icon and, when that cell is the chosen one, the panel's name, level,
    /// description and progress bar. With no argument it uses the chosen item; with a position it
    /// uses that cell.
    /// </summary>
    private void UpdateCurrentItemValue(int autoPositionId = 0)
    {
        int pId = 0;
        int itemLv = 0;
        int orderId = 0;

        if (autoPositionId > 0)
        {
            orderId = GameSlot.dataBag.GetItemOrderId(autoPositionId);
        }
        else
        {
            orderId = GameSlot.dataBag.CurrentChoosedOrderId;
        }

        if (orderId >= 1 && orderId <= GameSlot.dataBag.item.Count)
        {
            if (autoPositionId == 0)
            {
                pId = GameSlot.dataBag.currentChoosedPositionId;

                bagCellBoardCanvas.itemIconUnitList[pId - 1].ChangeValue(pId);
            }
            else
            {
                bagCellBoardCanvas.itemIconUnitList[autoPositionId - 1].ChangeValue(autoPositionId);
                // An auto refresh of a cell other than the chosen one updates only the icon,
                // because pId stays 0.
                if (autoPositionId == GameSlot.dataBag.currentChoosedPositionId)
                {
                    pId = GameSlot.dataBag.currentChoosedPositionId;
                }
            }

            // Returning here leaves the panel text showing the chosen item when an unselected cell
            // was refreshed.
            if (pId == 0)
            {
                return;
            }


            itemLv = GameSlot.dataBag.item[orderId - 1].lv;


            itemNameText.text = (GameSlot.dataBag.item[orderId - 1].Name);
            itemLevelText.text = SentenceBank.pack.sentences["lv"].ToString() + "\n" + itemLv.ToString();
            itemDescText.text = (GameSlot.dataBag.item[orderId - 1].Desc);
            // The bar is not set directly: a pair of current exp and the exp need at this level is
            // queued for GameStatus to move toward.
            GameStatus.targetItemProgressList.Add(new Vector2Int(GameSlot.dataBag.item[orderId - 1].exp, MapDataLib.mdItemLib.GetExpNeedByLv(itemLv)));
        }
        else
        {
            Debug.Log("item can't find");
            // pId is still 0 on this path, so the lookup at index -1 throws and the empty catch
            // swallows it.
            try
            {
                bagCellBoardCanvas.itemIconUnitList[pId - 1].UpdateItemId();
            }
            catch
            {
                
            }
        }
    }

    private void UpdateCurrentItemValue2(int pId)
    {
    }

    /// <summary>
    /// Queues the energy bar target as current energy against the level's max, and updates the exp
    /// bar and the level text. bagLevel must be at least 1 because it indexes tables at bagLv-1.
    /// </summary>
    private void UpdateCurrentBagValue()
    {
        int bagLv = GameSlot.dataBag.bagLevel;
        int energy = GameSlot.dataBag.BagEnergy;
        int exp = GameSlot.dataBag.BagExp;
        GameStatus.targetBagEnergyList.Add(new Vector2Int(energy, MapDataLib.mdBag.maxEnergy[bagLv - 1]));

        // At max level the exp bar is collapsed to zero width and labelled instead of being given
        // a target.
        if (bagLv == GameSlot.dataBag.MaxLevel)
        {
            bagExpBar.transform.localScale = new Vector3(0, 1, 1);
            bagExpText.text = SentenceBank.pack.sentences["has_maxlv"].ToString();
        }
        else
        {
            GameStatus.targetBagExpList.Add(new Vector2Int(exp, MapDataLib.mdBag.expNeed[bagLv - 1]));
        }

        bagLvText.text = (bagLv).ToString();
    }

    /// <summary>
    /// Positions and order ids are different indexes into the bag, so the position is mapped to an
    /// order id before removing.
    /// </summary>
    private void RemoveItem(int removePositionId)
    {
        int orderId = GameSlot.dataBag.GetItemOrderId(removePositionId);

        GameSlot.dataBag.RemoveItemByOrder(orderId);
    }

    /// <summary>
    /// Inserts a new item with id 10, the given level and exp 0 at pId, at the order slot the bag
    /// picks for that position.
    /// </summary>
    private void CreatePotion(int pId, int lv)
    {
        int orderId = GameSlot.dataBag.GetInsertOrderId(pId);

        GameSlot.dataBag.AddItemByOrder(orderId, new DataItem(10, lv, 0, pId));
    }

    /// <summary>
    /// Same as CreatePotion with a caller-chosen item id and starting exp.
    /// </summary>
    private void CreateItem(int itemId, int pId, int lv, int exp = 0)
    {
        int orderId = GameSlot.dataBag.GetInsertOrderId(pId);

        GameSlot.dataBag.AddItemByOrder(orderId, new DataItem(itemId, lv, exp, pId));
    }

    /// <summary>
    /// Spends the energy a level-1 item needs, shown as a red drop, then inserts a level-1 item
    /// with the given id at the chosen position. Energy is not checked first.
    /// </summary>
    private void CreateCrystal(int id = 1)
    {
        BagAddEnergy(-MapDataLib.mdItemLib.GetExpNeedByLv(1));

        int pId = GameSlot.dataBag.currentChoosedPositionId;
        int orderId = GameSlot.dataBag.GetInsertOrderId(pId);

        GameSlot.dataBag.AddItemByOrder(orderId, new DataItem(id, 1, 0, pId));

    }

    /// <summary>
    /// Closes the info panel, or during auto forge or dissolve only leaves the auto mode and keeps
    /// the panel open.
    /// </summary>
    public void CloseInfoPanel()
    {
        // If the scene has already left the info panel, the close animation is restarted anyway so
        // the panel ends up hidden.
        if (GameStatus.CurrentSceneState != SceneState.playing_infopanel)
        {
            StopCoroutine("OpenInfoPanelCR");
            StopCoroutine("CloseInfoPanelCR");
            StartCoroutine("CloseInfoPanelCR");

            return;
        }

        if (GameSlot.itemInfoPanelState == ItemInfoPanelState.normal)
        {
            StopCoroutine("OpenInfoPanelCR");
            StopCoroutine("CloseInfoPanelCR");
            StartCoroutine("CloseInfoPanelCR");
        }
        else if (GameSlot.itemInfoPanelState == ItemInfoPanelState.auto_forge || GameSlot.itemInfoPanelState == ItemInfoPanelState.auto_dissolve)
        {
            Debug.Log("???");
            // With no chosen item left, the auto state is not cleared here; only the close
            // animation runs, and it sets the scene state that ends the auto loops.
            if (GameSlot.dataBag.CurrentChoosedOrderId == 0)
            {
                StopCoroutine("OpenInfoPanelCR");
                StopCoroutine("CloseInfoPanelCR");
                StartCoroutine("CloseInfoPanelCR");

                return;
            }

            // Setting the state to normal ends the auto-dissolve loop on its next check, while the
            // pictures slide back.
            StopCoroutine("ExitAutoForgeDissolve");
            StartCoroutine(ExitAutoForgeDissolve());
            GameSlot.itemInfoPanelState = ItemInfoPanelState.normal;
        }

    }

    /// <summary>
    /// Hides the info panel. It shrinks the panel toward the chosen cell and sends the buttons off
    /// to the sides and top over transTime, then snaps everything to its end values.
    /// </summary>
    private IEnumerator CloseInfoPanelCR()
    {
        // The scene state changes first, so TryForge and TryDissolve return 1 and the auto loops
        // exit from the next frame, before the animation ends.
        GameStatus.CurrentSceneState = SceneState.playing;

        Vector3 forgeTarget = new Vector3(-400, 120, 0);
        Vector3 dissolveTarget = new Vector3(400, 120, 0);
        Vector3 autoForgeTarget;
        Vector3 autoDissolveTarget;
        Vector3 autoForgeStartPosition;
        Vector3 autoDissolveStartPosition = new Vector3(90, 270, 0);
        if (GameSlot.IsOpenAutoDissolve)
        {
            autoForgeStartPosition = new Vector3(-90, 270, 0);
            autoForgeTarget = new Vector3(-90, 990, 0);
            autoDissolveStartPosition = new Vector3(90, 270, 0);
            autoDissolveTarget = new Vector3(90, 990, 0);
        }
        else
        {
            autoForgeStartPosition = new Vector3(-90, 270, 0);
            autoForgeTarget = new Vector3(-90, 990, 0);
            autoDissolveStartPosition = new Vector3(90, 270, 0);
            autoDissolveTarget = new Vector3(90, 990, 0);
        }
        // The auto-button panels are snapped to their starting spots and the exit button is
        // flattened, so each close animates from the same place.
        btnAutoForgePanel.transform.localPosition = autoForgeStartPosition;
        btnAutoDissolvePanel.transform.localPosition = autoDissolveStartPosition;
        itemInfoPanelExitBtn.transform.localScale = new Vector3(0, 1, 1);

        // With no chosen position the panel only shrinks in place during the animation.
        for (float t = 0; t <= transTime; t += Time.deltaTime)
        {
            if (GameSlot.dataBag.currentChoosedPositionId > 0)
            {
                infoPanel.transform.localPosition = Vector3.Lerp(infoPanel.transform.localPosition, bagCellBoardCanvas.cellCenterPosition[GameSlot.dataBag.currentChoosedPositionId - 1], info_panel_trans_speed1 * Time.deltaTime);
            }

            infoPanel.transform.localScale = Vector3.Lerp(infoPanel.transform.localScale, new Vector3(0, 0, 0), info_panel_trans_speed1 * Time.deltaTime);

            btnForgePanel.transform.localPosition = Vector3.Lerp(btnForgePanel.transform.localPosition, forgeTarget, info_panel_trans_speed1 * Time.deltaTime);
            btnDissolvePanel.transform.localPosition = Vector3.Lerp(btnDissolvePanel.transform.localPosition, dissolveTarget, info_panel_trans_speed1 * Time.deltaTime);
            btnAutoForgePanel.transform.localPosition = Vector3.Lerp(btnAutoForgePanel.transform.localPosition, autoForgeTarget, info_panel_trans_speed1 * Time.deltaTime);
            btnAutoDissolvePanel.transform.localPosition = Vector3.Lerp(btnAutoDissolvePanel.transform.localPosition, autoDissolveTarget, info_panel_trans_speed1 * Time.deltaTime);

            btnAutoForgePanelPic.transform.localPosition = Vector3.Lerp(btnAutoForgePanelPic.transform.localPosition, new Vector3(0, 0, 0), info_panel_trans_speed1 * Time.deltaTime);
            btnAutoDissolvePanelPic.transform.localPosition = Vector3.Lerp(btnAutoDissolvePanelPic.transform.localPosition, new Vector3(0, 0, 0), info_panel_trans_speed1 * Time.deltaTime);
            btnAutoForgeToEndPanelPic.transform.localPosition = Vector3.Lerp(btnAutoForgeToEndPanelPic.transform.localPosition, new Vector3(0, 0, 0), info_panel_trans_speed1 * Time.deltaTime);
            btnAutoDissolveToEndPanelPic.transform.localPosition = Vector3.Lerp(btnAutoDissolveToEndPanelPic.transform.localPosition, new Vector3(0, 0, 0), info_panel_trans_speed1 * Time.deltaTime);

            yield return 0;
        }
        // The lerp never lands exactly, so final values are set. Without a chosen position the
        // panel is parked on the first cell.
        if (GameSlot.dataBag.currentChoosedPositionId >= 1)
        {
            infoPanel.transform.localPosition = bagCellBoardCanvas.cellCenterPosition[GameSlot.dataBag.currentChoosedPositionId - 1];
        }
        else
        {
            infoPanel.transform.localPosition = bagCellBoardCanvas.cellCenterPosition[0];
        }

        infoPanel.transform.localScale = new Vector3(0, 0, 0);
        btnForgePanel.transform.localPosition = forgeTarget;
        btnDissolvePanel.transform.localPosition = dissolveTarget;
        btnAutoForgePanel.transform.localPosition = autoForgeTarget;
        btnAutoDissolvePanel.transform.localPosition = autoDissolveTarget;
    }

    /// <summary>
    /// Slides the four auto-button pictures back to their origin over half a second, undoing the
    /// offsets from OpenPanelAutoDissolveCR.
    /// </summary>
    private IEnumerator ExitAutoForgeDissolve()
    {
        for (float t = 0; t <= 0.5f; t += Time.deltaTime)
        {
            btnAutoForgePanelPic.transform.localPosition = Vector3.Lerp(btnAutoForgePanelPic.transform.localPosition, new Vector3(0, 0, 0), info_panel_trans_speed1 * Time.deltaTime);
            btnAutoForgeToEndPanelPic.transform.localPosition = Vector3.Lerp(btnAutoForgeToEndPanelPic.transform.localPosition, new Vector3(0, 0, 0), info_panel_trans_speed1 * Time.deltaTime);
            btnAutoDissolvePanelPic.transform.localPosition = Vector3.Lerp(btnAutoDissolvePanelPic.transform.localPosition, new Vector3(0, 0, 0), info_panel_trans_speed1 * Time.deltaTime);
            btnAutoDissolveToEndPanelPic.transform.localPosition = Vector3.Lerp(btnAutoDissolveToEndPanelPic.transform.localPosition, new Vector3(0, 0, 0), info_panel_trans_speed1 * Time.deltaTime);

            yield return 0;
        }
        // Snapping at the end covers the distance the easing lerp leaves.
        btnAutoForgePanelPic.transform.localPosition = new Vector3(0, 0, 0);
        btnAutoForgeToEndPanelPic.transform.localPosition = new Vector3(0, 0, 0);
        btnAutoDissolvePanelPic.transform.localPosition = new Vector3(0, 0, 0);
        btnAutoDissolveToEndPanelPic.transform.localPosition = new Vector3(0, 0, 0);
    }

    #endregion

    #region 目标锁定面板


    /// <summary>
    /// Runs on every panel open. It sets the forge target to the current item's CurrentMaxLevel and
    /// the dissolve target to 0. With target 0, the refusal in ItemAddProgress cannot apply to
    /// items at level 1 or above, so a dissolve may remove the item.
    /// </summary>
    private void ResetTargetLvPanel()
    {
        GameSlot.targetForgeLv = GameSlot.dataBag.CurrentItem.CurrentMaxLevel;
        GameSlot.targetDissolveLv = 0;
        UpdateTargetLv();
    }




    #endregion

    #region 打开物品信息面板

    /// <summary>
    /// Restarts the open animation by name, so only one open or close runs at a time, then sets
    /// both fast-button labels and resets the target levels for the newly chosen item.
    /// </summary>
    private void OpenInfoPanel()
    {
        StopCoroutine("CloseInfoPanelCR");
        StopCoroutine("OpenInfoPanelCR");
        StartCoroutine("OpenInfoPanelCR");

        btnAutoForgeToEndStrText.text = SentenceBank.pack.sentences["forge_btn_fast"].ToString();
        btnAutoDissolveToEndStrText.text = SentenceBank.pack.sentences["forge_btn_fast"].ToString();

        ResetTargetLvPanel();
    }
    #endregion

}
