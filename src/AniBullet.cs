/*
 * Holds a bullet's attack value, side, pixel size, collision radius and velocity; Init copies them
 * in, and Start and Update do nothing.
 */
using UnityEngine;
using UnityEngine.UI;


public class AniBullet : MonoBehaviour
{
    public int atk, party;
    public int width, height;
    public int radius;
    public Vector3 speed;


    public void Init(int atk1, int party1, Vector2 sizeDelta, Vector3 speed1)
    {
        atk = atk1;
        party = party1;
        width = Mathf.RoundToInt(sizeDelta.x);
        height = Mathf.RoundToInt(sizeDelta.y);
        // The radius is a quarter of width plus height, which is the mean of the two half-sizes:
        // 40 by 20 gives 15.
        radius = Mathf.RoundToInt((sizeDelta.x + sizeDelta.y)*0.25f);
        speed = speed1;
    }

    void Start()
    {
        
    }

    void Update()
    {

    }

}
