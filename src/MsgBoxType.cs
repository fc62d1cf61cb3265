/// <summary>
/// Two values: boolean (0), the default, and chooseList (1).
/// </summary>
public enum MsgBoxType
{
    boolean, chooseList
}
