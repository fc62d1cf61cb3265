/// <summary>
/// Story knot endingType; 0 is a knot that is no ending.
/// </summary>
public enum PlayerEnding
{
    normal = 1, egg = 2, big = 3, dreamPoint = 4, toBeContinue = 5
}
