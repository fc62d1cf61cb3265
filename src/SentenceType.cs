/// <summary>
/// Story sheet column 2.
/// </summary>
public enum SentenceType
{
    speak = 1, choice = 2, story = 3, mission = 4, confirmToStart = 5
}
