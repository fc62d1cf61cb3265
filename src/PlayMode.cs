/// <summary>
/// The mode being played. The story mode is also read as main_story and as normal.
/// </summary>
public enum PlayMode
{
    story, abyss, abyss_setting,
    main_story = story,
    normal = story
}
