/*
 * Trigger volume that reports a Player entering it to its CheckpointManager, and switches its
 * listed renderers between the glow and disabled materials. The manager fills in index and manager
 * during its Start.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    [HideInInspector] public int index;              // order in manager's list
    [HideInInspector] public CheckpointManager manager;

    [Header("Visuals")]
    public Renderer[] meshParts;                     // assign child MeshRenderers (glow parts)
    private bool isActive;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            // Depends on manager having been set by CheckpointManager, which only happens for
            // checkpoints in its list.
            manager.PlayerReachedCheckpoint(this);
        }
    }

    public void SetGlowState(bool active, Material glowMat, Material disabledMat)
    {
        isActive = active;

        foreach (var rend in meshParts)
        {
            // Null entries in meshParts are skipped rather than throwing.
            if (rend == null) continue;
            rend.material = isActive ? glowMat : disabledMat;
        }
    }
}
