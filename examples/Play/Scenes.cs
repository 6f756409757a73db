// The game's two scenes, built in code as the scene files would be: the objects, their components and the
// fields set as in the Inspector, with placeholder clips, sprites and materials.
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Scene names paired with their builders, in the order Host.Boot hands them to StandIn.Boot;
    /// MainMenu is listed first.
    /// </summary>
    public static readonly (string, System.Action)[] BuildOrder = { ("MainMenu", BuildMainMenu), ("Gameplay", BuildGameplay) };

    public static void BuildMainMenu()
    {
        BuildAudioManager();
        var canvas = Make("Canvas").transform;
        var mainMenu = Make("MainMenu").AddComponent<MainMenu>();

        var menu = Make("Menu", canvas);
        // Start, About, Exit and Back are the GameObject names that Host's click command matches.
        // Each click calls the MainMenu method passed here.
        MakeButton("Start", menu.transform, mainMenu.StartGame);
        MakeButton("About", menu.transform, mainMenu.OnAboutButtonClick);
        MakeButton("Exit", menu.transform, mainMenu.ExitGame);

        var about = Make("About", canvas);
        // aboutImage, aboutPanel and aboutCanvasGroup go through Set, which reaches private fields
        // as well as public ones.
        Set(mainMenu, "aboutImage", Make("AboutImage", about.transform).AddComponent<Image>());
        MakeButton("Back", about.transform, mainMenu.OnOptionsBackButtonClick);

        var loading = Make("Loading", canvas);
        var bar = Make("Bar", loading.transform).AddComponent<Image>();
        bar.fillAmount = 0f;

        mainMenu.menu = menu;
        mainMenu.loadingInterface = loading;
        mainMenu.loadingProgressBar = bar;
        Set(mainMenu, "aboutPanel", about);
        // Only About gets a CanvasGroup. Host.Screen lists every CanvasGroup as the about panel,
        // so one added elsewhere would be reported the same way.
        Set(mainMenu, "aboutCanvasGroup", about.AddComponent<CanvasGroup>());
    }

    public static void BuildGameplay()
    {
        BuildAudioManager();
        // The course runs along z at x -39. The floor box is centred at y -0.5, z 16 and sized 12
        // × 1 × 72, so its top is at y 0 and it spans z -20 to 52.
        Make("Floor", null, new Vector3(-39f, -0.5f, 16f)).AddComponent<BoxCollider>().size = new Vector3(12f, 1f, 72f);

        // The obstacle's 4 × 2 × 1 box, centred at y 1, stands on the floor from y 0 to 2 at z 44.
        // That is past the player start at z 12, the checkpoints and the waypoints.
        var obstacle = Make("Obstacle", null, new Vector3(-39f, 1f, 44f));
        obstacle.tag = "Obstacle";
        obstacle.AddComponent<BoxCollider>().size = new Vector3(4f, 2f, 1f);

        // hráč: kamera, naklápění a koník v ruce
        var playerObject = Make("Player", null, new Vector3(-39f, 1f, 12f));
        playerObject.tag = "Player";
        var controller = playerObject.AddComponent<CharacterController>();
        controller.radius = 0.4f;
        controller.height = 1.7f;
        playerObject.AddComponent<PlayerStatus>();
        var player = playerObject.AddComponent<Player>();
        // The chain runs Player, CameraRoot (0.6 up), CameraTilt, CameraHolder, then HobbyHorse
        // and Main Camera. Whatever rotates the tilt object carries camera and horse together, and
        // the camera starts at world y 1.6.
        var cameraRoot = Make("CameraRoot", playerObject.transform, new Vector3(0f, 0.6f, 0f));
        var tiltRoot = Make("CameraTilt", cameraRoot.transform);
        var tilt = tiltRoot.AddComponent<PlayerCameraTilt>();
        tilt.cameraTiltRoot = tiltRoot.transform;
        tilt.player = player;
        var holder = Make("CameraHolder", tiltRoot.transform);
        // The horse sits 0.25 right, 0.4 below and 0.6 ahead of the holder, turned 80° about Y.
        var horse = Make("HobbyHorse", holder.transform, new Vector3(0.25f, -0.4f, 0.6f));
        horse.transform.localRotation = Quaternion.Euler(0f, 80f, 0f);
        player.cameraRoot = cameraRoot.transform;
        player.cameraTiltRoot = tilt;
        player.horseTransform = horse.transform;
        Set(player, "cameraHolder", holder.transform);
        Set(player, "hobbyHorseModel", horse.transform);

        var camera = Make("Main Camera", holder.transform);
        // Host.Screen reads the field of view from Camera.main, which in Unity is the enabled
        // camera tagged MainCamera.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        var volume = camera.AddComponent<Volume>();
        // A new profile with ChromaticAberration and MotionBlur overrides; Host.Screen gets the
        // aberration intensity from it through TryGet.
        volume.profile = ScriptableObject.CreateInstance<VolumeProfile>();
        volume.profile.Add<ChromaticAberration>();
        volume.profile.Add<MotionBlur>();
        var postProcessing = camera.AddComponent<PostProcessingController>();
        postProcessing.postProcessVolume = volume;
        postProcessing.player = player;

        // HUD
        var hud = Make("HUD").transform;
        Make("ScoreManager").AddComponent<ScoreManager>().scoreText = Text("Score", hud);

        var speedBarObject = Make("SpeedBar", hud);
        var speedBar = speedBarObject.AddComponent<SpeedBarUI>();
        speedBar.fillImage = speedBarObject.AddComponent<Image>();
        speedBar.player = player;
        speedBar.warningText = Text("SpeedWarning", hud);
        player.speedBar = speedBar;

        var buffs = Make("Buffs", hud).AddComponent<BuffUIManager>();
        buffs.buffsParent = buffs.transform;
        // The slot is built without a parent, with its Icon image and Stack label, and handed to
        // StandIn.Prefab. The object returned is what buffSlotPrefab holds.
        var slotObject = Make("BuffSlot");
        var slot = slotObject.AddComponent<BuffSlot>();
        slot.buff_Icon = Make("Icon", slotObject.transform).AddComponent<Image>();
        slot.buffStack = Text("Stack", slotObject.transform);
        buffs.buffSlotPrefab = StandIn.Prefab(slotObject);

        // checkpointy jednoho kola
        var checkpoints = Make("CheckpointManager").AddComponent<CheckpointManager>();
        checkpoints.glowMaterial = new Material { name = "glow" };
        checkpoints.disabledMaterial = new Material { name = "disabled" };
        checkpoints.checkpointCounterText = Text("CheckpointCounter", hud);
        checkpoints.checkpointWarningText = Text("CheckpointWarning", hud);
        // Three checkpoints, 6 apart, ahead of the player start at z 12. List order follows these
        // z values.
        foreach (float z in new[] { 16f, 22f, 28f })
        {
            // Count is read before Add, so the names run Checkpoint 1, 2 and 3.
            var checkpointObject = Make("Checkpoint " + (checkpoints.checkpoints.Count + 1), null, new Vector3(-39f, 1f, z));
            var trigger = checkpointObject.AddComponent<BoxCollider>();
            trigger.isTrigger = true;
            trigger.size = new Vector3(4f, 3f, 1f);
            var checkpoint = checkpointObject.AddComponent<Checkpoint>();
            checkpoint.meshParts = new[] { Make("Ring", checkpointObject.transform).AddComponent<Renderer>() };
            checkpoints.checkpoints.Add(checkpoint);
        }

        // power-upy
        var waypoints = Make("WaypointManager").AddComponent<WaypointManager>();
        // The arguments after the effect are value, duration, maximum duration and stackable.
        // SpeedUp lasts 5 s, caps at 15 and stacks; Shield lasts 8 s, caps at 8 and does not
        // stack; only Score passes a score, 20.
        waypoints.powerUpPrefabs = new List<GameObject>
        {
            PowerUp("SpeedUp", EffectType.SpeedUp, 1f, 5f, 15f, true),
            PowerUp("SpeedDown", EffectType.SpeedDown, 1f, 5f, 10f, true),
            PowerUp("DoubleJumps", EffectType.DoubleJumps, 1f, 10f, 20f, false),
            PowerUp("Shield", EffectType.Shield, 1f, 8f, 8f, false),
            PowerUp("Score", EffectType.None, 0f, 0f, 0f, false, 20),
        };
        foreach (float z in new[] { 33f, 38f })
        {
            waypoints.waypoints.Add(Make("Waypoint", null, new Vector3(-38f, 1f, z)).AddComponent<Waypoint>());
        }

        // pauza a prohra
        var gameManager = Make("GameManager").AddComponent<GameManager>();
        var pauseMenu = Make("PauseMenu", hud);
        // MakeButton returns the label, so these private fields get the Resume, Restart and Menu
        // texts of the pause menu.
        Set(gameManager, "resumeText", MakeButton("Resume", pauseMenu.transform, gameManager.ResumeGame));
        Set(gameManager, "restartText", MakeButton("Restart", pauseMenu.transform, gameManager.RestartLevel));
        Set(gameManager, "menuText", MakeButton("Menu", pauseMenu.transform, gameManager.GoMenu));
        pauseMenu.SetActive(false);
        var gameLost = Make("GameLost", hud);
        Text("LostTitle", gameLost.transform, "YOU LOST");
        // The names Restart and Menu repeat here and in the pause menu, so Host's click takes
        // whichever button it finds first.
        MakeButton("Restart", gameLost.transform, gameManager.RestartLevel);
        MakeButton("Menu", gameLost.transform, gameManager.GoMenu);
        gameManager.pauseMenu = pauseMenu;
        gameManager.gameLost = gameLost;
        gameManager.player = player;
        Set(gameManager, "playerTrans", playerObject.transform);
    }

    private static void BuildAudioManager()
    {
        var audioObject = Make("AudioManager");
        var audio = audioObject.AddComponent<AudioManager>();
        // Each pair names a private AudioManager field and the child object that holds its
        // AudioSource, so each source sits on its own child.
        foreach (var (field, name) in new[] { ("musicSource", "Music"), ("sfxSource", "SFX"), ("ambienceSource", "Ambience"), ("ambienceSourceTwo", "Ambience 2") })
        {
            Set(audio, field, Make(name, audioObject.transform).AddComponent<AudioSource>());
        }
        audio.metalMusic = new List<AudioClip> { Clip("metal track 1", 20f), Clip("metal track 2", 25f) };
        audio.uiClickClips = new List<AudioClip> { Clip("click", 0.1f) };
        audio.uiWarningClips = new List<AudioClip> { Clip("warning", 0.5f) };
        audio.ambienceClips = new List<AudioClip> { Clip("wind", 4f), Clip("birds", 4f) };
        audio.uiStartClip = Clip("start menu", 1f);
        audio.gameOverClip = Clip("game over", 2f);
        audio.gameLost = Clip("game lost", 2f);
        audio.slowWalk = Clip("slow step", 0.3f);
        audio.fastWalk = Clip("fast step", 0.2f);
        audio.slowWalkClip = Clip("slow walk loop", 1f);
        audio.fastWalkClip = Clip("fast walk loop", 1f);
    }

    private static GameObject PowerUp(string id, EffectType effect, float value, float duration, float maxDuration, bool stackable, int score = 0)
    {
        var item = ScriptableObject.CreateInstance<Item>();
        item.itemName = item.itemID = id;
        item.itemIcon = item.buffIcon = new Sprite { name = id + " icon" };
        item.effect = effect;
        item.buffValue = value;
        item.buffDuration = duration;
        item.maxBuffDuration = maxDuration;
        item.stackable = stackable;

        var powerUp = Make(id);
        powerUp.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1.5f, 1.5f);
        var worldItem = powerUp.AddComponent<WorldItem>();
        worldItem.itemData = item;
        // isScore is true only when score > 0, which among the five prefabs is Score alone.
        worldItem.isScore = score > 0;
        Set(worldItem, "scoreValue", score);
        return StandIn.Prefab(powerUp);
    }

    private static GameObject Make(string name, Transform parent = null, Vector3 localPosition = default)
    {
        var go = new GameObject(name);
        // worldPositionStays is false, and a null parent leaves the object at the root, where
        // localPosition is its world position. The default position is the origin.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    private static TextMeshProUGUI Text(string name, Transform parent, string text = "")
    {
        var label = Make(name, parent).AddComponent<TextMeshProUGUI>();
        // Labels default to empty text, which Host.Screen leaves out of the HUD line until
        // something fills them.
        label.text = text;
        return label;
    }

    // A button with its label; a click calls what it is wired to.
    private static TextMeshProUGUI MakeButton(string name, Transform parent, UnityAction onClick)
    {
        // The label text is the name, and the Button sits on the label's own object. So the name
        // that click matches is also what the screen shows.
        var label = Text(name, parent, name);
        label.gameObject.AddComponent<Button>().onClick.AddListener(onClick);
        return label;
    }

    private static AudioClip Clip(string name, float length) => new AudioClip { name = name, length = length };

    // Sets a field as the Inspector does, private [SerializeField] ones too.
    private static void Set(object target, string field, object value)
    {
        // A name matching no field makes GetField return null and SetValue throw. Private fields
        // declared on a base class are not found by this lookup.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
