// Stand-in for PlayMaker (global PlayMakerFSM): the component that owns an Fsm, starts it, runs its
// updates on the engine's frames and forwards SendEvent.
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    Fsm fsm;

    public Fsm Fsm
    {
        get
        {
            if (fsm == null) fsm = new Fsm();
            fsm.Owner = this;
            return fsm;
        }
    }

    public string FsmName { get { return Fsm.Name; } set { Fsm.Name = value; } }
    public FsmVariables FsmVariables { get { return Fsm.Variables; } }
    public string ActiveStateName { get { return Fsm.ActiveStateName; } }

    public void SendEvent(string eventName) { Fsm.Event(eventName); }

    void Start() { Fsm.Start(); }

    void Update()
    {
        if (!Fsm.Started) Fsm.Start();
        Fsm.Update();
    }

    void OnDestroy() { if (fsm != null) fsm.Stop(); }
}
