using System.Collections.Generic;

namespace Arands.GameState
{
    /// <summary>
    /// The registered screens by name and the active stack (bottom first). Registration takes
    /// effect at once; stack changes are queued and applied by ProcessAddRemoveInserts, which the
    /// engine also runs around each frame's update. Safe to call from a loader thread.
    /// </summary>
    public class GameScreenManager
    {
        struct Change
        {
            public GameScreen Screen;
            // Places below the top to insert at; -1 takes the screen off.
            public int FromTop;
        }

        readonly object sync = new object();
        readonly List<Change> pending = new List<Change>();
        readonly List<GameScreen> frame = new List<GameScreen>();

        public Dictionary<string, GameScreen> AllStates { get; } = new Dictionary<string, GameScreen>();
        public List<GameScreen> ActiveStates { get; } = new List<GameScreen>();
        public int ActiveStateCount { get { return ActiveStates.Count; } }

        public GameScreen this[string name]
        {
            get
            {
                lock (sync)
                {
                    GameScreen s;
                    AllStates.TryGetValue(name, out s);
                    return s;
                }
            }
        }

        /// <summary>Registers the screen under the name, replacing (and taking off the stack) any other.</summary>
        public void Add(string name, GameScreen screen)
        {
            lock (sync)
            {
                GameScreen old;
                if (AllStates.TryGetValue(name, out old) && old != screen)
                    pending.Add(new Change { Screen = old, FromTop = -1 });
                AllStates[name] = screen;
                screen.Name = name;
            }
        }

        /// <summary>Unregisters the screen; if it is active it is deactivated and taken off the stack.</summary>
        public void Remove(string name)
        {
            GameScreen s;
            lock (sync)
            {
                if (!AllStates.TryGetValue(name, out s))
                    return;
                AllStates.Remove(name);
            }
            Queue(s, -1);
            s.Removed();
        }

        public T GetScreen<T>() where T : GameScreen
        {
            lock (sync)
                foreach (GameScreen s in AllStates.Values)
                    if (s is T)
                        return (T)s;
            return null;
        }

        public T GetScreen<T>(string name) where T : GameScreen
        {
            return this[name] as T;
        }

        /// <summary>The highest active screen of the type, or null.</summary>
        public T GetActiveScreen<T>() where T : GameScreen
        {
            lock (sync)
                for (int i = ActiveStates.Count - 1; i >= 0; i--)
                    if (ActiveStates[i] is T)
                        return (T)ActiveStates[i];
            return null;
        }

        /// <summary>The highest screen on the stack that is activated: one whose OnDeactivate is running no longer counts.</summary>
        public GameScreen PeekState()
        {
            lock (sync)
                return ActiveStates.FindLast(s => s.IsActivated);
        }

        // The stack changes by name move screens without their activation callbacks.
        public void PushState(string name)
        {
            InsertState(name, 0);
        }

        public void InsertState(string name, int index)
        {
            GameScreen s = this[name];
            if (s == null)
                return;
            s.SetOnStack(true);
            Queue(s, index);
        }

        public void PopState(string name)
        {
            GameScreen s = this[name];
            if (s == null || !s.IsActivated)
                return;
            s.SetOnStack(false);
            Queue(s, -1);
        }

        /// <summary>Whether the screen is on the active stack once the queued changes are applied.</summary>
        internal bool IsOnStack(GameScreen screen)
        {
            lock (sync)
            {
                int last = pending.FindLastIndex(c => c.Screen == screen);
                return last >= 0 ? pending[last].FromTop >= 0 : ActiveStates.Contains(screen);
            }
        }

        internal void Queue(GameScreen screen, int fromTop)
        {
            lock (sync)
                pending.Add(new Change { Screen = screen, FromTop = fromTop });
        }

        public void ProcessAddRemoveInserts()
        {
            lock (sync)
            {
                foreach (Change c in pending)
                {
                    ActiveStates.Remove(c.Screen);
                    if (c.FromTop >= 0)
                        ActiveStates.Insert(System.Math.Max(0, ActiveStates.Count - c.FromTop), c.Screen);
                }
                pending.Clear();
            }
        }

        void Snapshot()
        {
            lock (sync)
            {
                frame.Clear();
                frame.AddRange(ActiveStates);
            }
        }

        /// <summary>Updates the screens from the top down while they pass updates on, then counts down timed deactivations.</summary>
        internal void Update(float dt)
        {
            ProcessAddRemoveInserts();
            Snapshot();
            // A screen that stops passing updates on during its own update does so from the next
            // frame, so the screens below see the frame it was passing them.
            for (int i = frame.Count - 1; i >= 0; i--)
            {
                if (!frame[i].IsActivated)
                    continue;
                bool pass = frame[i].PassUpdate;
                frame[i].Update();
                if (!pass)
                    break;
            }
            foreach (GameScreen s in frame)
                s.UpdateDeactivation(dt);
            ProcessAddRemoveInserts();
        }

        /// <summary>Draws, bottom first, the screens seen from the top through those that pass drawing on.</summary>
        internal void Draw()
        {
            Snapshot();
            int first = frame.Count - 1;
            while (first > 0 && (!frame[first].IsActivated || frame[first].PassDraw))
                first--;
            for (int i = System.Math.Max(first, 0); i < frame.Count; i++)
                if (frame[i].IsActivated)
                    frame[i].Draw();
        }
    }
}
