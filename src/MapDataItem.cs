using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One item of the item table, one line of comma-separated columns:
/// id,name,desc,picIds,numColor,barColor,isFood,isPotion,isStone,isLittle,canForge,throwLevel,price,generateCD
/// picIds holds one or two '#' separated 1-based picture ids, the colours are #RRGGBB, the flags 0
/// or 1, and generateCD the seconds a generating item takes to make its next item (0 for none).
/// throwPowerCoef and arrowFade come from the throwPower and arrowFade tables after loading.
/// </summary>
public class MapDataItem
{
    public int id;
    public string name;
    public string desc;
    public List<int> picIdList = new List<int>();
    public Texture2D pic;
    public Color numColor;
    public Color barColor;
    public bool isFood;
    public bool isPotion;
    public bool isStone;
    public bool isLittle;
    public bool canForge;
    public int throwLevel;
    public int price;
    public float generateCD;
    public float throwPowerCoef;
    public int arrowFade;

    string dataStr;

    public MapDataItem(string dataStr1)
    {
        dataStr = dataStr1;
        List<string> columns = MyStrFunc.GetSplitStrByCSVFormat(dataStr);
        id = int.Parse(columns[0]);
        name = columns[1];
        desc = columns[2];
        picIdList = MyStrFunc.GetSplitIntByChar(columns[3], '#');
        ColorUtility.TryParseHtmlString(columns[4], out numColor);
        ColorUtility.TryParseHtmlString(columns[5], out barColor);
        isFood = MyMathf.IntToBool(int.Parse(columns[6]));
        isPotion = MyMathf.IntToBool(int.Parse(columns[7]));
        isStone = MyMathf.IntToBool(int.Parse(columns[8]));
        isLittle = MyMathf.IntToBool(int.Parse(columns[9]));
        canForge = MyMathf.IntToBool(int.Parse(columns[10]));
        throwLevel = int.Parse(columns[11]);
        price = int.Parse(columns[12]);
        generateCD = float.Parse(columns[13]);
    }

    public bool IsThrowItem
    {
        get { return throwPowerCoef > 0; }
    }

    public bool IsArrowBag
    {
        get { return arrowFade > 0; }
    }

    public bool IsFood
    {
        get { return isFood; }
    }

    public string OutputStr
    {
        get { return dataStr; }
    }
}
