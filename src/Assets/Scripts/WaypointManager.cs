/*
 * Links every listed waypoint to this manager on Start and spawns one random power-up prefab at
 * each, parented to the waypoint. RespawnPowerUp is a coroutine, so it must be started with
 * StartCoroutine. It waits respawnDelay seconds, then refills the waypoint only if it is still
 * empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaypointManager : MonoBehaviour
{
    [Header("Power-up prefaby")]
    public List<GameObject> powerUpPrefabs;

    [Header("Waypointy")]
    public List<Waypoint> waypoints = new List<Waypoint>();

    [Header("Spawn Settings")]
    public float respawnDelay = 20f;

    void Start()
    {
        InitializeWaypoints();
    }

    void InitializeWaypoints()
    {
        foreach (Waypoint wp in waypoints)
        {
            wp.manager = this;
            SpawnRandomPowerUp(wp);
        }
    }

    public void SpawnRandomPowerUp(Waypoint wp)
    {
        // With no prefabs, waypoints stay empty.
        if (powerUpPrefabs.Count == 0) return;
        int index = Random.Range(0, powerUpPrefabs.Count);
        GameObject newItem = Instantiate(powerUpPrefabs[index], wp.transform.position, Quaternion.identity, wp.transform); 
        // Each prefab needs a WorldItem component, which gets the manager and waypoint through
        // Initialize.
        wp.currentItem = newItem.GetComponent<WorldItem>();
        wp.currentItem.Initialize(this, wp);
    }


    public IEnumerator RespawnPowerUp(Waypoint wp)
    {
        yield return new WaitForSeconds(respawnDelay);

        if (wp.currentItem == null)
        {
            SpawnRandomPowerUp(wp);
        }
    }
}
