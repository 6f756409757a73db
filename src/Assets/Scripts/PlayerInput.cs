/*
 * Builds the game's three input action maps in code: Gameplay (move, look, jump and both mouse
 * buttons), Pause (escape) and Menu (left click). It switches them on and off together. The
 * Actions base class creates a map from its name, and each subclass adds its actions and bindings
 * in its constructor, so every action exists as soon as PlayerInput is constructed.
 */
using UnityEngine.InputSystem;

// Vstupy hry, jak je Unity generuje z PlayerInput.inputactions: mapy Gameplay, Pause a Menu
public class PlayerInput
{
    public readonly GameplayActions Gameplay = new GameplayActions();
    public readonly PauseActions Pause = new PauseActions();
    public readonly MenuActions Menu = new MenuActions();

    public void Enable()
    {
        // Enables all three maps at once; while they are on, the left mouse button feeds both
        // LeftInteract and BasicClick.
        Gameplay.Enable();
        Pause.Enable();
        Menu.Enable();
    }

    public void Disable()
    {
        Gameplay.Disable();
        Pause.Disable();
        Menu.Disable();
    }

    public abstract class Actions
    {
        protected readonly InputActionMap map;

        protected Actions(string name)
        {
            map = new InputActionMap(name);
        }

        public void Enable()
        {
            map.Enable();
        }

        public void Disable()
        {
            map.Disable();
        }
    }

    public class GameplayActions : Actions
    {
        public readonly InputAction Move, Look, Jump, LeftInteract, RightInteract;

        public GameplayActions() : base("Gameplay")
        {
            Move = map.AddAction("Move", InputActionType.Value);
            // W, S, A and D combine into one 2D vector: up and down give y, left and right give x.
            Move.AddCompositeBinding("2DVector")
                .With("Up", "<Keyboard>/w")
                .With("Down", "<Keyboard>/s")
                .With("Left", "<Keyboard>/a")
                .With("Right", "<Keyboard>/d");
            Look = map.AddAction("Look", InputActionType.Value, "<Mouse>/delta");
            Jump = map.AddAction("Jump", InputActionType.Button, "<Keyboard>/space");
            LeftInteract = map.AddAction("LeftInteract", InputActionType.Button, "<Mouse>/leftButton");
            RightInteract = map.AddAction("RightInteract", InputActionType.Button, "<Mouse>/rightButton");
        }
    }

    public class PauseActions : Actions
    {
        public readonly InputAction Pause;

        public PauseActions() : base("Pause")
        {
            Pause = map.AddAction("Pause", InputActionType.Button, "<Keyboard>/escape");
        }
    }

    public class MenuActions : Actions
    {
        public readonly InputAction BasicClick;

        public MenuActions() : base("Menu")
        {
            BasicClick = map.AddAction("BasicClick", InputActionType.Button, "<Mouse>/leftButton");
        }
    }
}
