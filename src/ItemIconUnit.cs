/*
 * Shows one bag slot: the item picture, its level number, an experience bar and, for some items, a
 * generation bar. The slot at positionId asks parentBag which item it holds. The Update*ItemId
 * methods compare that with the cached itemId and start a string-named coroutine to add, swap or
 * remove the picture. When an animation finishes, or when nothing changes, ChangeValue refreshes
 * the level text and sets a flag. The next Update turns that flag into one eased bar animation.
 * The system in and out animations slide the icon toward or away from a point above the grid and
 * then clear this slot's moving flag in GameSlot.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections;

public class ItemIconUnit : MonoBehaviour
{
    public DataBag parentBag;

    [SerializeField]
    GameObject itemIcon;
    Image itemIconImage;
    [SerializeField]
    GameObject progressBar;
    Image progressBarImage;
    [SerializeField]
    GameObject lvStr;
    [SerializeField]
    GameObject generateProgressBar;
    Text lvStrText;

    /// <summary>
    /// 1-based slot index; it is turned into an item order through parentBag, where 0 means the
    /// slot is empty.
    /// </summary>
    int positionId = 0;
    int itemId = 0;
    int progress = 0;
    int lv = 0;

    Vector3 bagExitPosition;
    bool isIconAnimationStart = false;
    bool isProgressAnimationStart = false;

    public void InitPositionId(int newPositionId)
    {
        positionId = newPositionId;
        int rowNum = Mathf.CeilToInt(positionId / 4.0f);
        // Four slots per row. For example, position 5 gives ceil(1.25) = 2 and an exit point at y
        // = 240, while position 4 gives row 1 and y = 120.
        bagExitPosition = new Vector3(0, 120 * rowNum, 0);
    }

    void Start()
    {
        itemIconImage = itemIcon.GetComponent<Image>();
        progressBarImage = progressBar.GetComponent<Image>();
        lvStrText = lvStr.GetComponent<Text>();
        // Icons start shrunk to nothing and only appear through an add or swap animation or
        // UnmoveUpdateItemId.
        itemIcon.transform.localScale = new Vector3(0, 0, 1);
    }

    void Update()
    {
        CheckProgressChange();
        UpdateGenerateBar();
    }

    void UpdateGenerateBar()
    {
        // The generation bar is updated only in the playing scene states. In any other state it
        // keeps whatever scale it had.
        if ((GameStatus.CurrentSceneState == SceneState.playing || GameStatus.CurrentSceneState == SceneState.playing_infopanel))
        {
            if (itemId > 0)
            {
                int itemOrderId = parentBag.GetItemOrderId(positionId);
                if (itemOrderId > 0)
                {
                    // Only item ids 7 and 8 show generation progress, as the item's GeneratePct
                    // used directly for the bar width. Every other item hides the bar.
                    if (itemId == 7 || itemId == 8)
                    {

                        generateProgressBar.transform.localScale = new Vector3(parentBag.item[itemOrderId - 1].GeneratePct, 1.0f, 1.0f);
                    }
                    else
                    {
                        generateProgressBar.transform.localScale = Vector3.zero;
                    }
                }
                else
                {
                    generateProgressBar.transform.localScale = Vector3.zero;
                }

            }
            else
            {
                generateProgressBar.transform.localScale = Vector3.zero;
            }

        }
    }


    void CheckProgressChange()
    {
        if (isProgressAnimationStart == true)
        {
            // The flag is cleared first, so several ChangeProgress calls in one frame start only
            // one animation.
            isProgressAnimationStart = false;

            // The coroutine is stopped and started by its string name, because StopCoroutine with
            // a string only stops coroutines that were started the same way. This keeps two lerps
            // from fighting over the bar.
            StopCoroutine("ChangeProgressBarCR");
            StartCoroutine("ChangeProgressBarCR");
        }
        

    }

    IEnumerator ChangeProgressBarCR()
    {
        int lvUpExpNeed = 0;
        float barScaleX = 0;
        // Level 0 keeps the target at 0, so an empty slot's bar shrinks away.
        if (lv > 0)
        {
            lvUpExpNeed = MapDataLib.mdItemLib.GetExpNeedByLv(lv);
            barScaleX = progress * 1.0f / lvUpExpNeed;
        }

        // Runs until the bar is within 0.01 of the target. The factor min(1, 10·deltaTime) eases
        // the last part, about 17% of the gap per frame at 60 fps.
        while (Mathf.Abs(barScaleX - progressBar.transform.localScale.x) > 0.01f)
        {
            progressBar.transform.localScale = Vector3.Lerp(progressBar.transform.localScale, new Vector3(barScaleX, 1.0f, 1.0f), Mathf.Min(1.0f, 10.0f * Time.deltaTime));
            yield return 0;
        }
    }

    public void ForceUpdateItemId(float timeScale = 1.0f)
    {
        int itemOrderId = parentBag.GetItemOrderId(positionId);
        int newItemId;
        // GetItemOrderId returns 0 for an empty slot and a 1-based index into parentBag.item
        // otherwise.
        if (itemOrderId == 0)
        {
            newItemId = 0;
        }
        else
        {
            newItemId = parentBag.item[itemOrderId - 1].id;
        }

        // An empty slot is hidden at once. Otherwise the grow-in animation is replayed even when
        // the item is unchanged.
        if (newItemId == 0)
        {
            itemId = 0;
            StopCoroutine("changeItem");
            itemIcon.transform.localScale = new Vector3(0, 0, 1);
            ChangeValue(0, 0);
        }

        else
        {
            itemId = newItemId;

            StopCoroutine("addItem");
            StartCoroutine("addItem", timeScale);
        }
    }

    public void UnmoveUpdateItemId()
    {
        int itemOrderId = parentBag.GetItemOrderId(positionId);
        int newItemId;
        if (itemOrderId == 0)
        {
            newItemId = 0;
        }
        else
        {
            newItemId = parentBag.item[itemOrderId - 1].id;
        }

        // Applies the current item without any animation. The level text and bar are reset to zero
        // in both branches.
        if (newItemId == 0)
        {
            itemId = 0;
            itemIcon.transform.localScale = Vector3.zero;
            ChangeValue(0, 0);
        }

        else
        {
            itemId = newItemId;

            itemIcon.transform.localScale = Vector3.one;
            itemIconImage.sprite = null;
            itemIconImage.sprite = Sprite.Create(MapDataLib.mdItemLib.item[itemId - 1].pic, new Rect(0.0f, 0.0f, 112, 112), new Vector2(0.5f, 0.5f));

            ChangeValue(0, 0);
        }
    }

    public void UpdateItemId(float timeScale = 0.5f)
    {
        int itemOrderId = parentBag.GetItemOrderId(positionId);
        int newItemId;
        if (itemOrderId == 0)
        {
            newItemId = 0;
        }
        else
        {
            newItemId = parentBag.item[itemOrderId - 1].id;
        }

        // The four cases: the slot became empty (shrink), it was empty (grow), it holds a
        // different item (shrink, swap, grow), or it holds the same item (only the level and bar
        // refresh).
        if (newItemId == 0)
        {
            itemId = 0;
            // A swap still running would look up the new item's picture with id 0.
            StopCoroutine("changeItem");
            StopCoroutine("removeItem");
            StartCoroutine("removeItem", timeScale);
        }
        else if (itemId == 0)
        {
            itemId = newItemId;
            StopCoroutine("addItem");
            StartCoroutine("addItem", timeScale);
        }
        else if (itemId != newItemId)
        {
            itemId = newItemId;
            StopCoroutine("changeItem");
            StartCoroutine("changeItem", timeScale);
        }
        else
        {
            ChangeValue();
        }
    }

    IEnumerator changeItem(float timeScale = 1.0f)
    {
        // Scale goes as t·2/timeScale, so it starts at 1 and reaches 0 after 0.5·timeScale
        // seconds. For example, with timeScale 0.5 each half lasts 0.25 s and the whole swap 0.5
        // s.
        for (float t = 0.5f * timeScale; t >= 0; t -= Time.deltaTime)
        {
            itemIcon.transform.localScale = new Vector3(t * 2 / timeScale, t * 2 / timeScale, 1);
            yield return 0;
        }
        itemIcon.transform.localScale = new Vector3(0, 0, 1);

        itemIconImage.sprite = null;
        // The picture is chosen by itemId when the shrink ends, so a newer id set during the
        // shrink is the one shown. The sprite is the 112×112 region at the texture's lower-left
        // corner.
        itemIconImage.sprite = Sprite.Create(MapDataLib.mdItemLib.item[itemId - 1].pic, new Rect(0.0f, 0.0f, 112, 112), new Vector2(0.5f, 0.5f));

        for (float t = 0; t <= 0.5f * timeScale; t += Time.deltaTime)
        {
            itemIcon.transform.localScale = new Vector3(t * 2 / timeScale, t * 2 / timeScale, 1);
            yield return 0;
        }
        itemIcon.transform.localScale = new Vector3(1, 1, 1);

        // The level and bar only update after the new picture is fully shown.
        ChangeValue();
    }

    IEnumerator addItem(float timeScale = 1.0f)
    {
        // The picture is set while the icon is at zero scale, so the grow-in never shows the old
        // sprite.
        itemIcon.transform.localScale = new Vector3(0, 0, 1);
        itemIconImage.sprite = null;
        itemIconImage.sprite = Sprite.Create(MapDataLib.mdItemLib.item[itemId - 1].pic, new Rect(0.0f, 0.0f, 112, 112), new Vector2(0.5f, 0.5f));

        for (float t = 0; t <= 0.5f * timeScale; t += Time.deltaTime)
        {
            itemIcon.transform.localScale = new Vector3(t * 2 / timeScale, t * 2 / timeScale, 1);
            yield return 0;
        }
        itemIcon.transform.localScale = new Vector3(1, 1, 1);

        ChangeValue();
    }

    IEnumerator removeItem(float timeScale = 1.0f)
    {
        for (float t = 0.5f * timeScale; t >= 0; t -= Time.deltaTime)
        {
            itemIcon.transform.localScale = new Vector3(t * 2 / timeScale, t * 2 / timeScale, 1);
            yield return 0;
        }
        itemIcon.transform.localScale = new Vector3(0, 0, 1);

        // Once the icon has vanished, the level text is cleared and the bar target drops to zero.
        ChangeValue(0, 0);
    }

    public void ChangeValue()
    {
        int itemOrderId = parentBag.GetItemOrderId(positionId);
        if (itemOrderId == 0)
        {
            // An empty slot leaves the level text and bar unchanged.
            return;
        }
        int newlv = parentBag.item[itemOrderId - 1].lv;
        int newProgress = parentBag.item[itemOrderId - 1].exp;

        ChangeValue(newlv, newProgress);
    }

    /// <summary>
    /// Reads the level and exp from the item at another position pId. ChangeLevel and
    /// ChangeProgress still take their colors from this unit's own slot.
    /// </summary>
    public void ChangeValue(int pId)
    {
        int itemOrderId = parentBag.GetItemOrderId(pId);
        if (itemOrderId == 0)
        {
            return;
        }
        int newlv = parentBag.item[itemOrderId - 1].lv;
        int newProgress = parentBag.item[itemOrderId - 1].exp;

        ChangeValue(newlv, newProgress);
    }

    public void ChangeValue(int newLv, int newProgress)
    {
        ChangeLevel(newLv);
        ChangeProgress(newProgress);
    }

    public void ChangeLevel(int newLv)
    {
        lv = newLv;

        if (lv == 0)
        {
            // Level 0 shows no number at all rather than "0".
            lvStrText.text = "";
        }
        else
        {
            int tempItemId = 0;
            int itemOrderId = parentBag.GetItemOrderId(positionId);
            if (itemOrderId > 0)
            {
                tempItemId = parentBag.item[itemOrderId - 1].id;
                // The number color comes from the item definition. If the slot is empty, the
                // previous color stays.
                lvStrText.color = MapDataLib.mdItemLib.item[tempItemId - 1].numColor;
            }


            lvStrText.text = lv.ToString();
        }

    }

    public void ChangeProgress(int newProgress)
    {
        progress = newProgress;

        int tempItemId = 0;
        int itemOrderId = parentBag.GetItemOrderId(positionId);
        if (itemOrderId > 0)
        {
            tempItemId = parentBag.item[itemOrderId - 1].id;
            progressBarImage.color = MapDataLib.mdItemLib.item[tempItemId - 1].barColor;
        }

        // Only raises the flag. The bar animation itself starts in the next Update via
        // CheckProgressChange.
        isProgressAnimationStart = true;
    }
    public void StartSystemItemOutAnimation()
    {
        StartCoroutine("StartSystemItemOutAnimationCR");
    }

    IEnumerator StartSystemItemOutAnimationCR()
    {
        // For one second the icon eases toward the exit point above the grid. It then snaps back
        // to its slot origin and clears this slot's moving flag at index positionId - 1.
        for (float t = 0; t <= 1.0f; t += Time.deltaTime)
        {
            itemIcon.transform.localPosition = Vector3.Lerp(itemIcon.transform.localPosition, bagExitPosition, Mathf.Min(1.0f, 10.0f * Time.deltaTime));
            yield return 0;
        }
        itemIcon.transform.localPosition = Vector3.zero;
        GameSlot.itemIconIsMoving[positionId - 1] = false;

    }
    public void StartSystemItemInAnimation()
    {
        StartCoroutine("StartSystemItemInAnimationCR");
    }

    IEnumerator StartSystemItemInAnimationCR()
    {
        // Starts at the exit point and eases home for one second before snapping exactly to zero.
        itemIcon.transform.localPosition = bagExitPosition;
        for (float t = 0; t <= 1.0f; t += Time.deltaTime)
        {
            itemIcon.transform.localPosition = Vector3.Lerp(itemIcon.transform.localPosition, Vector3.zero, Mathf.Min(1.0f, 10.0f * Time.deltaTime));
            yield return 0;
        }
        itemIcon.transform.localPosition = Vector3.zero;
        GameSlot.itemIconIsMoving[positionId - 1] = false;

    }
}
