/*
 * A task that asks the person manager to kill its person once activated, then stays running and
 * cannot be interrupted.
 */
namespace Logic.Persons.Tasks
{
	public class TaskKill : Task
	{
		public TaskKill(Person person) : base(person)
		{
		}

		protected override bool isInterruptable => false;

		protected override void OnActivated()
		{
			person.personManager.KillCharacterRequest(person.id);
		}

		protected override UpdateResult OnUpdate(float dt)
		{
			return UpdateResult.Running;
		}
	}
}
