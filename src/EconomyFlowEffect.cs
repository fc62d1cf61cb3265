/*
 * Plain data record for one flow effect: a start point, two successive targets and a tint. The
 * default constructor sends the second target 500 units below the origin and picks a light color,
 * and the copy constructor duplicates all four fields.
 */
using UnityEngine;

public class EconomyFlowEffect
{
    public Vector3 startPosition;
    public Vector3 targetPosition1;
    public Vector3 targetPosition2;
    public Color color;

    public EconomyFlowEffect()
    {
        startPosition = Vector3.zero;
        targetPosition1 = Vector3.zero;
        targetPosition2 = new Vector3(0, -500, 0);
        // Each channel is drawn separately from 0.8 to 1.0, so the tint is always pale but can
        // lean slightly toward any hue.
        color = new Color(Random.Range(0.8f, 1.0f), Random.Range(0.8f, 1.0f), Random.Range(0.8f, 1.0f));
    }

    public EconomyFlowEffect(Vector3 newStartPosition, Vector3 newTargetPosition1, Vector3 newTargetPosition2, Color color1)
    {
        startPosition = newStartPosition;
        targetPosition1 = newTargetPosition1;
        targetPosition2 = newTargetPosition2;
        color = color1;
    }

    public EconomyFlowEffect(EconomyFlowEffect efe)
    {
        startPosition = efe.startPosition;
        targetPosition1 = efe.targetPosition1;
        targetPosition2 = efe.targetPosition2;
        color = efe.color;
    }

}
