/// <summary>
/// Index into COItemPanelEffects.effectPrefab.
/// </summary>
public enum ParticleEffectsType
{
    forge = 0, dissolve = 1
}
