/// <summary>
/// One value only, none (0), which MapDataAbyssHero.specialSkill keeps.
/// </summary>
public enum HeroSpecialSkill
{
    none
}
