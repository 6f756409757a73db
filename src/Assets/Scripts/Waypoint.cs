/*
 * Spawn point that holds its manager and its current item.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour
{
    [HideInInspector] public WaypointManager manager;

    [HideInInspector] public WorldItem currentItem;
}
