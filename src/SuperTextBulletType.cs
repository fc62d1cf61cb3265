/// <summary>
/// Three values numbered 0 to 2; rise, the default, comes first.
/// </summary>
public enum SuperTextBulletType
{
    rise, drop, fly_by
}
