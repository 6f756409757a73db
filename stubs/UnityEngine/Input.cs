// Stand-in for Unity's Input System: action maps and actions bound to stand-in devices. The host sets a
// control by its path, and each enabled action bound to it is performed or canceled.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button }

    public class InputActionMap
    {
        private static readonly List<InputActionMap> enabledMaps = new List<InputActionMap>();
        private static readonly Dictionary<string, Vector2> controls = new Dictionary<string, Vector2>();
        private readonly List<InputAction> actions = new List<InputAction>();

        /// <summary>
        /// The name is ignored; in the Input System it names the map.
        /// </summary>
        public InputActionMap(string name) { }

        /// <summary>
        /// The action's name and type are dropped here; the Input System's AddAction gives the new
        /// action both.
        /// </summary>
        public InputAction AddAction(string name, InputActionType type = InputActionType.Value, string binding = null)
        {
            var action = new InputAction();
            if (binding != null) action.bindings.Add(binding);
            actions.Add(action);
            return action;
        }

        public void Enable()
        {
            if (!enabledMaps.Contains(this)) enabledMaps.Add(this);
        }

        public void Disable()
        {
            enabledMaps.Remove(this);
            // Values are zeroed without raising canceled, whereas the Input System cancels an
            // in-progress action when its map is disabled.
            foreach (var action in actions) action.value = Vector2.zero;
        }

        internal static void Reset()
        {
            enabledMaps.Clear();
            controls.Clear();
        }

        internal static float Read(string path) => controls.TryGetValue(path, out var v) ? v.x : 0f;

        // The stand-in's devices: sets a control ("<Keyboard>/w", "<Mouse>/delta") and drives the actions bound to it.
        internal static void Set(string path, Vector2 value)
        {
            controls[path] = value;
            foreach (var action in enabledMaps.ToList().SelectMany(m => m.actions).ToList())
            {
                if (action.bindings.Contains(path) || action.parts.ContainsValue(path)) action.Update(action.parts.Count > 0 ? action.Composite() : value);
            }
        }
    }

    public class InputAction
    {
        public struct CallbackContext
        {
            internal InputAction action;

            public T ReadValue<T>() where T : struct => action.ReadValue<T>();
        }

        internal readonly List<string> bindings = new List<string>();
        internal readonly Dictionary<string, string> parts = new Dictionary<string, string>();
        internal Vector2 value;

        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public CompositeSyntax AddCompositeBinding(string composite) => new CompositeSyntax { action = this };

        public T ReadValue<T>() where T : struct => (T)(typeof(T) == typeof(float) ? (object)value.x : value);

        internal Vector2 Composite()
        {
            float Part(string part) => parts.TryGetValue(part, out var path) ? InputActionMap.Read(path) : 0f;
            return new Vector2(Part("Right") - Part("Left"), Part("Up") - Part("Down")).normalized;
        }

        // Performed when the value changes and is not zero; canceled when it is back to zero.
        internal void Update(Vector2 newValue)
        {
            if (newValue == value) return;
            value = newValue;
            var context = new CallbackContext { action = this };
            StandIn.Guard(() => (value == Vector2.zero ? canceled : performed)?.Invoke(context));
        }

        public struct CompositeSyntax
        {
            internal InputAction action;

            public CompositeSyntax With(string part, string binding)
            {
                action.parts[part] = binding;
                return this;
            }
        }
    }
}
