/*
 * Plays all game audio from one object that survives scene loads, spread over several
 * AudioSources. The music source gets a random track whenever it goes quiet. A shared sfx source
 * plays one-shot player, UI and game-over clips. A coroutine sends random clips to the first
 * ambience source at random intervals, while the second ambience source fades a looping clip in
 * and out. Awake creates two looping walk sources, and SlowWalk(bool) and FastWalk(bool) keep at
 * most one of them playing. SetPausedOrGameOver lowers the music and stops Update from restarting
 * it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Audio;
using System.Collections;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to reach Awake; any later instance destroys its own GameObject.
    /// </summary>
    public static AudioManager Instance;

    [Header("Audio Sources")]
    [SerializeField] private AudioSource musicSource;
    [SerializeField] private AudioSource sfxSource;
    [SerializeField] private AudioSource ambienceSource;
    [SerializeField] private AudioSource ambienceSourceTwo;

    [Header("Mixer")]
    public AudioMixer mainMixer;

    [Header("Player Clips")]
    public AudioClip loopAmbience;
    public List<AudioClip> footstepClips;
    public AudioClip slowWalk;
    public AudioClip fastWalk;
    public AudioClip slowWalkClip;
    public AudioClip fastWalkClip;

    [Header("Game Over")]
    public AudioClip gameOverClip;
    /// <summary>
    /// These sources are added in Awake, not assigned in the Inspector. They copy slowWalkClip and
    /// fastWalkClip at that moment, so changing those fields later has no effect on them.
    /// </summary>
    private AudioSource slowWalkSource;
    private AudioSource fastWalkSource;

    [Header("Environment")]
    [Header("Game")]
 
    public AudioClip gameLost;

    [Header("Items")]
   

    [Header("Jumpscares")]

    [Header("UI")]
    public List<AudioClip> uiClickClips;
    public List<AudioClip> uiWarningClips;
    public AudioClip uiStartClip;

    /// <summary>
    /// Bounds in seconds, x the minimum and y the maximum, for the random wait between ambience
    /// clips. With the defaults each gap falls between 15 and 40 seconds.
    /// </summary>
    public Vector2 ambienceInterval = new Vector2(15f, 40f);
    [Header("Ambiences")]
    public List<AudioClip> ambienceClips;
    /// <summary>
    /// Handle to the fade running on ambienceSourceTwo. FadeIn and FadeOut stop it before starting
    /// a new one, so two coroutines never set the volume in the same frame.
    /// </summary>
    private Coroutine fadeCoroutine;

    [Header("MUSIC")]
    public List<AudioClip> metalMusic;

    /// <summary>
    /// While true, Update does not start a new music track.
    /// </summary>
    private bool isPausedOrGameOver = false;
    public float normalVolume = 1f;
    public float pausedVolume = 0.5f;
    public float fadeSpeed = 1f;

    void Awake()
    {
        // A duplicate returns here, before DontDestroyOnLoad and AddComponent, so it never adds
        // extra walk sources.
        if (Instance == null) { Instance = this; }
        else { Destroy(gameObject); return; }

        DontDestroyOnLoad(gameObject);

        slowWalkSource = gameObject.AddComponent<AudioSource>();
        slowWalkSource.clip = slowWalkClip;
        slowWalkSource.loop = true;

        fastWalkSource = gameObject.AddComponent<AudioSource>();
        fastWalkSource.clip = fastWalkClip;
        fastWalkSource.loop = true;

        PlayRandomFromList(metalMusic, musicSource, normalVolume);
        // The source volume scales the PlayOneShot volume. SetPausedOrGameOver later changes this
        // value to lower or restore the track that is already playing.
        musicSource.volume = normalVolume;
    }

    void Start()
    {
        StartCoroutine(AmbienceRoutine());
        musicSource.volume = normalVolume;

    }

    // ============================
    // PUBLIC API
    // ============================
    void Update()
    {
        // Zajistí, že hudba se sama restartuje po skonËení skladby
        if (!musicSource.isPlaying && !isPausedOrGameOver)
        {
            // Polled every frame, so a new random track starts as soon as the source stops
            // playing.
            PlayRandomFromList(metalMusic, musicSource, normalVolume);
        }
    }

    /// <summary>
    /// With the default values, true sets the music source to 0.5 and blocks the restart in Update;
    /// false sets it back to 1.
    /// </summary>
    public void SetPausedOrGameOver(bool paused)
    {
        isPausedOrGameOver = paused;

        if (paused)
            musicSource.volume = pausedVolume;
        else
            musicSource.volume = normalVolume;
    }

    // Loop hudby (vždy)
    void PlayRandomFromList(List<AudioClip> clips, AudioSource source, float volume)
    {
        // A null or empty list plays nothing and reports no error.
        if (clips == null || clips.Count == 0) return;

        // The int overload of Random.Range excludes the maximum, so three clips give an index of
        // 0, 1 or 2.
        int i = Random.Range(0, clips.Count);
        // PlayOneShot layers the clip over whatever the source is already playing, so repeated UI
        // or ambience calls can overlap.
        source.PlayOneShot(clips[i],volume);
    }

    void PlayOneSound(AudioClip clip, AudioSource source, float volume)
    {
        if (clip == null) return;
        source.PlayOneShot(clip,volume);
    }

    // Player
    public void SlowWalk()
    {
        // The parameterless overload plays the slowWalk clip once on the sfx source; the bool
        // overload controls the looping slowWalkSource.
        PlayOneSound(slowWalk, sfxSource,1f);
    }
    public void FastWalk()
    {
        PlayOneSound(fastWalk, sfxSource, 1f);
    }
    /// <summary>
    /// Safe to call every frame: with true the loop starts only once. Starting the slow loop stops
    /// the fast loop, so the two never sound together.
    /// </summary>
    public void SlowWalk(bool play)
    {
        if (play)
        {
            if (!slowWalkSource.isPlaying)
            {
                fastWalkSource.Stop();
                slowWalkSource.Play();
            }
        }
        else
        {
            if (slowWalkSource.isPlaying)
            {
                slowWalkSource.Stop();
            }
        }
    }

    public void FastWalk(bool play)
    {
        if (play)
        {
            if (!fastWalkSource.isPlaying)
            {
                slowWalkSource.Stop();
                fastWalkSource.Play();
            }
        }
        else
        {
            if (fastWalkSource.isPlaying)
            {
                fastWalkSource.Stop();
            }
        }
    }
    /// <summary>
    /// Stops the walk loops and the sfx source, including one-shots on it. The music and ambience
    /// sources keep playing.
    /// </summary>
    public void StopAllSounds()
    {
        slowWalkSource.Stop();
        fastWalkSource.Stop();
        sfxSource.Stop();
    }
    public void PlayGameOverSound()
    {
        // Stops everything first so the game-over clip does not mix with the walk loops.
        StopAllSounds();
        if (gameOverClip != null)
        {
            sfxSource.PlayOneShot(gameOverClip);
        }
    }

    public void GameLost()
    {
        PlayOneSound(gameLost, sfxSource,1f);
    }

    // UI
    public void UIClick()
    {
        PlayRandomFromList(uiClickClips, sfxSource,0.8f);
    }
    public void UIWarning() 
    { 
        PlayRandomFromList(uiWarningClips,sfxSource,1f);
    }
    public void UIStartMenu() {
        PlayOneSound(uiStartClip, sfxSource, 1f);
    }

    // Ambience
    public void AmbienceRandom()
    {
        PlayRandomFromList(ambienceClips, ambienceSource, 0.8f);
    }
    /// <summary>
    /// Runs until the object is destroyed. WaitForSeconds uses scaled time, so ambience clips stop
    /// coming while timeScale is 0.
    /// </summary>
    IEnumerator AmbienceRoutine()
    {
        while (true)
        {
            float wait = Random.Range(ambienceInterval.x, ambienceInterval.y);
            yield return new WaitForSeconds(wait);

            AmbienceRandom();
        }
    }

    /// <summary>
    /// Replaces the clip and restarts it at volume 0 on every call, then fades it up to
    /// targetVolume over fadeTime seconds.
    /// </summary>
    public void FadeIn(AudioClip clip, float fadeTime = 1f, float targetVolume = 1f)
    {
        if (fadeCoroutine != null)
            StopCoroutine(fadeCoroutine);

        ambienceSourceTwo.clip = clip;
        ambienceSourceTwo.loop = true;
        ambienceSourceTwo.volume = 0f;
        ambienceSourceTwo.Play();

        fadeCoroutine = StartCoroutine(FadeVolume(targetVolume, fadeTime));
    }

    /// <summary>
    /// Fades from the current volume, so a FadeOut called in the middle of a FadeIn continues from
    /// the level it had reached.
    /// </summary>
    public void FadeOut(float fadeTime = 1f)
    {
        if (fadeCoroutine != null)
            StopCoroutine(fadeCoroutine);

        fadeCoroutine = StartCoroutine(FadeOutAndStop(fadeTime));
    }

    private IEnumerator FadeVolume(float target, float time)
    {
        float start = ambienceSourceTwo.volume;
        float t = 0f;

        // t/time climbs to 1 and Lerp clamps any overshoot. If time is 0 or less, the loop is
        // skipped and the volume jumps straight to the target. Because it uses Time.deltaTime, the
        // fade stalls while timeScale is 0.
        while (t < time)
        {
            t += Time.deltaTime;
            ambienceSourceTwo.volume = Mathf.Lerp(start, target, t / time);
            yield return null;
        }

        // Sets the exact target, since the last Lerp step may stop just short of it.
        ambienceSourceTwo.volume = target;
    }

    private IEnumerator FadeOutAndStop(float time)
    {
        float start = ambienceSourceTwo.volume;
        float t = 0f;

        while (t < time)
        {
            t += Time.deltaTime;
            ambienceSourceTwo.volume = Mathf.Lerp(start, 0f, t / time);
            yield return null;
        }

        ambienceSourceTwo.volume = 0f;
        // Stops the source only after its volume has reached 0, so the clip does not cut off
        // audibly.
        ambienceSourceTwo.Stop();
    }
}
