/// <summary>
/// Three values numbered 0 to 2; self, the default, comes first.
/// </summary>
public enum ThrowItemFromType
{
    self, bag, enemy
}
