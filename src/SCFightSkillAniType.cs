/// <summary>
/// 1-based index into COPanelList.SCFightBulletPrefab.
/// </summary>
public enum SCFightSkillAniType
{
    white_bullet_little = 1
}
