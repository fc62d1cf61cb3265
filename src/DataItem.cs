using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// One item: in the bag at board position pId (1..16), in a fighter's equipment slot pId (1..5),
/// or a fighter's backpack item, buff or debuff. id 0 is an empty slot. exp is the progress inside
/// level lv; generateCD is the time a generating item has built up toward its next item. What the
/// item is comes from the item table and the attribute library of the map data.
/// </summary>
public class DataItem
{
    public int id;
    public int lv;
    public int exp;
    public int pId;
    public float generateCD;

    public DataItem(int id1, int lv1, int exp1, int pId1) : this(id1, lv1, exp1, pId1, 0)
    {
    }

    public DataItem(int id1, int lv1, int exp1, int pId1, float generateCD1)
    {
        id = id1;
        lv = lv1;
        exp = exp1;
        pId = pId1;
        generateCD = generateCD1;
    }

    public DataItem(DataItem di) : this(di.id, di.lv, di.exp, di.pId, di.generateCD)
    {
    }

    /// <summary>
    /// Reads DataStr back.
    /// </summary>
    public DataItem(string dataStr)
    {
        List<float> fields = MyStrFunc.GetSplitFloatByChar(dataStr, '#');
        id = Mathf.RoundToInt(fields[0]);
        lv = Mathf.RoundToInt(fields[1]);
        exp = Mathf.RoundToInt(fields[2]);
        pId = Mathf.RoundToInt(fields[3]);
        generateCD = fields[4];
    }

    /// <summary>
    /// "id#lv#exp#pId#generateCD": no ',' or '|', which separate items in the bag and fighter saves.
    /// </summary>
    public string DataStr
    {
        get { return id + "#" + lv + "#" + exp + "#" + pId + "#" + generateCD.ToString(CultureInfo.InvariantCulture); }
    }

    MapDataItem Data
    {
        get { return MapDataLib.mdItemLib.item[id - 1]; }
    }

    public string Name
    {
        get { return Data.name; }
    }

    public string NameWithLv
    {
        get { return SentenceBank.pack.sentences["lv_active_string"].ToString().Replace("n", lv.ToString()) + Name; }
    }

    public string Desc
    {
        get { return Data.desc; }
    }

    public List<AttributeType> AttriTypeList
    {
        get { return MapDataLib.mdAttriLib.GetAttriTypeList(id); }
    }

    public List<int> GetValueByAttribute(AttributeType type)
    {
        return MapDataLib.mdAttriLib.GetValueList(id, type, lv);
    }

    public int ExpMax
    {
        get { return MapDataLib.mdItemLib.GetExpNeedByLv(lv); }
    }

    /// <summary>
    /// Adds exp by the forge rule of the item table, rising as many levels as it fills; a negative
    /// value fades instead.
    /// </summary>
    public void Upgrade(int addExp)
    {
        if (addExp < 0)
        {
            Fade(-addExp);
        }
        else if (addExp > 0)
        {
            SetLvAndExp(MapDataLib.mdItemLib.GetNewItemData(lv, exp, addExp, MapDataItemLib.MaxItemLv));
        }
    }

    /// <summary>
    /// Removes exp by the dissolve rule of the item table, dropping levels down to 0.
    /// </summary>
    public void Fade(int fadeExp)
    {
        if (fadeExp > 0)
        {
            SetLvAndExp(MapDataLib.mdItemLib.GetNewItemData(lv, exp, -fadeExp, MapDataItemLib.MaxItemLv));
        }
    }

    void SetLvAndExp(ItemNewData newData)
    {
        lv = newData.level;
        exp = newData.progress;
    }

    public void FadeLevel(int levels)
    {
        lv = Mathf.Max(0, lv - levels);
    }

    /// <summary>
    /// An arrow bag loses arrowFade levels a shot, so it holds lv / arrowFade shots, rounded up.
    /// </summary>
    public int ArrowCount
    {
        get
        {
            if (id <= 0 || !Data.IsArrowBag)
            {
                return 0;
            }
            return Mathf.CeilToInt((float)lv / Data.arrowFade);
        }
    }

    public void UseArrow()
    {
        FadeLevel(Data.arrowFade);
    }

    public float MaxGenerateCD
    {
        get { return Data.generateCD; }
    }

    public float GeneratePct
    {
        get { return Mathf.Min(1, generateCD / MaxGenerateCD); }
    }

    public bool CanForge
    {
        get { return Data.canForge; }
    }

    public int CurrentMaxLevel
    {
        get { return GameSlot.dataBag.NormalItemMaxLevel; }
    }

    /// <summary>
    /// 1-based equipment slot whose id list in the item table holds this item, 0 for none.
    /// </summary>
    public int EquipTypeInt
    {
        get { return GetRangeListPosition(MapDataLib.mdItemLib.equipIdRangeList); }
    }

    /// <summary>
    /// 1-based weapon type whose id list holds this item, 0 for none.
    /// </summary>
    public int WeaponTypeInt
    {
        get { return GetRangeListPosition(MapDataLib.mdItemLib.weaponIdRangeList); }
    }

    int GetRangeListPosition(List<List<int>> rangeList)
    {
        for (int i = 1; i <= rangeList.Count; i++)
        {
            if (rangeList[i - 1].Contains(id))
            {
                return i;
            }
        }
        return 0;
    }

    public bool IsFood
    {
        get { return Data.isFood; }
    }

    public bool IsFoodOrPotion
    {
        get { return Data.isFood || Data.isPotion; }
    }

    public bool IsThrowItem
    {
        get { return Data.IsThrowItem; }
    }

    public bool IsStoneItem
    {
        get { return Data.isStone; }
    }

    public bool IsLittleItem
    {
        get { return Data.isLittle; }
    }

    /// <summary>
    /// 1 for an item that makes items on its own (it has a generate time), else 0.
    /// </summary>
    public int IsLive
    {
        get { return MaxGenerateCD > 0 ? 1 : 0; }
    }

    public int Price
    {
        get { return Data.price * Mathf.Max(1, lv); }
    }

    public int SellPrice
    {
        get { return Price / 2; }
    }

    public int ThrowLevel
    {
        get { return Data.throwLevel; }
    }
}
