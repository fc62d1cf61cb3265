/*
 * Spawns a celebratory burst of effect objects as children of this object: ten in Start, then one
 * more every 0.2 seconds from Update. Each effect gets a random prefab out of the first two, a
 * random position and pastel tint, and a random intensity, and its own ItemPanelEffectUnit then
 * animates it.
 */
using UnityEngine;
using UnityEngine.UI;

public class COBGCongratulation : MonoBehaviour
{
    // Start is called before the first frame update
    [SerializeField]
    private GameObject[] effectPrefab = new GameObject[2];
    private float t;
    void Start()
    {
        t = 0f;
        for(int i = 1; i <= 10; i++)
        {
            CreateNewEffects();
        }
    }

    // Update is called once per frame
    void Update()
    {
        CheckNewEffects();
    }

    private void CreateNewEffects()
    {
        GameObject new_obj;
        ItemPanelEffectUnit new_unit;
        // The integer Random.Range excludes its upper bound, so the index is 0 or 1 and only the
        // first two prefab slots are ever picked.
        new_obj= Instantiate(effectPrefab[Random.Range(0,2)], this.transform);
        new_obj.transform.localPosition = new Vector3(Random.Range(-200, 200), Random.Range(-350, 350), 0f);
        // Each RGB channel falls in 0.5–1.0, which keeps the tints light, and alpha is fixed at
        // 0.8.
        new_obj.GetComponent<Image>().color = new Color(Random.Range(0.5f, 1f), Random.Range(0.5f, 1f), Random.Range(0.5f, 1f), 0.8f);
        new_unit = new_obj.GetComponent<ItemPanelEffectUnit>();
        new_unit.StartAnimation();
        // The integer Range(1, 3) yields either 1 or 2.
        new_unit.intensity = Random.Range(1, 3);
    }

    private void CheckNewEffects()
    {
        t += Time.deltaTime;
        if (t > 0.2f)
        {
            // The timer is reset to zero rather than reduced by 0.2, so leftover time is dropped
            // and at most one effect spawns per frame.
            t = 0f;
            CreateNewEffects();
        }
    }
}
