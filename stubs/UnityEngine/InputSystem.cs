// Stand-in for Unity's Input System package, not its code: an action asset read from its .inputactions
// JSON, maps and actions with one binding each and its override, and the keyboard and mouse, whose
// controls the host presses and releases by path (<Keyboard>/space, <Mouse>/leftButton).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    public class InputActionAsset : Object
    {
        readonly List<InputActionMap> _maps = new List<InputActionMap>();

        public static InputActionAsset FromJson(string json)
        {
            var asset = new InputActionAsset();
            JsonElement root = JsonDocument.Parse(json).RootElement;
            asset.name = root.GetProperty("name").GetString();
            foreach (JsonElement map in root.GetProperty("maps").EnumerateArray())
            {
                var actionMap = new InputActionMap(map.GetProperty("name").GetString());
                foreach (JsonElement action in map.GetProperty("actions").EnumerateArray())
                    actionMap.actions.Add(new InputAction(action.GetProperty("name").GetString()));
                foreach (JsonElement binding in map.GetProperty("bindings").EnumerateArray())
                    actionMap.FindAction(binding.GetProperty("action").GetString()).path = binding.GetProperty("path").GetString();
                asset._maps.Add(actionMap);
            }
            return asset;
        }

        /// <summary>
        /// Matches the name exactly and never an id, whereas Unity also accepts the map's id and
        /// compares names without regard to case.
        /// </summary>
        public InputActionMap FindActionMap(string nameOrId) => _maps.FirstOrDefault(m => m.name == nameOrId);
    }

    public class InputActionMap
    {
        internal readonly List<InputAction> actions = new List<InputAction>();

        internal InputActionMap(string name) { this.name = name; }

        public string name { get; }
        public InputAction FindAction(string nameOrId) => actions.FirstOrDefault(a => a.name == nameOrId);
    }

    public class InputAction
    {
        /// <summary>
        /// Empty here, so handlers get no value or phase, unlike Unity's context, which carries
        /// both.
        /// </summary>
        public struct CallbackContext { }

        internal string path = "";
        internal bool held;

        internal InputAction(string name) { this.name = name; }

        public string name { get; }
        internal bool enabled { get; private set; }
        internal string overridePath { get; private set; }
        internal string effectivePath => overridePath ?? path;

        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void Enable()
        {
            enabled = true;
            if (!InputState.actions.Contains(this)) InputState.actions.Add(this);
        }

        public void Disable() => enabled = false;
        public void ApplyBindingOverride(string newPath) => overridePath = newPath;
        public void RemoveAllBindingOverrides() => overridePath = null;

        internal void Raise(bool down)
        {
            held = down;
            (down ? performed : canceled)?.Invoke(default);
        }
    }

    public class ButtonControl
    {
        internal int pressedFrame = -1;

        internal bool isPressed { get; set; }
        public bool wasPressedThisFrame => pressedFrame == Engine.frameCount;
    }

    public class Keyboard
    {
        /// <summary>
        /// Never null here; in Unity, Keyboard.current and Mouse.current are null when no such
        /// device is present.
        /// </summary>
        public static Keyboard current { get; } = new Keyboard();
        public ButtonControl anyKey { get; } = new ButtonControl();
    }

    public class Mouse
    {
        public static Mouse current { get; } = new Mouse();
        public ButtonControl leftButton => InputState.Control("<Mouse>/leftButton");
        public ButtonControl rightButton => InputState.Control("<Mouse>/rightButton");
        public ButtonControl middleButton => InputState.Control("<Mouse>/middleButton");
    }

    /// <summary>
    /// The devices' state. A control pressed between frames reads as pressed this frame during the next
    /// frame; an enabled action bound to it is performed at once, and canceled when it is released.
    /// </summary>
    public static class InputState
    {
        internal static readonly List<InputAction> actions = new List<InputAction>();
        static readonly Dictionary<string, ButtonControl> _controls = new Dictionary<string, ButtonControl>();

        internal static ButtonControl Control(string path) =>
            _controls.TryGetValue(path, out ButtonControl control) ? control : _controls[path] = new ButtonControl();

        public static void Press(string path)
        {
            ButtonControl control = Control(path);
            if (control.isPressed) return;
            control.isPressed = true;
            control.pressedFrame = Engine.frameCount + 1;
            if (path.StartsWith("<Keyboard>/")) Keyboard.current.anyKey.pressedFrame = control.pressedFrame;
            foreach (InputAction action in actions.ToArray())
                if (action.enabled && action.effectivePath == path) action.Raise(true);
        }

        public static void Release(string path)
        {
            Control(path).isPressed = false;
            foreach (InputAction action in actions.ToArray())
                if (action.held && action.effectivePath == path) action.Raise(false);
        }

        internal static void Reset()
        {
            actions.Clear();
            _controls.Clear();
            Keyboard.current.anyKey.pressedFrame = -1;
        }
    }
}
