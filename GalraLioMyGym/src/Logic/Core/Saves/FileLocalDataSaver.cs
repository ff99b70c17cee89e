/*
 * Persists the client id and profile id as JSON in "localdata.dat", inside a directory that
 * subclasses supply through DataLocation. TryRestore reads the file and copies both ids into the
 * given object. It returns false on any exception, such as a missing file or bad JSON. Save writes
 * the same two fields, then calls the OnFileSaved hook.
 */
using System;
using System.IO;
using System.Text;
using FileSystem;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace GalraLio.MyGym.Logic.Core.Saves
{
	// ────────────────────────────────────────────────────────────────────────────────
	public abstract class FileLocalDataSaver : ILocalDataSaver
	{
		private const string Filename = "localdata.dat";

		protected abstract string DataLocation { get; }

		protected string FullPath => DataLocation + Path.DirectorySeparatorChar + Filename;
		

		// ────────────────────────────────────────────────────────────────────────────────
		public bool TryRestore(LocallySavedData data)
		{
			try
			{
				var bytes = File.ReadAllBytes(FullPath);
				// Encoding.Unicode is UTF-16 little-endian, which must match the encoding used in
				// Save.
				var text = Encoding.Unicode.GetString(bytes);
				var localSave = JsonConvert.DeserializeObject<LocalDataSave>(text);
				data.InitWithClientId(localSave.ClientId);
				// If this call throws, the client id set just above stays in data even though the
				// method returns false.
				data.SetProfileId(localSave.ProfileId);
			}
			catch (Exception e)
			{
				Debug.LogWarning($"Got exception: {e}");
				return false;
			}

			return true;
		}

		public void Save(LocallySavedData data)
		{
			var localSave = new LocalDataSave
			{
				ClientId = data.ClientId,
				ProfileId = data.ProfileId
			};
			var text = JObject.FromObject(localSave).ToString();
			var bytes = Encoding.Unicode.GetBytes(text);
			FileHelpers.SafeWriteFile(bytes, FullPath);
			OnFileSaved();
		}

		/// <summary>
		/// Runs only after SafeWriteFile has returned. It does nothing unless a subclass overrides
		/// it.
		/// </summary>
		protected virtual void OnFileSaved()
		{
		}
	}
}
