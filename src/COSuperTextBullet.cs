/*
 * Turns queued text-bullet requests from the shared static SuperTextBullet.superTextBulletList
 * into on-screen Text objects, handling at most one request per frame from the head of the queue.
 * A request with a non-empty party is held while any entry in superBulletPartyCD has the same
 * party; otherwise a new entry is registered for it before it is spawned. The spawned
 * SuperTextBulletUnit receives the request's colour, type, start position and measured width
 * before its animation starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class COSuperTextBullet : MonoBehaviour
{
    [SerializeField]
    private GameObject STBPrefab;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        CheckNewBullets();
    }

    private void CheckNewBullets()
    {
        if (SuperTextBullet.superTextBulletList.Count > 0)
        {
            GameObject temp_obj;
            Text temp_text;
            //prevent duplication
            if (SuperTextBullet.superTextBulletList[0].party != "")
            {
                // Returning leaves the request at the head, so it and every request behind it wait
                // until the matching cooldown entry leaves the list.
                for (int i = 1; i <= SuperTextBullet.superBulletPartyCD.Count; i++)
                {
                    if (SuperTextBullet.superTextBulletList[0].party == SuperTextBullet.superBulletPartyCD[i - 1].party)
                    {
                        return;
                    }
                }
                // The cooldown entry is built from the request's party and collision values.
                SuperTextBullet.superBulletPartyCD.Add(new SuperTextBulletPartyCD(SuperTextBullet.superTextBulletList[0].party, SuperTextBullet.superTextBulletList[0].collision));
            }
            // The bullet is created as a child of this object, so the request position is applied
            // in local space.
            temp_obj=Instantiate(STBPrefab, this.transform);
            temp_obj.transform.localPosition = SuperTextBullet.superTextBulletList[0].position;
            temp_text = temp_obj.GetComponent<Text>();
            temp_text.color = SuperTextBullet.superTextBulletList[0].color;
            temp_text.text = SuperTextBullet.superTextBulletList[0].text;
            temp_text.fontSize = SuperTextBullet.superTextBulletList[0].size;
            SuperTextBulletUnit temp_unit = temp_obj.GetComponent<SuperTextBulletUnit>();
            temp_unit.basicColor = SuperTextBullet.superTextBulletList[0].color;
            temp_unit.bType = SuperTextBullet.superTextBulletList[0].bType;
            temp_unit.startPosition = SuperTextBullet.superTextBulletList[0].position;
            // preferredWidth is read after the text and font size are set, so it reflects both
            // values, and it is rounded up to an int.
            temp_unit.width = Mathf.CeilToInt(temp_text.preferredWidth);
            temp_unit.StartAnimation();
            // The request is dequeued only after its bullet is fully set up.
            SuperTextBullet.superTextBulletList.RemoveAt(0);
        }
    }
}
