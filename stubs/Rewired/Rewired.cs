// Stand-in for the Rewired input plug-in: players, joysticks fed by the host, per-frame button/axis state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
    public enum ControllerType { Keyboard, Mouse, Joystick, Custom }

    public class ControllerStatusChangedEventArgs : EventArgs
    {
        public string name { get; }
        public int controllerId { get; }
        public ControllerType controllerType { get; }
        public ControllerStatusChangedEventArgs(string name, int controllerId, ControllerType controllerType)
        { this.name = name; this.controllerId = controllerId; this.controllerType = controllerType; }
    }

    public static class ReInput
    {
        /// <summary>
        /// Always true and writable here, unlike Rewired, which reports ready only once its input
        /// manager has initialized.
        /// </summary>
        public static bool isReady = true;
        public static PlayerHelper players { get; private set; }
        public static ControllerHelper controllers { get; private set; }
        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;
        static int nextJoystickId;

        static ReInput() { Configure(1); }

        // Host hook: fresh start with playerCount players, no joysticks, no event subscribers.
        public static void Configure(int playerCount)
        {
            isReady = true;
            players = new PlayerHelper(playerCount);
            controllers = new ControllerHelper();
            ControllerConnectedEvent = null;
            ControllerDisconnectedEvent = null;
            nextJoystickId = 0;
        }

        // Host hook: plugs in a joystick, assigns it to the player (if that player exists) and raises ControllerConnectedEvent.
        public static Joystick ConnectJoystick(string name, int playerId)
        {
            var j = new Joystick(name, nextJoystickId++);
            controllers.joysticks.Add(j);
            var p = players.GetPlayer(playerId);
            if (p != null) { j.player = p; p.joysticks.Add(j); }
            ControllerConnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(name, j.id, ControllerType.Joystick));
            return j;
        }

        // Host hook: unplugs the joystick and raises ControllerDisconnectedEvent.
        public static void DisconnectJoystick(Joystick joystick)
        {
            if (joystick == null || !controllers.joysticks.Remove(joystick)) return;
            joystick.player?.joysticks.Remove(joystick);
            joystick.player = null;
            ControllerDisconnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(joystick.name, joystick.id, ControllerType.Joystick));
        }

        public class PlayerHelper
        {
            readonly Player[] list;
            internal PlayerHelper(int count)
            {
                list = new Player[Math.Max(0, count)];
                for (int i = 0; i < list.Length; i++) list[i] = new Player(i);
            }
            public int playerCount => list.Length;
            public Player GetPlayer(int playerId) => playerId >= 0 && playerId < list.Length ? list[playerId] : null;
        }

        public class ControllerHelper
        {
            internal readonly List<Joystick> joysticks = new List<Joystick>();
            public int joystickCount => joysticks.Count;
            public string[] GetJoystickNames() => joysticks.Select(j => j.name).ToArray();
        }
    }

    // A value whose change set between frames takes effect in the next frame.
    class FrameValue
    {
        float prev, cur;
        int frame;
        public float At(int f) => f >= frame ? cur : prev;
        public void Set(float v)
        {
            int now = UnityEngine.Time.frameCount;
            prev = At(now); cur = v; frame = now + 1;
        }
    }

    public class Joystick
    {
        public string name { get; }
        public int id { get; }
        internal Player player;
        /// <summary>
        /// Each joystick starts with one enabled map under category 0, layout 0, and actions are
        /// not bound to maps: while any map is enabled, every action reads. In Rewired, only the
        /// actions bound in an enabled map do.
        /// </summary>
        internal readonly Dictionary<(int, int), bool> maps = new Dictionary<(int, int), bool> { { (0, 0), true } };
        readonly Dictionary<string, FrameValue> buttons = new Dictionary<string, FrameValue>();
        readonly Dictionary<string, FrameValue> axes = new Dictionary<string, FrameValue>();
        internal Joystick(string name, int id) { this.name = name; this.id = id; }

        // Host hooks: input for an action, effective from the next frame.
        public void SetButton(string action, bool pressed) => Get(buttons, action).Set(pressed ? 1f : 0f);
        public void SetAxis(string action, float value) => Get(axes, action).Set(value);

        static FrameValue Get(Dictionary<string, FrameValue> d, string action)
        {
            if (!d.TryGetValue(action, out var v)) d[action] = v = new FrameValue();
            return v;
        }

        internal bool MapsEnabled => maps.Values.Any(e => e);
        float Button(string a, int f) => buttons.TryGetValue(a, out var v) ? v.At(f) : 0f;
        float AxisRaw(string a, int f) => axes.TryGetValue(a, out var v) ? v.At(f) : 0f;
        internal float Axis(string a, int f)
        {
            float ax = AxisRaw(a, f), b = Button(a, f);
            return Math.Abs(b) > Math.Abs(ax) ? b : ax;
        }
        internal bool Pressed(string a, int f) => Button(a, f) > 0f || AxisRaw(a, f) > 0.5f;
        internal bool NegativePressed(string a, int f) => AxisRaw(a, f) < -0.5f;
    }

    public class Player
    {
        public int id { get; }
        public ControllerHelper controllers { get; }
        internal readonly List<Joystick> joysticks = new List<Joystick>();
        internal Player(int id) { this.id = id; controllers = new ControllerHelper(this); }

        static int Frame => UnityEngine.Time.frameCount;
        bool Any(Func<Joystick, int, bool> test, int f) => joysticks.Any(j => j.MapsEnabled && test(j, f));
        bool Down(Func<Joystick, int, bool> test) => Any(test, Frame) && !Any(test, Frame - 1);
        bool Up(Func<Joystick, int, bool> test) => !Any(test, Frame) && Any(test, Frame - 1);

        public float GetAxis(string actionName)
        {
            float best = 0f;
            foreach (var j in joysticks)
                if (j.MapsEnabled) { float v = j.Axis(actionName, Frame); if (Math.Abs(v) > Math.Abs(best)) best = v; }
            return best;
        }
        public bool GetButton(string actionName) => Any((j, f) => j.Pressed(actionName, f), Frame);
        public bool GetButtonDown(string actionName) => Down((j, f) => j.Pressed(actionName, f));
        public bool GetButtonUp(string actionName) => Up((j, f) => j.Pressed(actionName, f));
        public bool GetNegativeButton(string actionName) => Any((j, f) => j.NegativePressed(actionName, f), Frame);
        public bool GetNegativeButtonDown(string actionName) => Down((j, f) => j.NegativePressed(actionName, f));
        public bool GetNegativeButtonUp(string actionName) => Up((j, f) => j.NegativePressed(actionName, f));

        public class ControllerHelper
        {
            readonly Player player;
            public MapHelper maps { get; }
            internal ControllerHelper(Player p) { player = p; maps = new MapHelper(p); }
            public int joystickCount => player.joysticks.Count;
        }

        // Only joysticks exist in this stand-in, so Keyboard/Mouse/Custom map changes have no device to act on.
        public class MapHelper
        {
            readonly Player player;
            internal MapHelper(Player p) { player = p; }
            public void SetAllMapsEnabled(bool state, ControllerType controllerType)
            {
                if (controllerType != ControllerType.Joystick) return;
                foreach (var j in player.joysticks)
                    foreach (var k in j.maps.Keys.ToList()) j.maps[k] = state;
            }
            public void SetMapsEnabled(bool state, ControllerType controllerType, int categoryId, int layoutId)
            {
                if (controllerType != ControllerType.Joystick) return;
                // Adds an entry for any category and layout, so enabling one that was never loaded
                // turns the joystick's input on, unlike Rewired, which changes only the maps a
                // controller has.
                foreach (var j in player.joysticks) j.maps[(categoryId, layoutId)] = state;
            }
        }
    }
}
