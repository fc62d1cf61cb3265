/*
 * Loads a story script into static state shared by all callers. sentences holds one parsed
 * MapStorySentence per line, and partStartId maps each large part and small part to the 1-based
 * index of its first sentence. Load checks that large and small part ids rise one step at a time
 * and marks where parts and knots end. It then runs MarkBeforeEndOfKnot, CheckLinks and
 * CheckBagShowHide in that order. Lookups address a sentence by large part, small part and 1-based
 * order within the small part. errorId records failures: 1 parse, 2 bad sentence, 3 ordering, 4
 * broken link.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapStory
{
    public static List<MapStorySentence> sentences = new List<MapStorySentence>();
    /// <summary>
    /// partStartId[large - 1][small - 1] is the 1-based sentences index where that small part
    /// starts; for example, partStartId[1][0] is the first sentence of large part 2.
    /// </summary>
    public static List<List<int>> partStartId = new List<List<int>>();
    public static int errorId = 0;
    /// <summary>
    /// A functionOpenState equal to this value hides the bag panel in CheckBagShowHide.
    /// </summary>
    public const int lockAllFunctionNum = 11111;

    public static void Init()
    {
        sentences.Clear();
        partStartId.Clear();
    }
    public static void Load()
    {
        Init();
    }
    public static void Load(string dataStr)
    {
        Init();
        bool isLastBlank = false;
        string[] sentenceStr = dataStr.Split('\n');
        int sentenceNum = sentenceStr.Length;
        // Text ending in a newline leaves a final entry of "" or "\r" after the split, and that
        // entry is dropped from the count.
        if (sentenceStr[sentenceNum - 1] == "" || sentenceStr[sentenceNum - 1] == "\r")
        {
            Debug.Log("story last is blank line");
            isLastBlank = true;
            sentenceNum -= 1;
        }
        Debug.Log("story len = " + sentenceNum);
        // large and small are the part ids currently being filled; order is the current sentence's
        // 1-based place within its small part.
        int large = 1;
        int small = 1;
        int order = 0;
        ///0
        partStartId.Add(new List<int>());
        // The first line is taken as the start of part 1.1, and order starts at 0, so that line
        // reaches order 1 through the increment below.
        partStartId[0].Add(1);
        for (int i = 1; i <= sentenceNum; i++)
        {
            ///sentence
            try
            {
                int l = sentenceStr[i - 1].Length;
                string splittedSentence = "";
                // Every line except an unterminated final line has its last character dropped,
                // which for CRLF text is the '\r'. An empty line makes Substring throw, which is
                // caught as errorId 1.
                if (!isLastBlank && (i == sentenceNum))
                {
                    splittedSentence = sentenceStr[i - 1].Substring(0, l);
                }
                else
                {
                    splittedSentence = sentenceStr[i - 1].Substring(0, l - 1);
                }
                sentences.Add(new MapStorySentence(splittedSentence, i));
                // Sentences are appended, so sentences[i - 1] is the one just parsed.
                if(sentences[i-1].errorId>0)
                {
                    errorId = 2;
                    string s = "某单句错误" + errorId;
                    Debug.Log(s);
                    TextBullet.printErrorInfoBullet(s);
                    break;
                }
                if (i >= 2)
                {
                    // A change of large part must go to the next id, and the previous sentence
                    // then ends both its knot and its group. For example, 2.3 then 3.1 passes, but
                    // 2.3 then 4.1 sets errorId 3.
                    if (sentences[i - 1].largePartId != sentences[i - 2].largePartId)
                    {
                        if (!(sentences[i - 1].largePartId == sentences[i - 2].largePartId + 1))
                        {
                            string s = "大句子语序错误！=" + sentences[i - 2].largePartId + "," + sentences[i - 1].largePartId;
                            TextBullet.printErrorInfoBullet(s);
                            Debug.Log(s);
                            errorId = 3;
                            break;
                        }
                        sentences[i - 2].isEndOfKnot = true;
                        sentences[i - 2].isEndSentence = true;
                    }
                    else
                    {
                        // Within one large part the small id may only advance by one. For example,
                        // 2.1 then 2.3 fails, while 2.1 then 2.2 marks the 2.1 sentence as a group
                        // end.
                        if (sentences[i - 1].smallPartId != sentences[i - 2].smallPartId)
                        {
                            if (!(sentences[i - 1].smallPartId == sentences[i - 2].smallPartId + 1))
                            {
                                string s = "小句子语序错误！=" + sentences[i - 2].largePartId + "," + sentences[i - 2].smallPartId + "," + sentences[i - 1].largePartId + "," + sentences[i - 1].smallPartId;
                                TextBullet.printErrorInfoBullet(s);
                                Debug.Log(s);
                                errorId = 3;
                                break;
                            }
                            sentences[i - 2].isEndSentence = true;
                        }
                    }
                }
                // A new large part opens a new row whose first entry is this sentence, and small
                // resets to 1.
                if (sentences[i - 1].largePartId != large)
                {
                    partStartId.Add(new List<int>());
                    partStartId[partStartId.Count - 1].Add(i);
                    large++;
                    small = 1;
                    order = 1;
                }
                else
                {
                    if (sentences[i - 1].smallPartId != small)
                    {
                        // Records the start of the next small part in the current large part's
                        // row.
                        partStartId[large - 1].Add(i);
                        small++;
                        order = 1;
                    }
                    else
                    {
                        order++;
                    }
                }
                sentences[i - 1].sentenceOrderId = order;
            }
            catch
            {
                errorId = 1;
                string s = "语言包解析错误 wrong language pack" + errorId;
                Debug.Log(s);
                TextBullet.printErrorInfoBullet(s);
                break;
            }
        }
        // Even after an early break, the last line read is marked as an end. An empty input makes
        // this throw.
        sentences[sentences.Count - 1].isEndOfKnot = true;
        sentences[sentences.Count - 1].isEndSentence = true;
        // These passes run even after an error break, over the sentences loaded so far.
        MarkBeforeEndOfKnot();
        CheckLinks();
        CheckBagShowHide();
    }
    /// <summary>
    /// Scans in order and reports only the first broken jump target, checked with ExistPart.
    /// </summary>
    private static void CheckLinks()
    {
        string s = "";
        int sentenceCount = sentences.Count;
        for (int i = 1; i <= sentenceCount; i++)
        {
            // An auto-jump at a group end needs a valid toPart[0]. An auto-jump elsewhere falls
            // through to the other tests: a non-mission with item cases needs both targets. A
            // mission with waitMissionId 0 needs toPart[0] when msAfterSentence is 0, and both
            // targets otherwise.
            if (sentences[i - 1].canAutoJump && sentences[i - 1].isEndSentence)
            {
                if (!ExistPart(sentences[i - 1].toPart[0]))
                {
                    s = "wrong autojump link at = " + sentences[i - 1].largePartId + "," + sentences[i - 1].smallPartId + "," + sentences[i - 1].speaker + ":" + sentences[i - 1].sentence;
                    break;
                }
            }
            else if ((sentences[i - 1].sentenceType != (int)SentenceType.mission) && (sentences[i - 1].caseItemIdList.Count > 0))
            {
                if (!((ExistPart(sentences[i - 1].toPart[0])) && (ExistPart(sentences[i - 1].toPart[1]))))
                {
                    s = "wrong real-time switchcase link at = " + sentences[i - 1].largePartId + "," + sentences[i - 1].smallPartId + "," + sentences[i - 1].speaker + ":" + sentences[i - 1].sentence;
                    break;
                }
            }
            else if ((sentences[i - 1].sentenceType == (int)SentenceType.mission) && (sentences[i - 1].waitMissionId == 0))
            {
                if (sentences[i - 1].msAfterSentence == 0)
                {
                    if (!ExistPart(sentences[i - 1].toPart[0]))
                    {
                        s = "wrong endless mission link at = " + sentences[i - 1].largePartId + "," + sentences[i - 1].smallPartId + "," + sentences[i - 1].speaker + ":" + sentences[i - 1].sentence;
                        break;
                    }
                }
                else
                {
                    if (!((ExistPart(sentences[i - 1].toPart[0])) && (ExistPart(sentences[i - 1].toPart[1]))))
                    {
                        s = "wrong mission link at = " + sentences[i - 1].largePartId + "," + sentences[i - 1].smallPartId + "," + sentences[i - 1].speaker + ":" + sentences[i - 1].sentence;
                        break;
                    }
                }
            }
        }
        if (s != "")
        {
            errorId = 4;
            TextBullet.printErrorInfoBullet(s);
            Debug.Log(s);
        }
    }
    /// <summary>
    /// Sets each sentence's isHideBagPanel by the first matching rule. Missions show the panel.
    /// Item cases, get-out items and put-in items show it when the first id of their first group is
    /// positive and hide it otherwise. lockAllFunctionNum hides it, and any other sentence shows
    /// it.
    /// </summary>
    private static void CheckBagShowHide()
    {
        int proCount = 0;
        int hideCount = 0;
        int normalBlankCount = 0;
        int sentencesCount = sentences.Count;
        // The first and last sentences always hide the panel; the loop covers only indices 2 to
        // count - 1, so it never overrides them.
        sentences[0].isHideBagPanel = true;
        sentences[sentencesCount - 1].isHideBagPanel = true;
        for (int i = 2; i <= sentencesCount - 1; i++)
        {
            if (sentences[i - 1].sentenceType == (int)SentenceType.mission)
            {
                sentences[i - 1].isHideBagPanel = false;
            }
            else if (sentences[i - 1].caseItemIdList.Count > 0)
            {
                if (sentences[i - 1].caseItemIdList[0][0] > 0)
                {
                    sentences[i - 1].isHideBagPanel = false;
                }
                else
                {
                    sentences[i - 1].isHideBagPanel = true;
                }
            }
            else if (sentences[i - 1].getOutItemIdList.Count > 0)
            {
                if (sentences[i - 1].getOutItemIdList[0][0] > 0)
                {
                    sentences[i - 1].isHideBagPanel = false;
                }
                else
                {
                    sentences[i - 1].isHideBagPanel = true;
                }
            }
            else if (sentences[i - 1].putInItemIdList.Count > 0)
            {
                if (sentences[i - 1].putInItemIdList[0][0] > 0)
                {
                    sentences[i - 1].isHideBagPanel = false;
                }
                else
                {
                    sentences[i - 1].isHideBagPanel = true;
                }
            }
            else if (sentences[i - 1].functionOpenState == lockAllFunctionNum)
            {
                sentences[i - 1].isHideBagPanel = true;
                hideCount++;
            }
            else
            {
                sentences[i - 1].isHideBagPanel = false;
                normalBlankCount++;
            }
        }
        Debug.Log("procount =" + proCount);
        Debug.Log("hidecount =" + hideCount);
        Debug.Log("normalBlankCount =" + normalBlankCount);
    }
    /// <summary>
    /// Flags the sentence just before each knot end, but only when both lie in the same large part;
    /// a single-sentence large part gets no flag. GetFirstMissionId stops on this flag.
    /// </summary>
    private static void MarkBeforeEndOfKnot()
    {
        for (int i = 2; i <= sentences.Count; i++)
        {
            if (sentences[i - 1].isEndOfKnot == true)
            {
                if (sentences[i - 1].largePartId == sentences[i - 2].largePartId)
                {
                    sentences[i - 2].isBeforeEndOfKnot = true;
                }
            }
        }
    }
    private static bool ExistPart(Vector2Int part)
    {
        return ExistPart(part.x, part.y);
    }
    /// <summary>
    /// True only when part1 names an existing large part and part2 an existing small part within
    /// it, both 1-based; a target of (0,0) always fails.
    /// </summary>
    private static bool ExistPart(int part1, int part2)
    {
        if (!(part1 > 0 && part1 <= partStartId.Count)) return false;
        if (!(part2 > 0 && part2 <= partStartId[part1 - 1].Count)) return false;
        return true;
    }
    /// <summary>
    /// On any bad index, GameSlot.readWrongStory is set and the stored first sentence of large part
    /// 2 is returned directly. Otherwise the result goes through the MapStorySentence constructor
    /// that takes a sentence.
    /// </summary>
    public static MapStorySentence GetSentence(int part1, int part2, int orderId)
    {
        int startId = 0;
        try
        {
            startId = partStartId[part1 - 1][part2 - 1];
            return new MapStorySentence(sentences[startId - 1 + orderId - 1]);
        }
        catch
        {

        }
        GameSlot.readWrongStory = true;
        // With fewer than two large parts this index also fails, and the exception leaves the
        // method.
        startId = partStartId[1][0];
        return sentences[startId - 1];
    }
    //if cannot find someone, return the first one.
    public static Vector3Int GetFirstMissionId(int part1, int part2, int orderId = 1)
    {
        // Walks forward from the given sentence, adding each passed sentence to history and
        // applying its bag changes. It stops at a choice, a mission or a sentence flagged
        // isBeforeEndOfKnot, and returns that stop as (part1, part2, order).
        int startId = 0;
        try
        {
            startId = partStartId[part1 - 1][part2 - 1];
            // The sentence index is always startId - 1 + orderId - 1. A jump replaces part1, part2
            // and startId together, so the index moves into the target part.
            while ((sentences[startId - 1 + orderId - 1].sentenceType != (int)SentenceType.choice) && (sentences[startId - 1 + orderId - 1].sentenceType != (int)SentenceType.mission) && (!(sentences[startId - 1 + orderId - 1].isBeforeEndOfKnot == true)))
            {
                GameSlot.AddHistorySentence(part1, sentences[startId - 1 + orderId - 1].speaker, GameSlot.ReplaceSentence(sentences[startId - 1 + orderId - 1].sentence));

                if (sentences[startId - 1 + orderId - 1].getOutItemIdList.Count > 0)
                {
                    // Only the first get-out group is applied; ids of 0 or less are skipped, and
                    // the level at the same position is passed along.
                    for (int j = 1; j <= sentences[startId - 1 + orderId - 1].getOutItemIdList[0].Count; j++)
                    {
                        int itemId = sentences[startId - 1 + orderId - 1].getOutItemIdList[0][j - 1];
                        if (itemId > 0)
                        {
                            GameSlot.dataBag.RemoveItemBySystem(itemId, sentences[startId - 1 + orderId - 1].getOutItemLvList[0][j - 1]);
                        }
                    }
                }
                if (sentences[startId - 1 + orderId - 1].putInItemIdList.Count > 0)
                {
                    for (int j = 1; j <= sentences[startId - 1 + orderId - 1].putInItemIdList[0].Count; j++)
                    {
                        int itemId = sentences[startId - 1 + orderId - 1].putInItemIdList[0][j - 1];
                        if (itemId > 0)
                        {
                            int getIdx = GameSlot.dataBag.AddItemBySystem(itemId, sentences[startId - 1 + orderId - 1].putInItemLvList[0][j - 1]);
                            // A returned index from 1 to 16 counts as placed. Any other result
                            // jumps to toPart[0] and stops processing this sentence's remaining
                            // put-in items.
                            if ((getIdx >= 1) && (getIdx <= 16))
                            {
                                continue;
                            }
                            else
                            {
                                part1 = sentences[startId - 1 + orderId - 1].toPart[0].x;
                                part2 = sentences[startId - 1 + orderId - 1].toPart[0].y;
                                startId = partStartId[part1 - 1][part2 - 1];
                                // orderId 0 plus the increment at the bottom lands on order 1 of
                                // the target part.
                                orderId = 0;
                                break;
                            }
                        }
                        else
                        {
                            // Non-positive ids are not items: -2 adds the paired value to BagExp,
                            // -3 adds it to BagEnergy, and any other value is ignored.
                            if (itemId == -2)
                            {
                                GameSlot.dataBag.BagExp += sentences[startId - 1 + orderId - 1].putInItemLvList[0][j - 1];
                            }
                            if (itemId == -3)
                            {
                                GameSlot.dataBag.BagEnergy += sentences[startId - 1 + orderId - 1].putInItemLvList[0][j - 1];
                            }
                        }
                    }
                }
                // After a put-in jump orderId is 0 and the sentence was left, so its cases are not
                // checked.
                if (orderId > 0 && sentences[startId - 1 + orderId - 1].caseItemIdList.Count > 0)
                {
                    // A positive result takes toPart[0], otherwise toPart[1].
                    if (GameSlot.dataBag.HasItemGroupByOr(sentences[startId - 1 + orderId - 1].caseItemIdList, sentences[startId - 1 + orderId - 1].caseItemLvList) > 0)
                    {
                        part1 = sentences[startId - 1 + orderId - 1].toPart[0].x;
                        part2 = sentences[startId - 1 + orderId - 1].toPart[0].y;
                        startId = partStartId[part1 - 1][part2 - 1];
                        orderId = 0;
                    }
                    else
                    {
                        part1 = sentences[startId - 1 + orderId - 1].toPart[1].x;
                        part2 = sentences[startId - 1 + orderId - 1].toPart[1].y;
                        startId = partStartId[part1 - 1][part2 - 1];
                        orderId = 0;
                    }
                }
                orderId++;
            }
            // part1 and part2 may differ from the arguments if jumps were taken.
            return new Vector3Int(part1, part2, orderId);
        }
        catch
        {

        }
        // History and bag changes made before the failure remain. The returned position is order 1
        // of whatever part1 and part2 held at the failure, which may be a jump target.
        GameSlot.readWrongStory = true;
        startId = partStartId[1][0];
        return new Vector3Int(part1, part2, 1);
    }
    /// <summary>
    /// Counts a large part's sentences by scanning from its start until the large id changes, or to
    /// the end of the list. For example, a start of 5 with sentence 9 in another part gives 9 - 5 =
    /// 4. An unknown part id returns 1.
    /// </summary>
    public static int GetLargePartLength(int largePartId)
    {
        int res = 1;
        int startId = 1;
        try
        {
            startId = partStartId[largePartId - 1][0];
            bool isEnd = false;
            for (int i = startId; i <= sentences.Count; i++)
            {
                if (sentences[i - 1].largePartId != largePartId)
                {
                    res = i - startId;
                    isEnd = true;
                    break;
                }
            }
            if (!isEnd)
            {
                res = sentences.Count - startId + 1;
            }
        }
        catch
        {

        }
        return res;
    }
    /// <summary>
    /// Sums the lengths of loaded large parts whose ids appear in
    /// MapDataLib.mdTestSetting.openStoryKnotList; listed ids beyond partStartId.Count add nothing.
    /// </summary>
    public static int GetAllFreeLargePartLength()
    {
        int res = 0;
        for (int i = 1; i <= partStartId.Count; i++)
        {
            if (MapDataLib.mdTestSetting.openStoryKnotList.Contains(i))
            {
                res += GetLargePartLength(i);
            }
        }
        return res;
    }
}
