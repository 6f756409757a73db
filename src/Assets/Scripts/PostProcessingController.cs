/*
 * Scales chromatic aberration, field of view and motion blur on the camera by how close the
 * Player's current speed is to its walk target. Start looks the effects up in the Volume's
 * profile. Update computes one speed factor, eases aberration and FOV toward their targets, and
 * sets motion blur directly.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

[RequireComponent(typeof(Camera))]
public class PostProcessingController : MonoBehaviour
{
    [Header("Odkazy")]
    public Volume postProcessVolume;
    public Player player;

    [Header("Efekty - rozsahy")]
    [Range(0f, 0.75f)]
    public float maxChromaticAberration = 0.75f;
    [Range(50f, 120f)]
    public float maxFOV = 80f;
    public float minFOV = 50f;

    [Header("Plynulost")]
    public float smoothSpeed = 5f;

    private Camera cam;
    private ChromaticAberration chromaticAberration;
    private MotionBlur motionBlur;

    void Start()
    {
        cam = GetComponent<Camera>();

        if (postProcessVolume != null)
        {
            // TryGet leaves the field null when the profile lacks the effect. A missing aberration
            // stops Update entirely, while a missing motion blur only skips that effect.
            postProcessVolume.profile.TryGet(out chromaticAberration);
            postProcessVolume.profile.TryGet(out motionBlur);
        }
        else
        {
            Debug.LogWarning("⚠️ PostProcessingController: Volume není přiřazen.");
        }
    }

    void Update()
    {
        if (player == null || chromaticAberration == null) return;

        // Rychlost hráče
        float speedFactor = 0f;
        // Avoids dividing by a zero target speed; the factor is clamped to 0..1.
        if (player.currentWalk > 0f)
        {
            speedFactor = Mathf.Clamp01(player.currentSpeed / player.currentWalk);
        }

        // Cíle
        float targetCA = Mathf.Lerp(0f, maxChromaticAberration, speedFactor);
        // Example: speed 3 of 4 gives 0.75, which with the defaults is an aberration target of
        // 0.5625 and a FOV target of 72.5.
        float targetFOV = Mathf.Lerp(minFOV, maxFOV, speedFactor);

        // Plynulá interpolace
        chromaticAberration.intensity.value = Mathf.Lerp(chromaticAberration.intensity.value, targetCA, Time.deltaTime * smoothSpeed);
        // A Lerp scaled by frame time moves toward the target each frame, so changes ease out
        // instead of jumping.
        cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, targetFOV, Time.deltaTime * smoothSpeed);

        if (motionBlur != null)
            motionBlur.intensity.value = Mathf.Lerp(0.05f, 0.5f, speedFactor);
    }
}
