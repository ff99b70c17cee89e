/*
 * A PlayMaker state action that, when this OnEnter runs, fills its [Inject] properties from the
 * GameModeContext held by the GameModeRoot found in the scene.
 */
using HutongGames.PlayMaker;

namespace GalraLio.MyGym.Core.Strange.PlayMaker
{
    public class InjectableFsmStateAction : FsmStateAction
    {
        public override void OnEnter()
        {
            GameModeContext parentContext = UnityEngine.Object.FindObjectOfType<GameModeRoot>().context as GameModeContext;
            // Throws when the root's context is not a GameModeContext, because there is then no
            // binder to inject from.
            if (parentContext == null)
            {
                throw new System.Exception("Can not find Game Context for performing bindings");
            }
            // Passing false skips constructor injection, so only the members of this existing
            // instance are filled.
            parentContext.injectionBinder.injector.Inject(this, false);
        }
    }
}
