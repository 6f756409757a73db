// The host's part: what the Unity player would do with the game's two scenes. It starts MainMenu, steps frames
// at 60 a second, takes typed commands and tells what the screen shows.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Every step this class takes passes FrameTime, so each simulated frame lasts 1/60 s.
/// </summary>
public static class Host
{
    public const float FrameTime = 1f / 60f;

    /// <summary>
    /// Maps typed key names to the control paths PlayerInput binds. A name not listed fails the
    /// press check and gets the usage text.
    /// </summary>
    private static readonly Dictionary<string, string> keys = new Dictionary<string, string>
    {
        ["w"] = "<Keyboard>/w", ["a"] = "<Keyboard>/a", ["s"] = "<Keyboard>/s", ["d"] = "<Keyboard>/d",
        ["space"] = "<Keyboard>/space", ["escape"] = "<Keyboard>/escape",
        ["lmb"] = "<Mouse>/leftButton", ["rmb"] = "<Mouse>/rightButton",
    };

    public static void Boot()
    {
        StandIn.Boot(Scenes.BuildOrder);
        StandIn.Step(FrameTime);
    }

    public static void Wait(float seconds)
    {
        // Frames = ceil(seconds × 60 − 0.001). So wait 0.5 gives 30 steps even if float error puts
        // 0.5 / FrameTime a hair above 30. Zero or negative seconds give no steps.
        for (int i = 0; i < Mathf.CeilToInt(seconds / FrameTime - 0.001f); i++) StandIn.Step(FrameTime);
    }

    // One command, as typed: click <button>, press <key> [seconds], look <dx> <dy> [seconds], wait <seconds>.
    // Returns what the screen shows after it, or why the command could not be read.
    public static string Do(string line)
    {
        var words = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        // Words after the command are parsed with the invariant culture (0.5, not 0,5).
        // Non-numbers become NaN, so press w 2 gives [NaN, 2] and its seconds sit at index 1.
        var numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : float.NaN).ToArray();
        float Number(int i, float otherwise) => i < numbers.Length ? numbers[i] : otherwise;
        // n >= 0 || n < 0 is false only for NaN, so this checks that each word from index from on
        // is a number.
        bool NumbersRead(int from) => numbers.Skip(from).All(n => n >= 0f || n < 0f);

        // A line of only spaces has no words; FirstOrDefault then gives null and the usage text
        // comes back.
        switch (words.FirstOrDefault())
        {
            case "click" when words.Length == 2:
                // Matches the Button's GameObject name, which in Scenes is also its label. Where a
                // name repeats, the first one found is clicked.
                var button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == words[1]);
                if (button == null) return $"cannot read \"{line}\": no button {words[1]} on the screen";
                button.onClick.Invoke();
                StandIn.Step(FrameTime);
                break;
            case "press" when words.Length <= 3 && words.Length > 1 && keys.ContainsKey(words[1]) && NumbersRead(1):
                StandIn.SetControl(keys[words[1]], new Vector2(1f, 0f));
                // The key is held at least one frame: press space alone waits max(1/60, 0) = 1/60
                // s before the control is zeroed again.
                Wait(Mathf.Max(FrameTime, Number(1, 0f)));
                StandIn.SetControl(keys[words[1]], Vector2.zero);
                break;
            case "look" when words.Length >= 3 && words.Length <= 4 && NumbersRead(0):
                StandIn.SetControl("<Mouse>/delta", new Vector2(numbers[0], numbers[1]));
                Wait(Mathf.Max(FrameTime, Number(2, 0f)));
                StandIn.SetControl("<Mouse>/delta", Vector2.zero);
                break;
            case "wait" when words.Length == 2 && NumbersRead(0):
                Wait(numbers[0]);
                break;
            default:
                return $"cannot read \"{line}\": try click <button>, press <w|a|s|d|space|escape|lmb|rmb> [seconds], look <dx> <dy> [seconds] or wait <seconds>";
        }
        var screen = Screen();
        // While StandIn.Loading stays true and StandIn.Quit false, one more step runs and its
        // screen is appended, one line per frame.
        while (StandIn.Loading && !StandIn.Quit)
        {
            StandIn.Step(FrameTime);
            screen += "\n" + Screen();
        }
        return screen;
    }

    public static string Screen()
    {
        // Any active scene not named MainMenu is read as Gameplay.
        if (SceneManager.GetActiveScene().name == "MainMenu")
        {
            var mainMenu = Object.FindObjectsOfType<MainMenu>().First();
            var shown = new List<string>();
            if (mainMenu.menu.activeInHierarchy) shown.Add("menu");
            // Each CanvasGroup is listed as the about panel; Scenes adds one only to About.
            foreach (var about in Object.FindObjectsOfType<CanvasGroup>()) shown.Add($"about panel (alpha {about.alpha:0.00})");
            if (mainMenu.loadingInterface.activeInHierarchy) shown.Add($"loading panel (bar {mainMenu.loadingProgressBar.fillAmount:0.00})");
            return "[MainMenu] " + string.Join(", ", shown);
        }

        var player = Player.Instance;
        var speedBar = Object.FindObjectsOfType<SpeedBarUI>().First();
        var gameManager = GameManager.Instance;
        Object.FindObjectsOfType<PostProcessingController>().First().postProcessVolume.profile.TryGet(out ChromaticAberration aberration);
        // Empty labels are left out, so a HUD text appears only once something writes it.
        var texts = Object.FindObjectsOfType<TMP_Text>().Select(t => t.text).Where(t => t != "");
        var buffs = Object.FindObjectsOfType<BuffSlot>().Select(s => $"{s.buff_Icon.sprite} {s.buffStack.text}".Trim());
        return $"[Gameplay] position {player.transform.position} speed {player.currentSpeed:0.00} walk {player.currentWalk:0.00} {(player.isGrounded ? "grounded" : "in the air")}\n"
            + $"  HUD: {string.Join(" | ", texts)}\n"
            + $"  speed bar {speedBar.fillImage.fillAmount:0.00} colour {speedBar.fillImage.color}, buffs: {string.Join(", ", buffs)}\n"
            + $"  pause menu {(gameManager.pauseMenu.activeSelf ? "shown" : "hidden")}, lost panel {(gameManager.gameLost.activeSelf ? "shown" : "hidden")}, "
            + $"cursor {Cursor.lockState} {(Cursor.visible ? "visible" : "hidden")}, FOV {Camera.main.fieldOfView:0.0}, chromatic aberration {aberration.intensity.value:0.00}";
    }
}
