/*
 * Delays a Strange command sequence by ending the command only after a timed coroutine, run on the
 * injected global coroutine provider, finishes.
 */
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup {
    public class LongWaitDebugCommand : strange.extensions.command.impl.Command {
        #region Constructor
        public LongWaitDebugCommand() {
        }
        #endregion // Constructor

        #region Injections
		[Inject( "Global" )]
		public ICoroutineProvider Coroutiner { get; set; }
		#endregion // Injections

        #region Invoker
		/// <summary>
		/// Holds the command sequence for 15 seconds to simulate a slow startup step.
		/// </summary>
		public override void Execute() {
			// Without Retain the command would end as soon as Execute returns, letting the
			// sequence move on before the wait.
			this.Retain();
			this.Coroutiner.StartCoroutine( this.Coroutine() );
		}

		private System.Collections.IEnumerator Coroutine() {
			yield return new WaitForSeconds( 15f );
        	this.Release();
		}
		#endregion // Invoker
    }
}
