/// <summary>
/// Two values: drop (0), the default, and steal (1).
/// </summary>
public enum DropItemType
{
    drop, steal
}
