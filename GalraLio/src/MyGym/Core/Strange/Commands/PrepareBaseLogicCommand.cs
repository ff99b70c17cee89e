/*
 * A Strange command with an empty Execute, used as the base that logic-preparation commands
 * extend.
 */
namespace GalraLio.MyGym.Core.Strange.Commands {
    using strange.extensions.command.impl;
    using GalraLio.MyGym.Core.Strange.Signals;
    using GalraLio.MyGym.Core.Strange;

    public class PrepareBaseLogicCommand : Command {
        public override void Execute() {
        }
    }
}
