using System;
using System.Collections.Generic;

namespace IndieEngine.Components
{
    /// <summary>
    /// Holds one instance per state type; the first state added is the current one. Until the
    /// first Update a Shift only picks the current state (the last one wins), and that state's
    /// OnEnter(null) runs on the first Update; from then on Shift is synchronous.
    /// </summary>
    public class StateMachineComponent : Component
    {
        public class State
        {
            protected StateMachineComponent machine;

            public State(StateMachineComponent machine)
            {
                this.machine = machine;
            }

            public virtual void OnEnter(State previousState)
            {
            }

            public virtual void OnLeave(State nextState)
            {
            }

            public virtual void Update(TimeSpan timeSpan)
            {
            }

            public virtual void ProcessAction(string action)
            {
            }

            public void Shift(Type stateType)
            {
                machine.Shift(stateType);
            }

            /// <summary>
            /// True once this state has been active for at least the given seconds.
            /// </summary>
            public bool After(float seconds)
            {
                return machine.TimeInActiveState >= seconds;
            }

            /// <summary>
            /// True only in the update in which the time in this state reaches the given seconds;
            /// AfterOnce(0) is true in the first update after entering.
            /// </summary>
            public bool AfterOnce(float seconds)
            {
                return machine.previousTime < seconds && machine.TimeInActiveState >= seconds;
            }

            public T MachineAs<T>() where T : class
            {
                return machine as T;
            }

            public T As<T>() where T : class
            {
                return this as T;
            }
        }

        readonly List<State> states = new List<State>();
        bool entered;
        bool fresh = true;
        float previousTime = -1;

        public State CurrentState { get; private set; }

        public float TimeInActiveState { get; private set; }

        public StateMachineComponent()
            : base(null)
        {
        }

        public StateMachineComponent(GameObject owner)
            : base(owner)
        {
        }

        public void AddState(State state)
        {
            states.Add(state);
            if (CurrentState == null)
            {
                CurrentState = state;
            }
        }

        public T FindStateByType<T>() where T : State
        {
            foreach (State state in states)
            {
                if (state is T)
                {
                    return (T)state;
                }
            }
            return null;
        }

        /// <summary>
        /// Leaves the current state and enters the registered state of the given type, even when
        /// it is the current one; a type never added is ignored.
        /// </summary>
        public void Shift(Type stateType)
        {
            State next = states.Find(s => s.GetType() == stateType);
            if (next == null)
            {
                return;
            }
            State previous = CurrentState;
            if (!entered)
            {
                CurrentState = next;
                return;
            }
            if (previous != null)
            {
                previous.OnLeave(next);
            }
            CurrentState = next;
            TimeInActiveState = 0;
            previousTime = -1;
            fresh = true;
            next.OnEnter(previous);
        }

        public override void Update(TimeSpan timeSpan)
        {
            base.Update(timeSpan);
            if (CurrentState == null)
            {
                return;
            }
            if (!entered)
            {
                entered = true;
                CurrentState.OnEnter(null);
            }
            if (!fresh)
            {
                previousTime = TimeInActiveState;
            }
            fresh = false;
            TimeInActiveState += (float)timeSpan.TotalSeconds;
            CurrentState.Update(timeSpan);
        }

        /// <summary>
        /// Updates the machine on demand (used for machines without an owner).
        /// </summary>
        public void SynchronousUpdate(TimeSpan timeSpan)
        {
            Update(timeSpan);
        }

        public void ProcessAction(string action)
        {
            if (CurrentState != null)
            {
                CurrentState.ProcessAction(action);
            }
        }

    }
}
