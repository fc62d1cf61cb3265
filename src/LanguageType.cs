/// <summary>
/// The name is the prefix of the data files in StreamingAssets.
/// </summary>
public enum LanguageType
{
    chinese
}
