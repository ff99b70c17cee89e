// Stand-in for PlayMaker (HutongGames.PlayMaker): a small finite state machine. A PlayMakerFSM
// component holds an Fsm with named states; each state runs its actions (OnEnter, then OnUpdate
// each frame until they call Finish, OnExit when left); Fsm.Event switches state by the state's
// transitions (or the global ones), and a state whose actions have all finished sends FINISHED.
// The FSM variables (FsmFloat, FsmInt, ...) hold values by name. States are built in code
// (AddState/AddTransition), since no PlayMaker assets exist here; a copy of a PlayMakerFSM
// (Instantiate) gets the graph, as Unity's does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public class FsmEvent
    {
        static readonly Dictionary<string, FsmEvent> events = new Dictionary<string, FsmEvent>();

        public FsmEvent(string name) { Name = name; }

        public string Name { get; private set; }

        public static FsmEvent Finished { get; } = GetFsmEvent("FINISHED");

        /// <summary>The event of that name (made on first use).</summary>
        public static FsmEvent GetFsmEvent(string eventName)
        {
            FsmEvent e;
            if (!events.TryGetValue(eventName, out e)) events[eventName] = e = new FsmEvent(eventName);
            return e;
        }

        public override string ToString() { return Name; }
    }

    public class FsmTransition
    {
        public FsmEvent FsmEvent { get; set; }
        public string ToState { get; set; }
    }

    public class FsmState
    {
        readonly List<FsmTransition> transitions = new List<FsmTransition>();

        public FsmState(Fsm fsm, string name, FsmStateAction[] actions)
        {
            Fsm = fsm;
            Name = name;
            Actions = actions ?? new FsmStateAction[0];
            foreach (var a in Actions) { a.Fsm = fsm; a.State = this; }
        }

        public Fsm Fsm { get; private set; }
        public string Name { get; private set; }
        public FsmStateAction[] Actions { get; private set; }
        public FsmTransition[] Transitions { get { return transitions.ToArray(); } }

        public FsmState AddTransition(string eventName, string toState)
        {
            transitions.Add(new FsmTransition { FsmEvent = FsmEvent.GetFsmEvent(eventName), ToState = toState });
            return this;
        }

        internal FsmTransition Find(FsmEvent e)
        {
            return transitions.FirstOrDefault(t => t.FsmEvent != null && t.FsmEvent.Name == e.Name);
        }
    }

    public class Fsm
    {
        readonly List<FsmState> states = new List<FsmState>();
        readonly List<FsmTransition> globalTransitions = new List<FsmTransition>();
        int switchCount;

        public Fsm() { Variables = new FsmVariables(); }

        public string Name { get; set; } = "FSM";
        public MonoBehaviour Owner { get; internal set; }
        public GameObject GameObject { get { return Owner != null ? Owner.gameObject : null; } }
        public FsmVariables Variables { get; private set; }
        public FsmState[] States { get { return states.ToArray(); } }
        public string StartState { get; set; }
        public FsmState ActiveState { get; private set; }
        public string ActiveStateName { get { return ActiveState != null ? ActiveState.Name : string.Empty; } }
        public bool Started { get; private set; }

        public FsmState AddState(string name, params FsmStateAction[] actions)
        {
            var s = new FsmState(this, name, actions);
            states.Add(s);
            if (StartState == null) StartState = name;
            return s;
        }

        public void AddGlobalTransition(string eventName, string toState)
        {
            globalTransitions.Add(new FsmTransition { FsmEvent = FsmEvent.GetFsmEvent(eventName), ToState = toState });
        }

        public FsmState GetState(string stateName) { return states.FirstOrDefault(s => s.Name == stateName); }

        /// <summary>Takes the graph of another machine (a prefab's, in a copy of it): its states with new
        /// actions of the same classes and public fields, their transitions and the global ones.</summary>
        internal void CopyGraph(Fsm source)
        {
            foreach (var s in source.states)
            {
                var state = AddState(s.Name, s.Actions.Select(a => a.Copy()).ToArray());
                foreach (var t in s.Transitions) state.AddTransition(t.FsmEvent.Name, t.ToState);
            }
            globalTransitions.AddRange(source.globalTransitions);
            StartState = source.StartState;
        }

        /// <summary>Enters the start state.</summary>
        public void Start()
        {
            if (Started) return;
            Started = true;
            var start = GetState(StartState);
            if (start != null) SwitchState(start);
        }

        /// <summary>Leaves the active state and stops.</summary>
        public void Stop()
        {
            if (ActiveState != null) ExitState(ActiveState);
            ActiveState = null;
            Started = false;
        }

        public void Event(string fsmEventName)
        {
            if (!string.IsNullOrEmpty(fsmEventName)) Event(FsmEvent.GetFsmEvent(fsmEventName));
        }

        /// <summary>Takes the active state's transition for the event (else a global one); no match, no change.</summary>
        public void Event(FsmEvent fsmEvent)
        {
            if (fsmEvent == null) return;
            FsmTransition t = ActiveState != null ? ActiveState.Find(fsmEvent) : null;
            if (t == null) t = globalTransitions.FirstOrDefault(g => g.FsmEvent.Name == fsmEvent.Name);
            if (t == null) return;
            var to = GetState(t.ToState);
            if (to == null) throw new InvalidOperationException("FSM " + Name + ": no state '" + t.ToState + "' for event " + fsmEvent.Name + ".");
            if (!Started) Started = true;
            SwitchState(to);
        }

        public void SetState(string stateName)
        {
            var to = GetState(stateName);
            if (to != null) SwitchState(to);
        }

        /// <summary>Runs OnUpdate of the active state's unfinished actions; FINISHED once all are done.</summary>
        public void Update()
        {
            var state = ActiveState;
            if (state == null) return;
            int count = switchCount;
            foreach (var a in state.Actions)
            {
                if (!a.Enabled || a.Finished) continue;
                a.OnUpdate();
                if (switchCount != count) return;
            }
            CheckFinished(state);
        }

        void SwitchState(FsmState to)
        {
            switchCount++;
            if (ActiveState != null) ExitState(ActiveState);
            ActiveState = to;
            int count = switchCount;
            foreach (var a in to.Actions)
            {
                a.Active = a.Enabled;
                a.Finished = !a.Enabled;
            }
            foreach (var a in to.Actions)
            {
                if (!a.Enabled) continue;
                a.OnEnter();
                // an action may have sent an event that left this state
                if (switchCount != count) return;
            }
            CheckFinished(to);
        }

        void CheckFinished(FsmState state)
        {
            // with no FINISHED transition the machine rests in this state
            if (ActiveState == state && state.Actions.All(a => a.Finished))
                Event(FsmEvent.Finished);
        }

        void ExitState(FsmState state)
        {
            foreach (var a in state.Actions)
            {
                if (!a.Active) continue;
                a.Active = false;
                a.OnExit();
            }
        }
    }

    /// <summary>An action of a state. Finish() marks it done; an action not finished keeps getting OnUpdate.</summary>
    public abstract class FsmStateAction
    {
        public Fsm Fsm { get; internal set; }
        public FsmState State { get; internal set; }
        public GameObject Owner { get { return Fsm != null ? Fsm.GameObject : null; } }
        public bool Enabled { get; set; } = true;
        public bool Active { get; internal set; }
        public bool Finished { get; internal set; }

        public virtual void Reset() { }
        public virtual void OnEnter() { }
        public virtual void OnUpdate() { }
        public virtual void OnExit() { }

        public void Finish()
        {
            Finished = true;
        }

        /// <summary>A new action of this class with this one's public fields (those Unity keeps).</summary>
        internal FsmStateAction Copy()
        {
            var copy = (FsmStateAction)Activator.CreateInstance(GetType());
            foreach (var f in GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public)) f.SetValue(copy, f.GetValue(this));
            return copy;
        }
    }

    /// <summary>The FSM variables by name; a variable asked for that does not exist yet is made.</summary>
    public class FsmVariables
    {
        readonly Dictionary<string, NamedVariable> variables = new Dictionary<string, NamedVariable>();

        T Get<T>(string name) where T : NamedVariable, new()
        {
            NamedVariable v;
            if (variables.TryGetValue(name, out v))
            {
                var typed = v as T;
                if (typed == null) throw new InvalidCastException("FSM variable '" + name + "' is a " + v.GetType().Name + ", not a " + typeof(T).Name + ".");
                return typed;
            }
            var made = new T { Name = name };
            variables[name] = made;
            return made;
        }

        public FsmFloat GetFsmFloat(string name) { return Get<FsmFloat>(name); }
        public FsmInt GetFsmInt(string name) { return Get<FsmInt>(name); }
        public FsmBool GetFsmBool(string name) { return Get<FsmBool>(name); }
        public FsmString GetFsmString(string name) { return Get<FsmString>(name); }
        public FsmGameObject GetFsmGameObject(string name) { return Get<FsmGameObject>(name); }
        public FsmObject GetFsmObject(string name) { return Get<FsmObject>(name); }
        public FsmVector2 GetFsmVector2(string name) { return Get<FsmVector2>(name); }
        public FsmVector3 GetFsmVector3(string name) { return Get<FsmVector3>(name); }
        public FsmArray GetFsmArray(string name) { return Get<FsmArray>(name); }
    }
}
