/*
 * Drives a fill bar from the player's speed as a fraction of currentWalk, clamped to 0–1. Until
 * ActivateRun is called, the bar only fills and stays green. Once active, each frame picks a zone
 * from the ratio. Below 0.15 is red: a warning shows and, after 0.5 seconds in a row,
 * GameManager.GameOver is called. Below 0.5 is orange and blinks toward red. Anything higher is
 * green. The zone handlers set the color first, and the blink in Update then overrides it for that
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SpeedBarUI : MonoBehaviour
{
    [Header("References")]
    public Image fillImage;
    public Player player;
    public TextMeshProUGUI warningText;
    public Color colorRed = Color.red;
    public Color colorOrange = new Color(1f, 0.5f, 0f);
    public Color colorGreen = Color.green;
    [Header("Settings")]
    public bool runActivated = false;

    /// <summary>
    /// Thresholds are fractions of currentWalk; with a walk of 4, red is below a speed of 0.6 and
    /// orange below 2.0.
    /// </summary>
    private float redThreshold = 0.15f;
    private float orangeThreshold = 0.5f;
    private float warningThreshold = 0.6f;
    private float blinkSpeed = 4f;
    private float graceTime = 0.5f;
    private bool isBlinking = false;
    private bool isInRedZone = false;
    private Color baseColor;
    private float redZoneTimer = 0f;
    /// <summary>
    /// One-shot guard so the speed reset below runs once, on the first frame PlayerStatus.Instance
    /// exists.
    /// </summary>
    private bool checkError = false;


    void Start()
    {
        if (fillImage != null)
        {
            baseColor = colorGreen;
            fillImage.color = baseColor;
        }
        if (warningText != null)
        {
            warningText.text = "";
        }
    }

    void Update()
    {
        if (player == null || fillImage == null) return;
        if (PlayerStatus.Instance != null && !checkError)
        {
            player.currentSpeed = 0;
            player.currentWalk = 4;
            checkError = true;
        }
        // Example: a speed of 1 with a walk of 4 gives 0.25, which falls in the orange zone.
        float speedRatio = Mathf.Clamp01(player.CurrentSpeed / player.currentWalk);
        fillImage.fillAmount = speedRatio;


        if (!runActivated)
        {
            ResetVisuals();
            fillImage.color = colorGreen;
            return;
        }
        if (speedRatio < redThreshold)
        {
            HandleRedZone(speedRatio);
        }
        else if (speedRatio < orangeThreshold)
        {
            HandleOrangeZone(speedRatio);
        }
        else
        {
            HandleGreenZone();
        }

        // PingPong of time times 4 sweeps 0 to 1 and back every half second, tinting from
        // baseColor to red.
        if (isBlinking)
        {
            float blink = Mathf.PingPong(Time.time * blinkSpeed, 1f);
            fillImage.color = Color.Lerp(baseColor, Color.red, blink);
        }
    }

    private void HandleRedZone(float speedRatio)
    {
        // The timer is zeroed only on entry, so it keeps adding up over consecutive red frames.
        if (!isInRedZone)
        {
            isInRedZone = true;
            redZoneTimer = 0f;

            StopBlinking();
            fillImage.color = colorRed;
            warningText.text = "SPEED UP!";
        }

        redZoneTimer += Time.deltaTime;
        if (speedRatio >= redThreshold)
        {
            isInRedZone = false;
            redZoneTimer = 0f;
            warningText.text = "";
            return;
        }
        // Only continuous time below the red threshold counts; any orange or green frame resets
        // the timer.
        if (redZoneTimer >= graceTime)
        {
            fillImage.color = colorRed;
            warningText.text = "";

            GameManager.Instance.GameOver();
        }
    }

    private void HandleOrangeZone(float speedRatio)
    {
        isInRedZone = false;
        redZoneTimer = 0f;

        // Orange ratios are always below 0.5, so they are under warningThreshold; the else branch
        // runs only at exactly 0.15.
        if (speedRatio < warningThreshold && speedRatio > redThreshold)
        {
            // Setup happens only on the transition into blinking, so the text and base color are
            // not reassigned every frame.
            if (!isBlinking)
            {
                baseColor = colorOrange;
                fillImage.color = baseColor;

                StartBlinking();
                warningText.text = "KEEP UP THE PACE";
            }
        }
        else
        {
            StopBlinking();
            warningText.text = "";
            fillImage.color = colorOrange;
        }
    }

    private void HandleGreenZone()
    {
        isInRedZone = false;
        redZoneTimer = 0f;

        StopBlinking();
        warningText.text = "";
        fillImage.color = colorGreen;
    }

    private void StartBlinking()
    {
        isBlinking = true;
    }

    private void StopBlinking()
    {
        // Restores baseColor so a half-blended blink tint does not linger.
        if (!isBlinking) return;

        isBlinking = false;
        fillImage.color = baseColor;
    }

    private void ResetVisuals()
    {
        StopBlinking();
        warningText.text = "";
        isInRedZone = false;
        redZoneTimer = 0f;

        fillImage.color = colorGreen; // default pri inactivite
        baseColor = colorGreen;
    }

    /// <summary>
    /// Enables zone checks and game over.
    /// </summary>
    public void ActivateRun()
    {
        runActivated = true;
    }
}
