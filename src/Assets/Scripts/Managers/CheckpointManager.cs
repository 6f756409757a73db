/*
 * Makes the player visit checkpoints in list order. Each Checkpoint trigger calls
 * PlayerReachedCheckpoint. Only the checkpoint at currentCheckpointIndex counts: it moves the
 * index on, adds 1 point and shifts the glow to the next checkpoint. After the last one, either a
 * new lap starts (index back to 0, 50 bonus points, Player.OnRunStep) or, with loopLaps off, the
 * run ends and every checkpoint goes dark. Hitting a later checkpoint flashes a warning, while
 * earlier checkpoints are ignored.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CheckpointManager : MonoBehaviour
{
    [Header("Setup")]
    public List<Checkpoint> checkpoints = new List<Checkpoint>();   // assign in Inspector

    public bool loopLaps = true; // can chose if only one time or multiple
    public float warningDuration = 1f; // how much seconds should it appear
    /// <summary>
    /// Becomes false when a non-looping run finishes, after which every checkpoint hit is ignored.
    /// </summary>
    private bool lapInProgress = true;
    [Header("Checkpoint Glow Settings")]
    public Material glowMaterial;                                      // assign bright material
    public Material disabledMaterial;                                  // assign dull material

    [Header("UI")]
    public TextMeshProUGUI checkpointCounterText;
    public TextMeshProUGUI checkpointWarningText;

    /// <summary>
    /// Index of the next checkpoint the player has to enter.
    /// </summary>
    private int currentCheckpointIndex = 0;

    void Start()
    {
        InitializeCheckpoints();
        UpdateCheckpointUI();
        if (checkpointWarningText != null)
            checkpointWarningText.gameObject.SetActive(false);
        UpdateCheckpointGlow();
    }

    private void InitializeCheckpoints()
    {
        for (int i = 0; i < checkpoints.Count; i++)
        {
            // Position in the Inspector list sets each checkpoint's index, so list order is the
            // order the player must follow.
            checkpoints[i].index = i;
            checkpoints[i].manager = this;
        }

        currentCheckpointIndex = 0;
    }

    public void PlayerReachedCheckpoint(Checkpoint checkpoint)
    {
        if (!lapInProgress)
            return;
        if (checkpoint.index == currentCheckpointIndex)
        {
            // With 4 checkpoints, entering index 3 moves this to 4, which reaches the count and
            // completes the lap below.
            currentCheckpointIndex++;

            ScoreManager.Instance.AddScore(1);
            UpdateCheckpointUI();
            UpdateCheckpointGlow();

            // Pokud projel v¹echny checkpointy
            if (currentCheckpointIndex >= checkpoints.Count)
            {
                if (loopLaps)
                {
                    StartCoroutine(ShowCheckpointWarning("ROUND FINISHED, NEXT ROUND BEGINS"));
                    // Reset before the UI and glow refresh, so the counter shows 1 / N and the
                    // first checkpoint glows again.
                    currentCheckpointIndex = 0;
                    UpdateCheckpointUI();
                    UpdateCheckpointGlow();
                    ScoreManager.Instance.AddScore(50);
                    Player.Instance.OnRunStep();
                }
                else
                {
                    // Ends the run; the guard at the top of PlayerReachedCheckpoint then rejects
                    // every later trigger.
                    lapInProgress = false;
                    StartCoroutine(ShowCheckpointWarning("YAY"));
                    DisableAllCheckpoints();
                }
            }
        }
        else if (checkpoint.index >= currentCheckpointIndex)
        {
            // Hráè pøeskoèil nebo jde ¹patnì
            StartCoroutine(ShowCheckpointWarning("WRONG CHECKPOINT, GO BACK TO " + (currentCheckpointIndex + 1) + "!"));
        }
    }
    private IEnumerator ShowCheckpointWarning(string message)
    {
        if (checkpointWarningText == null)
            yield break;

        checkpointWarningText.text = message;
        checkpointWarningText.alpha = 1f;
        checkpointWarningText.gameObject.SetActive(true);

        float elapsed = 0f;
        // elapsed uses scaled deltaTime, so the warning does not run out while timeScale is 0.
        while (elapsed < warningDuration)
        {
            elapsed += Time.deltaTime;
            // PingPong(Time.time * 2, 1) moves alpha from 0 to 1 and back once every second.
            checkpointWarningText.alpha = Mathf.PingPong(Time.time * 2f, 1f); // jemné blikání
            yield return null;
        }

        // Alpha is reset so the next warning starts fully visible.
        checkpointWarningText.alpha = 1f;
        checkpointWarningText.gameObject.SetActive(false);
    }

    private void UpdateCheckpointUI()
    {
        if (checkpointCounterText != null)
        {
            // The cap keeps the counter in range: with 5 checkpoints, a finished non-looping run
            // has index 5 and shows "5 / 5" instead of "6 / 5".
            int display = Mathf.Min(currentCheckpointIndex + 1, checkpoints.Count);
            checkpointCounterText.text = $"Checkpoint {display} / {checkpoints.Count}";
        }
    }

    private void UpdateCheckpointGlow()
    {
        for (int i = 0; i < checkpoints.Count; i++)
        {
            // Only the next required checkpoint glows; when the index equals the count, none of
            // them do.
            bool active = (i == currentCheckpointIndex);
            checkpoints[i].SetGlowState(active, glowMaterial, disabledMaterial);
        }
    }

    private void DisableAllCheckpoints()
    {
        foreach (var cp in checkpoints)
        {
            cp.SetGlowState(false, glowMaterial, disabledMaterial);
        }
    }
}
