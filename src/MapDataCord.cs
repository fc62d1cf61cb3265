using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Positions of the knots on the ending tree, filled by COEndingTree when the scene starts.
/// </summary>
public class MapDataCord
{
    public static List<Vector3> knotsCord = new List<Vector3>();
}
