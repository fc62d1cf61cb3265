/// <summary>
/// Stage weather, as the story weather column numbers it; 0 is none.
/// </summary>
public enum AbyssSceneAttributeType
{
    hot = 1, cold = 2, stone = 3, water = 4
}
