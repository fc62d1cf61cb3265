/*
 * One particle effect request (type, intensity, position); defaults are a forge effect at
 * intensity 1 at the origin, and a copy constructor duplicates the fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemPanelEffect
{
	public ParticleEffectsType type;
	public float intensity;
	public Vector3 position;

	public ItemPanelEffect()
	{
		type = ParticleEffectsType.forge;
		intensity = 1.0f;
		position = new Vector3(0, 0, 0);
	}

	public ItemPanelEffect(ParticleEffectsType type1, float intensity1, Vector3 position1)
	{
		type = type1;
		intensity = intensity1;
		position = position1;
	}

	public ItemPanelEffect(ItemPanelEffect ipe)
	{
		type = ipe.type;
		intensity = ipe.intensity;
		position = ipe.position;
	}
}
