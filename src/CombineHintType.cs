/// <summary>
/// Fourth number of a combine rule; its name is a language pack key.
/// </summary>
public enum CombineHintType
{
    none = 0, combine = 1
}
