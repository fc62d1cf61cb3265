/// <summary>
/// Two values: moveToRight (0), the default, and swirlOutside (1).
/// </summary>
public enum LeafTurningType
{
    moveToRight, swirlOutside
}
