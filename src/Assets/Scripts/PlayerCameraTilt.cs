/*
 * Pitches a camera root for jumps. It tilts quickly on take-off, holds that tilt until the Player
 * is grounded, dips past level on landing, then returns to level. TriggerJumpTilt stops any
 * running tilt before starting a new one, so only one routine writes the rotation at a time.
 */
using System.Collections;
using UnityEngine;

public class PlayerCameraTilt : MonoBehaviour
{
    [Header("References")]
    public Transform cameraTiltRoot;
    public Player player;

    [Header("Jump Tilt Settings")]
    public float jumpTiltAngle = -25f;
    public float jumpTiltSpeed = 5f;
    public float landTiltAngle = 8f;
    public float landTiltSpeed = 8f;

    private Coroutine tiltRoutine;

    public void TriggerJumpTilt()
    {
        if (tiltRoutine != null) StopCoroutine(tiltRoutine);
        tiltRoutine = StartCoroutine(JumpTilt());
    }

    private IEnumerator JumpTilt()
    {
        float elapsed = 0f;
        float duration = 0.15f;
        // Always starts from 0, so a restart mid-tilt first jumps back to level.
        float startAngle = 0f;

        // Nahoru
        while (elapsed < duration)
        {
            // Progress is scaled by jumpTiltSpeed, so real time is duration / speed, which with
            // the defaults is 0.15 / 5 = 0.03 s.
            elapsed += Time.deltaTime * jumpTiltSpeed;
            float angle = Mathf.Lerp(startAngle, jumpTiltAngle, elapsed / duration);
            cameraTiltRoot.localRotation = Quaternion.Euler(angle, 0f, 0f);
            yield return null;
        }

        // dokud není na zemi, tak držet naklonění
        while (!player.isGrounded)
        {
            yield return null;
        }

        // dolu při doskoku
        elapsed = 0f;
        duration = 0.1f;

        while (elapsed < duration)
        {
            // With the defaults, the swing from jump angle to land angle takes 0.1 / 8 ≈ 0.0125 s,
            // and the return to 0 below takes 0.25 / 8 ≈ 0.03 s.
            elapsed += Time.deltaTime * landTiltSpeed;
            float angle = Mathf.Lerp(jumpTiltAngle, landTiltAngle, elapsed / duration);
            cameraTiltRoot.localRotation = Quaternion.Euler(angle, 0f, 0f);
            yield return null;
        }

        // pomalu vrátit zpět
        elapsed = 0f;
        duration = 0.25f;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime * landTiltSpeed;
            float angle = Mathf.Lerp(landTiltAngle, 0f, elapsed / duration);
            cameraTiltRoot.localRotation = Quaternion.Euler(angle, 0f, 0f);
            yield return null;
        }

        // Ends exactly at no tilt.
        cameraTiltRoot.localRotation = Quaternion.identity;
    }
}
