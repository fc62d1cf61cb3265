/*
 * A burst effect that grows and fades an image until it passes scale 5 and alpha 0.02, then
 * destroys itself. Start overwrites targetScale and targetColor, so values set beforehand do not
 * survive. Intensity above 1 adds one full spin per second, and intensity below 0.99 shrinks the
 * base size to 128·intensity, for example 64×64 at 0.5.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemPanelEffectUnit : MonoBehaviour
{
    public Image img;
    public Vector3 targetScale;
    public Color targetColor;
    public float intensity = 1.0f;

    public float scaleSpeed = 20.0f;
    public float colorSpeed = 1.0f;

    bool animationStart = false;
    float t = 0.0f;


    // Start is called before the first frame update
    void Start()
    {
        img = GetComponent<Image>();
        targetScale = new Vector3(5.0f, 5.0f, 1);
        targetColor = new Color(1, 1, 1, 0.02f);
    }

    // Update is called once per frame
    void Update()
    {
        CheckAnimation();
    }

    void CheckAnimation()
    {
        if(animationStart == true)
        {
            t += Time.deltaTime;
            // Scale grows linearly by scaleSpeed per second; at the default 20, going from 1 to 5
            // takes 0.2 s.
            transform.localScale = new Vector3(transform.localScale.x + scaleSpeed * Time.deltaTime, transform.localScale.y + scaleSpeed * Time.deltaTime, 1);

            if(intensity > 1)
            {
                transform.localRotation = Quaternion.Euler(0,0, t * 360);
            }
            
            img.color = new Color(img.color.r, img.color.g, img.color.b, img.color.a - colorSpeed * Time.deltaTime);

            // Both limits must be met. With starting alpha 1 and colorSpeed 1, the fade to 0.02
            // takes 0.98 s and sets the lifetime.
            if(transform.localScale.x >= targetScale.x && img.color.a <= targetColor.a)
            {
                Destroy(gameObject);
            }
        }
    }

    public void StartAnimation()
    {
        t = 0.0f;
        if(intensity < 0.99f)
        {
            GetComponent<RectTransform>().sizeDelta = new Vector2(128 * intensity, 128 * intensity);
        }

        animationStart = true;
    }
}
