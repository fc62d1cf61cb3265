using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One floating text made by COSuperTextBullet. rise floats up and drop falls while they fade;
/// fly_by crosses the screen to the left. Each destroys itself when done.
/// </summary>
public class SuperTextBulletUnit : MonoBehaviour
{
    public Color basicColor;
    public SuperTextBulletType bType;
    public Vector3 startPosition;
    public int width;

    const float fadeTime = 1.5f;
    const float flySpeed = 400f;

    Text text;
    bool animationStart = false;
    float t = 0.0f;

    void Update()
    {
        if (animationStart == true)
        {
            t += Time.deltaTime;
            if (bType == SuperTextBulletType.fly_by)
            {
                transform.localPosition = startPosition + new Vector3(-flySpeed * t, 0, 0);
                // Gone once its right end has passed the left edge of the 540-wide screen.
                if (transform.localPosition.x + width < -270)
                {
                    Destroy(gameObject);
                }
            }
            else
            {
                float direction = bType == SuperTextBulletType.rise ? 1 : -1;
                transform.localPosition = startPosition + new Vector3(0, direction * 60 * t / fadeTime, 0);
                text.color = new Color(basicColor.r, basicColor.g, basicColor.b, basicColor.a * (1 - t / fadeTime));
                if (t >= fadeTime)
                {
                    Destroy(gameObject);
                }
            }
        }
    }

    public void StartAnimation()
    {
        t = 0.0f;
        text = GetComponent<Text>();
        transform.localPosition = startPosition;
        animationStart = true;
    }
}
