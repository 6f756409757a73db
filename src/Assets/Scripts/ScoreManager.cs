/*
 * Keeps the game score as a scene singleton, shows it in a TextMeshPro label and briefly flashes
 * the label's colour on each change. Gains pass through a combo: points added within the combo
 * window are multiplied by a count that grows with each addition. Update counts the window down
 * and resets the count when it runs out. Deductions skip the combo and never take the score below
 * zero.
 */
using UnityEngine;
using TMPro;
using System.Collections;

public class ScoreManager : MonoBehaviour
{
    public static ScoreManager Instance { get; private set; }

    [Header("UI")]
    public TextMeshProUGUI scoreText; // doplníš v Inspectoru

    private int score = 0;
    public Color flashColor = Color.red;
    public float flashDuration = 0.2f;

    private void Awake()
    {
        // Later instances destroy their own GameObject, so the first one keeps Instance.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    private void Start()
    {
        if (scoreText != null)
        {
            // Colour captured once here and restored after every flash.
            originalColor = scoreText.color;
            UpdateScoreUI();
        }
    }


    [Header("Combo")]
    public float comboBaseTime = 2f;           // Základní délka komba v sekundách
    public float comboExtraPerPickup = 0.2f;   // O kolik se combo prodlouží při dalším pickupu
    private float comboTimer = 0f;
    /// <summary>
    /// Multiplier for the next AddScore; it returns to 1 when the window expires.
    /// </summary>
    private int comboCount = 1;

    private void Update()
    {
        if (comboTimer > 0f)
        {
            comboTimer -= Time.deltaTime;
            if (comboTimer <= 0f)
            {
                comboCount = 1; // Reset
                comboTimer = 0f;
            }
        }
    }

    public void AddScore(int basePoints)
    {
        // Zero or negative points are ignored and leave the combo untouched.
        if (basePoints <= 0) return;

        // Zvýšení comba
        if (comboTimer > 0f)
        {
            // Example: three AddScore(10) calls within the window score 10, 20 and 30, 60 in
            // total, and each extra call stretches the window by 0.2 s.
            comboCount++;
            comboTimer += comboExtraPerPickup;
        }
        else
        {
            comboCount = 1;
            comboTimer = comboBaseTime;
        }

        int finalPoints = basePoints * comboCount;
        score += finalPoints;

        UpdateScoreUI();

        if (scoreText != null)
        {
            StartCoroutine(FlashScore());
        }
    }

    public void SubtractScore(int amount)
    {
        // Abs makes the sign of amount irrelevant; the score is floored at 0 and the combo is left
        // as it is.
        score = Mathf.Max(0, score - Mathf.Abs(amount));
        UpdateScoreUI();

        if (scoreText != null)
        {
            StartCoroutine(FlashScore(true)); // červený záblesk
        }
    }

    private Color originalColor;

    private void UpdateScoreUI()
    {
        if (scoreText != null)
        {
            scoreText.text = score.ToString();
        }
    }

    private IEnumerator FlashScore(bool isNegative = false)
    {
        if (scoreText == null)
            yield break;

        // Deductions always flash red; gains use flashColor.
        Color flashTo = isNegative ? Color.red : flashColor;

        scoreText.color = flashTo;
        yield return new WaitForSeconds(flashDuration);
        scoreText.color = originalColor;
    }



    public int GetScore()
    {
        return score;
    }

    /// <summary>
    /// Also clears the combo, so the next gain starts at multiplier 1.
    /// </summary>
    public void ResetScore()
    {
        score = 0;
        UpdateScoreUI();
        comboCount = 1;
        comboTimer = 0f;
    }
}
