/*
 * Splits a list of addons into their non-null game-context installers and logic initializers, and
 * records every addon's name.
 */
namespace GalraLio.MyGym.Modules
{
	using System.Collections.Generic;
	using System.Linq;
	using Logic.Serialization;

	public class GameContextInstallersHolder
	{
		/// <summary>
		/// Returns a new list on each call, so callers cannot change the stored list.
		/// </summary>
		public List<GameContextInstaller> Installers
			=> installers.ToList();

		public List<ILogicComponentInitializer> LogicInitializer
			=> logicInitializer.ToList();

		public List<string> ActiveAddons { get; private set; }

		private readonly List<GameContextInstaller> installers;
		private readonly List<ILogicComponentInitializer> logicInitializer;


		public GameContextInstallersHolder(List<IAddonInstaller> addons)
		{
			installers = addons.Select(installer => installer.GameContextInstaller)
				.Where(installer => installer != null)
				.ToList();

			logicInitializer = addons.Select(installer => installer.LogicInitializer)
				.Where(installer => installer != null)
				.ToList();

			// Names come from every addon, including those without installers.
			ActiveAddons = addons.Select(installer => installer.Name).ToList();
		}
	}
}
