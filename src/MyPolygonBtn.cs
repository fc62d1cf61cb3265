/*
 * While the info panel is open, a left-button release inside this object's polygon collider queues
 * systemOrderId through GameSlot.AddSystemOrderFunction. Releases outside only log a message.
 */
using UnityEngine;

public class MyPolygonBtn : MonoBehaviour
{
    PolygonCollider2D PC2D;

    public int systemOrderId;


    void Start()
    {
        PC2D = GetComponent<PolygonCollider2D>();
    }

    void Update()
    {

        if (GameStatus.CurrentSceneState == SceneState.playing_infopanel && Input.GetMouseButtonUp(0))
        {
            if (GetComponent<PolygonCollider2D>().OverlapPoint(Input.mousePosition))
            {
                Debug.Log("click on");
                GameSlot.AddSystemOrderFunction(systemOrderId);
            }
            else
            {
                Debug.Log("click off");

            }
        }
    }
}
