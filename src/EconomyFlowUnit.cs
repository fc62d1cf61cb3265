/*
 * Moves a spawned unit in two eased legs and then destroys it. Nothing happens until
 * StartAnimation is called. For the first 0.5 s it closes in on targetPosition1, until 1.5 s on
 * targetPosition2, and after that it removes its own GameObject.
 */
using UnityEngine;

public class EconomyFlowUnit : MonoBehaviour
{
    public Vector3 targetPosition1;
    public Vector3 targetPosition2;

    [SerializeField]
    float transSpeed1 = 8.0f;
    [SerializeField]
    float transSpeed2 = 3.0f;

    bool hasStartAnimation = false;
    float t = 0.0f;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(hasStartAnimation == true)
        {
            // t counts seconds since StartAnimation, so calling StartAnimation again restarts both
            // legs from the first.
            t += Time.deltaTime;
            if(t < 0.5f)
            {
                // Lerp by speed times deltaTime eases in: at 60 fps with speed 8 each frame covers
                // about 13% of the remaining gap, so the target is approached but not exactly
                // reached.
                transform.localPosition = Vector3.Lerp(transform.localPosition, targetPosition1, transSpeed1 * Time.deltaTime);
            }
            else if(t < 1.5f)
            {
                transform.localPosition = Vector3.Lerp(transform.localPosition, targetPosition2, transSpeed2 * Time.deltaTime);
            }
            else
            {
                Destroy(gameObject);
            }

        }
    }

    public void StartAnimation()
    {
        t = 0.0f;
        hasStartAnimation = true;
    }
}
