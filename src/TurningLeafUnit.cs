using UnityEngine;

/// <summary>
/// One leaf of the transition curtain. It spins while it travels from where it was placed by
/// offset in 3/speed seconds (speed 3 takes the one second of a screen slide): moveToRight goes
/// straight, swirlOutside turns around its start on the way out. Then it destroys itself.
/// </summary>
public class TurningLeafUnit : MonoBehaviour
{
    int startAngle;
    Vector3 startPosition;
    Vector3 offset;
    float duration;
    LeafTurningType turningType;

    bool animationStart = false;
    float t = 0.0f;

    void Update()
    {
        if (animationStart == true)
        {
            t += Time.deltaTime;
            float k = Mathf.Min(1, t / duration);
            transform.localRotation = Quaternion.Euler(0, 0, startAngle + t * 360);
            if (turningType == LeafTurningType.moveToRight)
            {
                transform.localPosition = startPosition + offset * k;
            }
            else
            {
                float angle = startAngle * Mathf.PI / 180 + k * Mathf.PI;
                transform.localPosition = startPosition + new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0) * offset.x * k;
            }
            if (t >= duration)
            {
                Destroy(gameObject);
            }
        }
    }

    public void startLeaf(int angle, Vector3 offset1, int speed, LeafTurningType type)
    {
        startAngle = angle;
        startPosition = transform.localPosition;
        offset = offset1;
        duration = 3f / speed;
        turningType = type;
        t = 0.0f;
        animationStart = true;
    }
}
