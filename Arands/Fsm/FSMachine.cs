using System.Collections.Generic;

namespace Arands.Fsm
{
    /// <summary>
    /// A state of an FSMachine. The machine calls OnExit on the old state and OnEnter on the new
    /// one when it changes state, and Update every frame on the current one.
    /// </summary>
    public class FState
    {
        public virtual void Initialize()
        {
        }

        public virtual void OnEnter(FState lastState)
        {
        }

        public virtual void OnExit(FState newState)
        {
        }

        public virtual void Update()
        {
        }
    }

    /// <summary>
    /// States are numbered in the order they are added. DefaultState, if set, is a global state
    /// updated every frame before the current one.
    /// </summary>
    public class FSMachine
    {
        public List<FState> States { get; } = new List<FState>();
        public FState DefaultState { get; set; }
        public int CurrentId { get; private set; } = -1;

        public FState CurrentState
        {
            get { return CurrentId >= 0 && CurrentId < States.Count ? States[CurrentId] : null; }
        }

        public void AddState(FState s)
        {
            States.Add(s);
        }

        public void Clear()
        {
            States.Clear();
            CurrentId = -1;
        }

        public void Initialize()
        {
            if (DefaultState != null)
                DefaultState.Initialize();
            foreach (FState s in States)
                s.Initialize();
        }

        /// <summary>An id past the last state leaves no current state until one is added.</summary>
        public void SetState(int id)
        {
            FState old = CurrentState;
            FState next = id >= 0 && id < States.Count ? States[id] : null;
            if (old != null)
                old.OnExit(next);
            CurrentId = id;
            if (next != null)
                next.OnEnter(old);
        }

        public void Update()
        {
            if (DefaultState != null)
                DefaultState.Update();
            FState current = CurrentState;
            if (current != null)
                current.Update();
        }
    }
}
