/*
 * Builds and refreshes the 4×4 grid of item icons for a bag. Start computes cell centre positions
 * and instantiates 16 icon objects, each told its grid id. InitDataBoard then links every icon
 * unit to the DataBag. During play and the abyss shop states, each frame checks the bag's per-cell
 * change flags and refreshes only the changed icons.
 */
using UnityEngine;
using UnityEngine.UI;

public class COItemBoard : MonoBehaviour
{
    public DataBag dataBoard;

    [SerializeField]
    private GameObject bagCellBoardIconLayer;
    [SerializeField]
    private GameObject itemPrefab;

    private GameObject[] itemList = new GameObject[16];
    public ItemIconUnit[] itemIconUnitList = new ItemIconUnit[16];

    public Vector3[] cellCenterPosition = new Vector3[16];

    public void InitDataBoard(DataBag db)
    {
        dataBoard = db;
        // The icon units are created in Start, so this call relies on Start having already filled
        // itemIconUnitList.
        for (int i = 1; i <= 16; i++)
        {
            itemIconUnitList[i - 1].parentBag = db;
        }
    }

    private void Start()
    {
        for (int y = 1; y <= 4; y++)
        {
            for (int x = 1; x <= 4; x++)
            {
                // Columns land at x = -180, -60, 60, 180; rows land at y = 210, 90, -30, -150 from
                // top to bottom. The Vector2 gets z = 0 when stored.
                cellCenterPosition[(y - 1) * 4 + x - 1] = new Vector2(-180 + (x - 1) * 120, -150 + (4 - y) * 120);
            }
        }
        for (int gridId = 1; gridId <= 16; gridId++)
        {
            itemList[gridId - 1] = Instantiate(itemPrefab, bagCellBoardIconLayer.transform);
            // Grid ids run row by row from 1 to 16. For example, id 6 gives column 2 and row
            // ceil(6/4) = 2, so it is named "item2-2" and placed at (-60, 60).
            int ix = (gridId - 1) % 4 + 1;
            int iy = Mathf.CeilToInt(gridId / 4f);
            itemList[gridId - 1].name = "item" + iy + "-" + ix;
            itemList[gridId - 1].transform.localPosition = new Vector3(-300 + ix * 120, 300 - iy * 120, 0);
            itemIconUnitList[gridId - 1] = itemList[gridId - 1].GetComponent<ItemIconUnit>();
            itemIconUnitList[gridId - 1].InitPositionId(gridId);
        }
    }

    private void Update()
    {
        if (GameStatus.CurrentSceneState == SceneState.playing || GameStatus.CurrentSceneState == SceneState.playing_infopanel || GameStatus.CurrentSceneState == SceneState.abyss_shop_buy || GameStatus.CurrentSceneState == SceneState.abyss_shop_sell)
        {
            CheckBoardChanged();
        }
    }

    public void CheckBoardChanged()
    {
        CheckBoardItemChanged();
    }

    private void CheckBoardItemChanged()
    {
        for (int gridId = 1; gridId <= 16; gridId++)
        {
            // boardHasChanged works as a per-cell dirty flag. The icon is updated, then the flag
            // is cleared, so each change is redrawn once.
            if (dataBoard.boardHasChanged[gridId - 1])
            {
                itemIconUnitList[gridId - 1].UpdateItemId(0.5f);
                dataBoard.boardHasChanged[gridId - 1] = false;
            }
        }
    }

    public void UpdateItemCell()
    {
        for (int gridId = 1; gridId <= 16; gridId++)
        {
            // Refreshes all 16 cells regardless of the change flags, passing 1f instead of the
            // 0.5f used for flagged updates.
            itemIconUnitList[gridId - 1].ForceUpdateItemId(1f);
        }
    }
}
