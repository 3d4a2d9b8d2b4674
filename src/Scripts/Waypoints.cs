/*
 * Collects this object's direct children as the path, in hierarchy order, during Awake so the
 * array is filled before WaveSpawner.Start reads it.
 */
using UnityEngine;

public class Waypoints : MonoBehaviour
{
    public Transform[] waypoints;

    private void Awake()
    {
        waypoints = new Transform[transform.childCount];

        for(int i = 0; i < waypoints.Length; i++)
        {
            waypoints[i] = transform.GetChild(i);
        }
    }
}
