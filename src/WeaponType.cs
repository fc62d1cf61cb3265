/// <summary>
/// An item's weapon type is the 1-based position of its id list in weaponIdRangeStr (3 is the bow);
/// 0, an item in no list, is thrown.
/// </summary>
public enum WeaponType
{
    throwItem = 0
}
