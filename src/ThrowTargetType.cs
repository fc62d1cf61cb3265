/// <summary>
/// Three values numbered 0 to 2; none, the default, comes first.
/// </summary>
public enum ThrowTargetType
{
    none, enemy, self
}
