/*
 * Base setup step whose Execute does nothing; PrepareGameLogicCommand calls it first.
 */
using strange.extensions.command.impl;

namespace GalraLio.MyGym.Core.Strange.Commands
{
    public class PrepareBaseLogicCommand : Command
    {
        public override void Execute()
        {
        }
    }
}
