/*
 * Consumes the queued economy-flow requests in GameStatus one per frame: it spawns a flow object
 * at the request's start position and colour, hands it its two targets, starts its animation and
 * removes the request.
 */
using UnityEngine;
using UnityEngine.UI;

public class COEconomyFlowEffect : MonoBehaviour
{
    [SerializeField]
    private GameObject eFlowPrefab;

    void Start()
    {
        
    }


    void Update()
    {
        CheckNewFlow();
    }



    private void CheckNewFlow()
    {
        // Only the head of the queue is handled each frame, so a burst of requests spreads over
        // consecutive frames.
        if (GameStatus.economyFlowEffectList.Count > 0)
        {
            GameObject g = Instantiate(eFlowPrefab, transform);
            g.transform.localPosition = GameStatus.economyFlowEffectList[0].startPosition;
            g.GetComponent<Image>().color = GameStatus.economyFlowEffectList[0].color;

            EconomyFlowUnit ef = g.GetComponent<EconomyFlowUnit>();
            ef.targetPosition1 = GameStatus.economyFlowEffectList[0].targetPosition1;
            ef.targetPosition2 = GameStatus.economyFlowEffectList[0].targetPosition2;
            ef.StartAnimation();

            // The request is removed only after the object is set up, and later entries then move
            // up to the head.
            GameStatus.economyFlowEffectList.RemoveAt(0);
        }

    }
}
