/// <summary>
/// Equipment slot 1..5.
/// </summary>
public enum EquipType
{
    hand = 1
}
