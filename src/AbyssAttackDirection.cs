/// <summary>
/// Two values: HeroToMonster (0), the default, and MonsterToHero (1).
/// </summary>
public enum AbyssAttackDirection
{
    HeroToMonster, MonsterToHero
}
