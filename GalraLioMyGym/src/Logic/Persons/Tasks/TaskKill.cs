/*
 * Asks the person manager to kill the person on activation, then stays Running and refuses
 * interruption.
 */
namespace GalraLio.MyGym.Logic.Persons.Tasks {
    public class TaskKill : Task {
        protected override bool isInterruptable { get { return false; } }

        protected override void OnActivated() {
            Person.PersonManager.KillCharacterRequest(Person.id);
        }

        protected override UpdateResult OnUpdate(float dt) {
            return UpdateResult.Running;
        }
    }
}
