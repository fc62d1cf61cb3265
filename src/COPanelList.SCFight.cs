/*
 * Runs the battle scene of this panel list: moving bullets and resolving their hits, removing dead
 * roles and spawning the next enemy round, and swapping the hero's form while keeping its state.
 * It also runs a big skill. Sixty-four effect sprites sweep in from the screen edges, then the
 * frame is captured, cut into sixteen tiles, and the tiles fly apart while every enemy takes
 * damage. Bullets and enemies are kept as pairs of parallel lists (GameObject plus data) that are
 * indexed from 1 and always added to and removed from together. It also switches scenes on game
 * over or victory, and maps board click positions to cells or to up and down halves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class COPanelList : MonoBehaviour {

    /*
        战斗场景
    */
    private void UpdateSCFightBullet() {
        // Walks bullets from last to first so that RemoveAt inside the loop never shifts a bullet
        // that has not yet been visited; ids are 1-based, so every index is bulletId - 1.
        for (int bulletId = SCFightBullets.Count; bulletId >= 1; bulletId--) {

            // speed is a per-second velocity, scaled by the frame time so movement does not depend
            // on frame rate.
            SCFightBullets[bulletId - 1].transform.localPosition += SCFightBulletsData[bulletId - 1].speed * Time.deltaTime;
            // A bullet is culled only once it is fully past an edge: for example, with radius 10
            // and SCFightXMin -270, it is removed when x drops below -280. Because this branch
            // deletes the bullet, the hit checks below are skipped for it.
            if (SCFightBullets[bulletId - 1].transform.localPosition.x + SCFightBulletsData[bulletId - 1].radius < SCFightXMin ||
                SCFightBullets[bulletId - 1].transform.localPosition.x - SCFightBulletsData[bulletId - 1].radius > SCFightXMax ||
                SCFightBullets[bulletId - 1].transform.localPosition.y + SCFightBulletsData[bulletId - 1].radius < SCFightYMin ||
                SCFightBullets[bulletId - 1].transform.localPosition.y - SCFightBulletsData[bulletId - 1].radius > SCFightYMax) {
                SCFightDeleteBullet(bulletId);
            }

            else if (SCFightBulletsData[bulletId - 1].party == 1) {
                // Party 1 bullets are tested against enemies in list order, and the break stops a
                // single bullet from hitting two enemies in one frame.
                for (int enemyId = 1; enemyId <= SCFightEnemyList.Count; enemyId++) {
                    // Contact uses half the sum of the two radius values, so they act like
                    // diameters: a bullet of 20 and an enemy of 80 collide below a distance of 50.
                    if (Vector3.Distance(SCFightBullets[bulletId - 1].transform.localPosition, SCFightEnemyList[enemyId - 1].transform.localPosition) < (SCFightBulletsData[bulletId - 1].radius + SCFightEnemyDataList[enemyId - 1].radius) * 0.5f) {
                        // Defence is subtracted flatly and clamped at zero: atk 30 against def 10
                        // deals 20, while atk 5 against def 10 deals 0 rather than healing.
                        int damage = Mathf.Max(0, SCFightBulletsData[bulletId - 1].atk - SCFightEnemyDataList[enemyId - 1].def);
                        SCFightEnemyDataList[enemyId - 1].RemoveHP(damage);
                        // Adding the panel's local position moves the enemy's panel-local point
                        // into the panel parent's space, where the floating damage text is placed.
                        SuperTextBullet.superTextBulletList.Add(
                            new SuperTextBullet(
                                SuperTextBulletType.drop,
                                "-" + damage,
                                39,
                                new Color(0.7f, 0.2f, 0.2f),
                                SCFightEnemyList[enemyId - 1].transform.localPosition + SCFightPanel.transform.localPosition,
                                "enemy" + bulletId,
                                0.3f
                                )
                            );
                        // The bullet is deleted before the break, and no later code in this
                        // iteration touches its index.
                        SCFightDeleteBullet(bulletId);
                        break;
                    }
                }
            }

            else if (SCFightBulletsData[bulletId - 1].party == 2) {
                // Party 2 bullets are tested only against the hero.
                int heroHitCount = 0;
                // Uses the same half-sum contact rule as for enemies, with the hero's radius.
                if (Vector3.Distance(SCFightBullets[bulletId - 1].transform.localPosition, SCFightHero.transform.localPosition) < (SCFightBulletsData[bulletId - 1].radius + SCFightHeroData.radius) * 0.5f) {
                    heroHitCount++;
                    int damage = Mathf.Max(0, SCFightBulletsData[bulletId - 1].atk - SCFightHeroData.def);
                    SCFightHeroData.RemoveHP(damage);
                    // The text is jittered by up to 50 units on each axis so repeated hits on the
                    // hero do not stack on one spot.
                    SuperTextBullet.superTextBulletList.Add(
                        new SuperTextBullet(
                            SuperTextBulletType.drop,
                            "-" + damage,
                            39,
                            new Color(0.7f, 0.2f, 0.2f),
                            SCFightHero.transform.localPosition + SCFightPanel.transform.localPosition + new Vector3(UnityEngine.Random.Range(-50, 50), UnityEngine.Random.Range(-50, 50), 0),
                            "hero" + heroHitCount,
                            0.3f
                            )
                        );
                    // Deleting here is safe for the loop, since only indices below this one are
                    // visited next.
                    SCFightDeleteBullet(bulletId);
                }
            }
        }
    }

    /*
        战斗场景
    */
    private void SCFightDeleteBullet(int id) {
        // Destroy removes the scene object; both lists then drop the same 1-based slot so bullet
        // objects and their data stay paired by index.
        Destroy(SCFightBullets[id - 1]);
        SCFightBullets[id - 1] = null;
        SCFightBullets.RemoveAt(id - 1);
        SCFightBulletsData.RemoveAt(id - 1);
    }

    private void SCFightDeleteAllBullet() {
        // Deletes from the end, for the same index-shifting reason as the update loop.
        for (int bulletId = SCFightBullets.Count; bulletId >= 1; bulletId--) {
            SCFightDeleteBullet(bulletId);
        }
    }

    private void UpdateSCFightRoleCheck() {
        // The test is strictly below zero, so a hero at exactly 0 HP keeps fighting; game over
        // returns at once so enemies and rounds are not processed afterwards.
        if (SCFightHeroData.HP < 0) {  // 主装甲没血了
            SCFightGameOver();
            return;
        }

        // Removes dead enemies back to front so each RemoveAt leaves the lower indices still to be
        // checked unchanged.
        for (int enemyId = SCFightEnemyList.Count; enemyId >= 1; enemyId--) {
            if (SCFightEnemyDataList[enemyId - 1].HP < 0) {
                SCFightDeleteEnemy(enemyId);
            }
        }

        // An empty enemy list means the round is cleared: for a stage with 3 rounds, clearing
        // round 3 makes the round 4, which is above the count, so the battle is won.
        if (SCFightEnemyList.Count == 0) {
            SCFightCurrentRound++;
            if (SCFightCurrentRound <= MapDataLib.SCFightStageLib.stageList[SCFightCurrentStage - 1].roundList.Count) {
                SCFightInitNewEnemyRound(SCFightCurrentStage, SCFightCurrentRound);
            } else {
                SCFightComplete();
            }
        }
    }

    /// <summary>
    /// mode is 1-based and selects both the role prefab and the hero data entry.
    /// </summary>
    public void SwitchSCFight(int mode) {
        // The state string and position are read before the old hero is destroyed, so the new form
        // can continue from them.
        string oldState = SCFightHeroData.StateStr;
        Vector3 oldHeroPosition = SCFightHero.transform.localPosition;
        Destroy(SCFightHero);
        SCFightCurrentMode = mode;
        Debug.Log("SCFightCurrentMode=" + SCFightCurrentMode);
        SCFightHero = Instantiate(SCFightRolePrefab[mode - 1], SCFightPanel.transform);
        SCFightHero.transform.localPosition = oldHeroPosition;
        SCFightHeroData = SCFightHero.GetComponent<AniRole>();
        // The stage's heroBonus is applied to the hero here, while enemies are initialised with a
        // bonus of 0.
        SCFightHeroData.Init(MapDataLib.SCFightStageLib.heroData[mode - 1], MapDataLib.SCFightStageLib.stageList[SCFightCurrentStage - 1].heroBonus);
        // LoadState runs after Init, so the saved state is applied on top of the freshly
        // initialised role.
        SCFightHeroData.LoadState(oldState);
        // The arrow steps 188 units per mode: mode 1 sits at x -188, mode 2 at 0 and mode 3 at
        // 188.
        SCFightModeArrow.transform.localPosition = new Vector3(-188 + (mode - 1) * 188, 36, 0);
    }

    /// <summary>
    /// The four loops index exactly 16 entries, matching the 16 effects per direction that
    /// CastSCFightBigSkill creates.
    /// </summary>
    private void UpdateBigSkillEffect() {
        SCFightBigSkillCastCD -= Time.deltaTime;

        for (int i = 1; i <= 16; i++) {
            // East effects start one screen width to the right and move left at 540 units per
            // second (12 * 45).
            BigSkillEffectList_east[i - 1].transform.localPosition += new Vector3(-12 * 45 * Time.deltaTime, 0, 0);
        }

        for (int i = 1; i <= 16; i++) {
            // South effects start one screen height below and move up at 960 units per second (16
            // * 60).
            BigSkillEffectList_south[i - 1].transform.localPosition += new Vector3(0, 16 * 60 * Time.deltaTime, 0);
        }

        for (int i = 1; i <= 16; i++) {
            BigSkillEffectList_west[i - 1].transform.localPosition += new Vector3(12 * 45 * Time.deltaTime, 0, 0);
        }

        for (int i = 1; i <= 16; i++) {
            BigSkillEffectList_north[i - 1].transform.localPosition += new Vector3(0, -16 * 60 * Time.deltaTime, 0);
        }

        // Once the 2-second cast countdown runs out, the screenshot step starts, and the scene
        // state moves to step 1.
        if (SCFightBigSkillCastCD <= 0) {
            // Stopping by name before starting keeps at most one copy of this coroutine running.
            StopCoroutine("FreezeEffectScrShotCR");
            StartCoroutine("FreezeEffectScrShotCR");
            GameStatus.CurrentSceneState = SceneState.playing_stopchange_bigskill_scrshot_step1;
        }
    }

    private IEnumerator FreezeEffectScrShotCR() {
        // ReadPixels must wait for the end of the frame, when rendering is finished, or it would
        // read an incomplete frame buffer.
        yield return new WaitForEndOfFrame();
        // Captures a fixed 540 by 960 area from the bottom-left of the screen into scrShotTex.
        scrShotTex.ReadPixels(new Rect(0, 0, 540, 960), 0, 0);
        scrShotTex.Apply();
        Texture2D[,] screenShotPicList = new Texture2D[4, 4];
        // Splits the capture into a 4 by 4 grid of 135 by 240 tiles, copying pixel by pixel;
        // column 2, row 3 copies from pixel (135, 480).
        for (int column = 1; column <= 4; column++) {
            for (int row = 1; row <= 4; row++) {
                screenShotPicList[column - 1, row - 1] = new Texture2D(135, 240);
                for (int x = 0; x < 135; x++) {
                    for (int y = 0; y < 240; y++) {
                        screenShotPicList[column - 1, row - 1].SetPixel(x, y, scrShotTex.GetPixel((column - 1) * 135 + x, (row - 1) * 240 + y));
                    }
                }
                screenShotPicList[column - 1, row - 1].Apply();
                // Each tile becomes an Image on the freeze layer, so the frozen frame can be
                // broken apart on screen.
                BigSkillFreezePic[column - 1, row - 1] = Instantiate(EffectBlankPrefab, BigSkillEffectFreezeLayer.transform);
                BigSkillFreezePic[column - 1, row - 1].GetComponent<Image>().sprite = Sprite.Create(screenShotPicList[column - 1, row - 1], new Rect(0, 0, 135, 240), new Vector2(0.5f, 0.5f));
                // Centres each tile on its place in a 540 by 960 area centred at 0: column 1, row
                // 1 sits at (-202.5, -360), the bottom-left tile, since texture rows count upward.
                BigSkillFreezePic[column - 1, row - 1].transform.localPosition = new Vector3(-270 + 67.5f + (column - 1) * 135, -480 + 120 + (row - 1) * 240);
            }
        }
        GameStatus.CurrentSceneState = SceneState.playing_stopchange_bigskill_scrshot_step2;
        StopCoroutine("FreezeEffectsDropCR");
        StartCoroutine("FreezeEffectsDropCR");
    }

    private IEnumerator FreezeEffectsDropCR() {
        // The sweep effects are destroyed first, and their lists are emptied back to front.
        for (int effectId = BigSkillEffectList_east.Count; effectId >= 1; effectId--) {
            Destroy(BigSkillEffectList_east[effectId - 1]);
            BigSkillEffectList_east[effectId - 1] = null;
            BigSkillEffectList_east.RemoveAt(effectId - 1);
        }

        for (int effectId = BigSkillEffectList_south.Count; effectId >= 1; effectId--) {
            Destroy(BigSkillEffectList_south[effectId - 1]);
            BigSkillEffectList_south[effectId - 1] = null;
            BigSkillEffectList_south.RemoveAt(effectId - 1);
        }

        for (int effectId = BigSkillEffectList_west.Count; effectId >= 1; effectId--) {
            Destroy(BigSkillEffectList_west[effectId - 1]);
            BigSkillEffectList_west[effectId - 1] = null;
            BigSkillEffectList_west.RemoveAt(effectId - 1);
        }

        for (int effectId = BigSkillEffectList_north.Count; effectId >= 1; effectId--) {
            Destroy(BigSkillEffectList_north[effectId - 1]);
            BigSkillEffectList_north[effectId - 1] = null;
            BigSkillEffectList_north.RemoveAt(effectId - 1);
        }

        // Holds the frozen frame for about one second of game time before it breaks.
        for (float t1 = 0; t1 <= 1; t1 += Time.deltaTime) {
            yield return 0;
        }

        Vector3[,] breakTexturesStartPosition = new Vector3[4, 4];
        Vector2[,] breakSpeedRandom = new Vector2[4, 4];
        for (int column = 1; column <= 4; column++) {
            for (int row = 1; row <= 4; row++) {
                // Each tile gets its own speed factors between 0.5 and 1.5, so the pieces scatter
                // unevenly.
                breakSpeedRandom[column - 1, row - 1] = new Vector2(UnityEngine.Random.Range(0.5f, 1.5f), UnityEngine.Random.Range(0.5f, 1.5f));
                breakTexturesStartPosition[column - 1, row - 1] = BigSkillFreezePic[column - 1, row - 1].transform.localPosition;
            }
        }

        // The big skill hits every enemy once.
        for (int idx = 1; idx <= SCFightEnemyDataList.Count; idx++) {
            float damageBonusPercentage = 1 + MapDataLib.SCFightStageLib.stageList[SCFightCurrentStage - 1].heroBonus * 0.01f;
            // The bonus scales both the base of 500 and the floor of 100: with heroBonus 20
            // (factor 1.2), def 100 takes 500, while def 550 gets the floor of 120 instead of 50.
            int damageReal = Mathf.RoundToInt(Mathf.Max(100 * damageBonusPercentage, 500 * damageBonusPercentage - SCFightEnemyDataList[idx - 1].def));
            SCFightEnemyDataList[idx - 1].RemoveHP(damageReal);
            SuperTextBullet.superTextBulletList.Add(
                new SuperTextBullet(
                    SuperTextBulletType.drop,
                    "-" + damageReal,
                    64,
                    new Color(0.7f, 0.2f, 0.2f),
                    SCFightEnemyList[idx - 1].transform.localPosition + SCFightPanel.transform.localPosition + new Vector3(-100, 0, 0),
                    "",
                    0.5f
                    )
                );
        }
        // Tile offsets follow x = ±100t·rx and y = (200t − 200t²)·ry. The rise peaks at t = 0.5
        // (50·ry) and is back to 0 at t = 1. The second loop continues the same curve down to
        // −1200·ry at t = 3. Odd columns drift left and even columns drift right.
        float t = 0;
        while (t <= 1) {
            for (int column = 1; column <= 4; column++) {
                for (int row = 1; row <= 4; row++) {
                    if (column % 2 == 1) {
                        BigSkillFreezePic[column - 1, row - 1].transform.localPosition =
                            breakTexturesStartPosition[column - 1, row - 1] + new Vector3(-t * 100 * breakSpeedRandom[column - 1, row - 1].x, (-0.02f * (t * t) * 10000 + 200 * t) * (breakSpeedRandom[column - 1, row - 1].y), 0);
                    } else {
                        BigSkillFreezePic[column - 1, row - 1].transform.localPosition =
                            breakTexturesStartPosition[column - 1, row - 1] + new Vector3(t * 100 * breakSpeedRandom[column - 1, row - 1].x, (-0.02f * (t * t) * 10000 + 200 * t) * (breakSpeedRandom[column - 1, row - 1].y), 0);
                    }
                }
            }
            t += Time.deltaTime;
            yield return 0;
        }
        while (t <= 3) {
            for (int column = 1; column <= 4; column++) {
                for (int row = 1; row <= 4; row++) {
                    if (column % 2 == 1) {
                        BigSkillFreezePic[column - 1, row - 1].transform.localPosition =
                            breakTexturesStartPosition[column - 1, row - 1] + new Vector3(-t * 100 * breakSpeedRandom[column - 1, row - 1].x, (-0.02f * (t * t) * 10000 + 200 * t) * (breakSpeedRandom[column - 1, row - 1].y), 0);
                    } else {
                        BigSkillFreezePic[column - 1, row - 1].transform.localPosition =
                            breakTexturesStartPosition[column - 1, row - 1] + new Vector3(t * 100 * breakSpeedRandom[column - 1, row - 1].x, (-0.02f * (t * t) * 10000 + 200 * t) * (breakSpeedRandom[column - 1, row - 1].y), 0);
                    }
                }
            }
            t += Time.deltaTime;
            yield return 0;
        }
        // The textures and sprites made in the screenshot coroutine are runtime assets that
        // destroying the GameObject does not free, so each is destroyed here.
        for (int column = 1; column <= 4; column++) {
            for (int row = 1; row <= 4; row++) {
                Sprite freezeSprite = BigSkillFreezePic[column - 1, row - 1].GetComponent<Image>().sprite;
                Destroy(freezeSprite.texture);
                Destroy(freezeSprite);
                Destroy(BigSkillFreezePic[column - 1, row - 1]);
                BigSkillFreezePic[column - 1, row - 1] = null;
            }
        }
        // After the scene state returns to fight, the role check removes enemies killed by the
        // skill and can advance the round or end the battle.
        GameStatus.CurrentSceneState = SceneState.playing_stopchange_fight;
        UpdateSCFightRoleCheck();
    }

    public void CastSCFightBigSkill() {
        // Starts the skill: the ball and bar are hidden by zero scale, the charge time is reset,
        // and the sweep gets 2 seconds before the screenshot.
        GameStatus.CurrentSceneState = SceneState.playing_stopchange_bigskill;
        SCFightBigSkillBall.transform.localScale = Vector3.zero;
        SCFightBigSkillBar.transform.localScale = Vector3.zero;
        SCFightBigSkillCDTime = 0;
        SCFightBigSkillCastCD = 2;
        BigSkillEffectList_east.Clear();
        BigSkillEffectList_south.Clear();
        BigSkillEffectList_west.Clear();
        BigSkillEffectList_east.Clear();
        // Each group of 16 spawns one screen away from the view, at random points in a 540 by 960
        // area. East and west start 540 units to the side and are rotated 90 degrees; south and
        // north start 960 units below or above. Random.Range with ints excludes its maximum.
        for (int i = 1; i <= 16; i++) {
            BigSkillEffectList_east.Add(Instantiate(BigSkillEffectPrefab, BigSkillEffectLayer.transform));
            BigSkillEffectList_east[i - 1].transform.localPosition = new Vector3(UnityEngine.Random.Range(-270, 270) + 540, UnityEngine.Random.Range(-480, 480));
            BigSkillEffectList_east[i - 1].transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));
        }

        for (int i = 1; i <= 16; i++) {
            BigSkillEffectList_south.Add(Instantiate(BigSkillEffectPrefab, BigSkillEffectLayer.transform));
            BigSkillEffectList_south[i - 1].transform.localPosition = new Vector3(UnityEngine.Random.Range(-270, 270), UnityEngine.Random.Range(-480, 480) - 960);
        }

        for (int i = 1; i <= 16; i++) {
            BigSkillEffectList_west.Add(Instantiate(BigSkillEffectPrefab, BigSkillEffectLayer.transform));
            BigSkillEffectList_west[i - 1].transform.localPosition = new Vector3(UnityEngine.Random.Range(-270, 270) - 540, UnityEngine.Random.Range(-480, 480));
            BigSkillEffectList_west[i - 1].transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));
        }

        for (int i = 1; i <= 16; i++) {
            BigSkillEffectList_north.Add(Instantiate(BigSkillEffectPrefab, BigSkillEffectLayer.transform));
            BigSkillEffectList_north[i - 1].transform.localPosition = new Vector3(UnityEngine.Random.Range(-270, 270), UnityEngine.Random.Range(-480, 480) + 960);
        }
    }

    private void SCFightInitNewEnemyRound(int stageId, int roundId) {
        // Spawns the smaller of the entry position count and the round's enemy count, so with 5
        // entry positions and 7 listed enemies only the first 5 appear.
        for (int number = Mathf.Min(SCFightEnemyEnterPosition.Length, MapDataLib.SCFightStageLib.stageList[stageId - 1].roundList[roundId - 1].enemyList.Count), i = 1; i <= number; i++) {
            int avatarId = MapDataLib.SCFightStageLib.stageList[stageId - 1].roundList[roundId - 1].enemyList[i - 1].avatarId;
            SCFightEnemyList.Add(Instantiate(SCFightRolePrefab[avatarId - 1], SCFightPanel.transform));
            // Indexing by i - 1 relies on both enemy lists being empty on entry, which holds when
            // UpdateSCFightRoleCheck calls this after a round is cleared.
            SCFightEnemyDataList.Add(SCFightEnemyList[i - 1].GetComponent<AniRole>());
            SCFightEnemyDataList[i - 1].Init(MapDataLib.SCFightStageLib.stageList[stageId - 1].roundList[roundId - 1].enemyList[i - 1], 0);
        }

        // After the enemies exist, the entry coroutine is restarted for the new round.
        StopCoroutine("GotoSCFightEnemyEnterCR");
        StartCoroutine("GotoSCFightEnemyEnterCR");
    }

    /*
        战斗场景
    */
    private void SCFightDeleteEnemy(int id) {
        // Keeps the enemy object list and the enemy data list aligned by removing the same 1-based
        // slot from each.
        Destroy(SCFightEnemyList[id - 1]);
        SCFightEnemyList[id - 1] = null;
        SCFightEnemyList.RemoveAt(id - 1);
        SCFightEnemyDataList.RemoveAt(id - 1);
    }

    /// <summary>
    /// Tears down every battle object: the hero, then enemies back to front, then all bullets.
    /// </summary>
    private void SCFight_ClearAll() {
        Destroy(SCFightHero);
        SCFightHero = null;
        SCFightHeroData = null;
        for (int enemyId = SCFightEnemyList.Count; enemyId >= 1; enemyId--) {
            SCFightDeleteEnemy(enemyId);
        }
        SCFightDeleteAllBullet();
    }

    private void SCFightGameOver() {
        // Time scale is reset to normal before leaving the battle, on loss and on victory alike.
        Time.timeScale = 1.0f;
        GameStatus.CurrentSceneState = SceneState.transing;
        SCFight_ClearAll();
        SCFightPanel.transform.localScale = Vector3.zero;
        Vector2Int jumpTo = MapDataLib.SCFightStageLib.stageList[SCFightCurrentStage - 1].gameoverJumpTo;
        // A positive jump target sends play back into the story at (x, y) at once; otherwise the
        // game-over screen is shown.
        if (jumpTo.x > 0) {
            GameSlot.StoryJumpTo(jumpTo.x, jumpTo.y, false);
            GameSlot.StartNewSentence();
            GameStatus.CurrentSceneState = SceneState.playing;
        } else {
            StopCoroutine("SCFightGameOverCR");
            StartCoroutine("SCFightGameOverCR");
        }
    }

    private IEnumerator SCFightGameOverCR() {
        StopCoroutine("CurtainInOut");
        // Starts the curtain, then shrinks the story backdrop over about one second before
        // swapping to the game-over view.
        StartCoroutine("CurtainInOut", 1);
        for (float t = 0; t <= 1; t += Time.deltaTime) {
            storyParagraphBackBack.transform.localScale = new Vector3(1 - t, 1 - t, 1);
            yield return 0;
        }
        storyParagraphBackBack.transform.localScale = Vector3.zero;
        playing.transform.localPosition = new Vector3(0, 0, 0);
        playing.transform.localScale = Vector3.zero;
        gameOver.transform.localPosition = new Vector3(0, 0, 0);
        gameOver.transform.localScale = Vector3.one;
        GameStatus.CurrentSceneState = SceneState.playing_stopchange_gameover;
    }

    public void FromGameOverToTitle() {
        StopCoroutine("FromGameOverToTitleCR");
        StartCoroutine("FromGameOverToTitleCR");
    }

    /// <summary>
    /// Waits about one second under the curtain, then moves the playing view off to x -540, hides
    /// game over and shows the title.
    /// </summary>
    private IEnumerator FromGameOverToTitleCR() {
        StopCoroutine("CurtainInOut");
        StartCoroutine("CurtainInOut", 1);
        for (float t = 0; t <= 1; t += Time.deltaTime) {
            yield return 0;
        }
        playing.transform.localPosition = new Vector3(-540, 0, 0);
        playing.transform.localScale = Vector3.zero;
        gameOver.transform.localPosition = new Vector3(0, 0, 0);
        gameOver.transform.localScale = Vector3.zero;
        title.transform.localPosition = new Vector3(0, 0, 0);
        title.transform.localScale = Vector3.one;
        GameStatus.CurrentSceneState = SceneState.title;
    }

    private void SCFightComplete() {
        Time.timeScale = 1.0f;
        GameStatus.CurrentSceneState = SceneState.transing;
        // Queues the victory message before the battle objects are cleared; the scene state then
        // returns to playing within the same call.
        GameSlot.newMsgBoxList.Add(new MsgBox("电子音：", "战斗胜利……等级上升……", 0, false));
        SCFight_ClearAll();
        SCFightPanel.transform.localScale = Vector3.zero;
        GameStatus.CurrentSceneState = SceneState.playing;
    }

    public void SwitchCombineMode(int mode) {
        // All three buttons are first reset to the normal colours; the chosen one then gets the
        // colours swapped. A mode outside 1 to 3 leaves none highlighted and the combine mode
        // unchanged.
        for (int id = 1; id <= 3; id++) {
            btn_combine_mode_image[id - 1].color = std_color_1;
            btn_combine_mode_str_text[id - 1].color = std_color_2;
        }
        if (mode == 1) {
            GameStatus.currentCombineMode = CombineBtnMode.mixture;
            btn_combine_mode_image[0].color = std_color_2;
            btn_combine_mode_str_text[0].color = std_color_1;
        } else if (mode == 2) {
            GameStatus.currentCombineMode = CombineBtnMode.combine_first;
            btn_combine_mode_image[1].color = std_color_2;
            btn_combine_mode_str_text[1].color = std_color_1;
        } else if (mode == 3) {
            GameStatus.currentCombineMode = CombineBtnMode.feed_first;
            btn_combine_mode_image[2].color = std_color_2;
            btn_combine_mode_str_text[2].color = std_color_1;
        }
    }

    private int GetUpOrDown(Vector3 cp) {
        int returnValue = 0;
        // The board runs from x 30 to 510 (540/18 is 30 in integer division), and from
        // 150 up to 630. Both ends are exclusive.
        if (cp.x > 540 / 18 && cp.x < 540 - 540 / 18 && cp.y > 150 && cp.y < 630) {
            // Position inside each 120-unit band measured from 150: 1 to 60 returns 2, 61 to 118
            // returns 1, and 0 or 119 returns 0. For example, y 200 gives 50 and returns 2, while
            // y 269 gives 119 and returns 0.
            int remainder_y = (Mathf.RoundToInt(cp.y) - 150) % 120;
            if (remainder_y >= 1 && remainder_y <= 120 / 2) {
                returnValue = 2;
            } else if (remainder_y >= 120 / 2 + 1 && remainder_y <= 120 - 2) {
                returnValue = 1;
            }
            return returnValue;
        } else {
            return 0;
        }
    }

    /// <returns>1 ~ 16; 0 = none</returns>
    private int GetCellClickPosition(Vector3 cp) {
        if (cp.x > 540 / 18 && cp.x < 540 - 540 / 18 && cp.y > 150 && cp.y < 630) {
            // A point exactly on a cell edge counts toward the lower cell: x 150 gives
            // ceil(120/120) = 1, so it falls in column 1.
            int column = Mathf.CeilToInt((cp.x - 540 / 18) / 120);
            int row = Mathf.CeilToInt((cp.y - 150) / 120);
            // Rows are counted upward from 150, then flipped, so the lowest row is row 4.
            // For example, column 2 in the top row returns 2, and column 1 in the bottom row
            // returns 13.
            row = 5 - row;
            return (row - 1) * 4 + column;
        }
        return 0;
    }

}
