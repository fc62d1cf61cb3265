/*
 * Turns queued item-panel effect requests in GameStatus.itemPanelEffectList into animated objects
 * under this transform. It handles one request per frame in first-in, first-out order, in every
 * scene state.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class COItemPanelEffects : MonoBehaviour
{
    [SerializeField]
    private GameObject[] effectPrefab = new GameObject[2];

    private void Start()
    {
    }

    private void Update()
    {
        CheckNewEffects();
    }

    private void CheckNewEffects()
    {
        if (GameStatus.itemPanelEffectList.Count > 0)
        {
            // The request's type, cast to int, picks the prefab, so it must be 0 or 1 for the
            // two-slot effectPrefab array.
            GameObject tmp = Instantiate(effectPrefab[(int)GameStatus.itemPanelEffectList[0].type], transform);
            tmp.transform.localPosition = GameStatus.itemPanelEffectList[0].position;
            tmp.GetComponent<Image>().color = new Color(UnityEngine.Random.Range(0.5f, 1), UnityEngine.Random.Range(0.5f, 1), UnityEngine.Random.Range(0.5f, 1), 0.8f);
            ItemPanelEffectUnit effectUnit = tmp.GetComponent<ItemPanelEffectUnit>();
            // The intensity is set before StartAnimation is called, so the animation starts with
            // the requested value.
            effectUnit.intensity = GameStatus.itemPanelEffectList[0].intensity;
            effectUnit.StartAnimation();
            // The request is removed only after its effect is spawned, and any further queued
            // requests wait for later frames.
            GameStatus.itemPanelEffectList.RemoveAt(0);
        }
    }
}
