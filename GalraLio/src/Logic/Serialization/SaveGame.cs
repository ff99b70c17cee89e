/*
 * Keeps a fixed list of IPersistent objects in one save file and restores them. Saving builds a
 * JSON object with a "header" property first and then one property per persistent. It writes that
 * object through BSON, LZ4 and a CryptoStream into a temporary file, then swaps the temporary file
 * in with a backup. Loading reads the same chain back, or plain JSON text from a bundled resource,
 * checks the header version, hands each property to the persistent with that name, then reports
 * the time passed since the save. Requests come through ScheduleSave or ImmediateSaveTransaction,
 * TrySave performs queued requests when called, and currentOperation keeps a load and a save from
 * overlapping.
 */
using Core;
using Core.Encryption;
using Core.Network;
using Data;
using FileSystem;
using LZ4;
using Logic.Core;
using Logic.Serialization.Converters;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Converters;
using System;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Security.Cryptography;
using UnityEngine;
using View.UI;

namespace Logic.Serialization
{
    /// <summary>
    /// Passes itself as the StreamingContext context object in both directions, so code that reads
    /// that context during (de)serialization can reach the providers this interface exposes.
    /// </summary>
    public class SaveGame : ISaveGameConverterProvider
	{
		private enum CurrentOperation
		{
			None,
			Loading,
			Saving
		}

		/// <summary>
		/// Only affects logging, except that a failed FrameSave is retried after saveSoonDelay;
		/// ImmediateOptional marks a transaction that saves only when a save was already queued.
		/// </summary>
		private enum SaveType
		{
			FrameSave,
			AutoSave,
			Immediate,
			ImmediateOptional
		}

		public enum LoadResult
		{
			/// <summary>
			/// Skipped means no usable file was found, and Load then resets every persistent to
			/// defaults.
			/// </summary>
			Success,
			Failed,
			Skipped
		}

		/// <summary>
		/// Counted in bits; 128 / 8 = 16 bytes is both the length passed to EH.GK and the size a
		/// file must exceed before LoadFromFile reads it.
		/// </summary>
		private static readonly int encKeySize = 128;

		/// <summary>
		/// Seconds on Time.realtimeSinceStartup; also the retry delay after a failed TrySave.
		/// </summary>
		private static readonly float saveSoonDelay = 3f;

		private static readonly float firstSaveDelay = 3f;

		/// <summary>
		/// For a save file "game.dat" this gives "game.dat.tmp", and the backup template below
		/// gives "game.dat.bak".
		/// </summary>
		private static readonly string tempFileNameTemplate = "{0}.tmp";

		private static readonly string backupFileNameTemplate = "{0}.bak";

		private string saveFileName;

		private IPersistent[] persistentList;

		private Newtonsoft.Json.Converters.IsoDateTimeConverter isoDateTimeConverter;

		private Newtonsoft.Json.Converters.StringEnumConverter stringEnumConverter;

		/// <summary>
		/// Null when the key resource is missing or shorter than 8 bytes; Load and DoSave then
		/// always fail.
		/// </summary>
		private byte[] ekBytes;

		/// <summary>
		/// Set here for the rest of the session; no shown code clears it, and it blocks every save
		/// path.
		/// </summary>
		private bool saveForbiddenOnCriticalError;

		/// <summary>
		/// Starts true, so nothing is saved until Load succeeds or ChangeSaveGameBehaviour enables
		/// saving.
		/// </summary>
		private bool saveDisabled;

		private bool saveOnThisFrame;

		private bool saveGameExists;

		/// <summary>
		/// Zero means no timed save is pending; any positive value is a realtimeSinceStartup
		/// deadline.
		/// </summary>
		private float nextAutoSaveTime;

		private int dbgSaveIteration;

		/// <summary>
		/// Frame of the last successful save or of the last DoLoad, used so a frame save never runs
		/// twice in the same frame.
		/// </summary>
		private int lastSaveFrame;

		private CurrentOperation currentOperation;

		private IGameCore gameCore;

		public event Action onSaveGameCreated;

		/// <summary>
		/// A zero-length file counts as absent.
		/// </summary>
		public static bool Exists(string saveGameFullPath)
		{
			return File.Exists(saveGameFullPath) && new FileInfo(saveGameFullPath).Length > 0;
		}

		public bool isSaveGameExists => saveGameExists;

		public bool isSaveEnabled => !saveDisabled;

		IExerciseProvider ISaveGameConverterProvider.exerciseProvider
		{
			get
			{
				return gameCore.exerciseProvider;
			}
		}

		IEstateTypeProvider ISaveGameConverterProvider.estateTypeProvider
		{
			get
			{
				return gameCore.estateTypeProvider;
			}
		}

		JsonConverter ISaveGameConverterProvider.defaultEnumConverter
		{
			get
			{
				return (JsonConverter)this.stringEnumConverter;
			}
		}

		/// <summary>
		/// Fields are assigned before the null check, and a null or empty fileName is accepted here
		/// but makes every later load and save fail.
		/// </summary>
		public SaveGame(string fileName, IPersistent[] persistentList, IGameCore gameCore)
		{
			this.saveForbiddenOnCriticalError = false;
			this.saveDisabled = true;
			this.saveOnThisFrame = false;
			this.saveGameExists = false;
			this.nextAutoSaveTime = 0f;
			this.dbgSaveIteration = 0;
			this.lastSaveFrame = 0;
			this.currentOperation = CurrentOperation.None;
			this.saveFileName = fileName;
			this.persistentList = persistentList;
			this.gameCore = gameCore;
			if (persistentList == null)
			{
				throw new NullReferenceException("Argument 'persistentList' is null.");
			}
			this.isoDateTimeConverter = new Newtonsoft.Json.Converters.IsoDateTimeConverter();
			// Dates without an offset are read as UTC and all parsed dates are converted to UTC.
			this.isoDateTimeConverter.DateTimeStyles = DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal;
			// Seven fraction digits plus the K offset specifier keep full tick precision when
			// dates round-trip.
			this.isoDateTimeConverter.DateTimeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss.fffffffK";
			this.stringEnumConverter = new Newtonsoft.Json.Converters.StringEnumConverter();
			string path = ResourcePaths.Persistent.keysResFolder + ResourcePaths.Persistent.saveGameKeyResource;
			this.ekBytes = EKBytes(path);
			if (this.ekBytes != null)
			{
				// The raw resource bytes are replaced by EH.GK's result for K.sgs and a length of
				// 128 / 8 = 16; that result is what both file streams receive.
				this.ekBytes = EH.GK(this.ekBytes, K.sgs, SaveGame.encKeySize / 8);
			}
		}

		/// <summary>
		/// Returns true when saving is disabled or a save succeeded, and false when saving is
		/// forbidden, busy, not due or failed.
		/// </summary>
		public bool TrySave()
		{
			if (this.saveForbiddenOnCriticalError)
			{
				return false;
			}
			if (this.currentOperation != CurrentOperation.None)
			{
				Debug.LogFormat("Cannot save game: other operation ({0}) is in progress!", this.currentOperation);
				return false;
			}
			if (this.saveDisabled)
			{
				return true;
			}
			SaveType? saveType = null;
			if (this.saveOnThisFrame)
			{
				// For example, after a load on frame 100 a request made in that frame waits until
				// frame 101; the flag stays set meanwhile, so the autosave branch is not tried.
				if (Time.frameCount > this.lastSaveFrame)
				{
					saveType = SaveType.FrameSave;
				}
			}
			else if (this.nextAutoSaveTime > 0f && Time.realtimeSinceStartup >= this.nextAutoSaveTime)
			{
				saveType = SaveType.AutoSave;
			}
			if (saveType.HasValue)
			{
				// Both requests are cleared before saving, so one save satisfies them.
				this.saveOnThisFrame = false;
				this.nextAutoSaveTime = 0f;
				this.currentOperation = CurrentOperation.Saving;
				bool saved = DoSave(saveType.Value);
				this.currentOperation = CurrentOperation.None;
				if (saved)
				{
					// Notifications about a new save game fire only on the first success.
					if (!this.saveGameExists)
					{
						this.saveGameExists = true;
						PersistentCore.instance.NotifySaveGameCreated();
						Action action = this.onSaveGameCreated;
						if (action != null)
						{
							action();
						}
					}
					PersistentCore.instance.networkController.NotifySaveGameUpdated(updateNow: false);
					return true;
				}
				// A failed DoSave has also set saveDisabled, so TrySave keeps returning true
				// without saving until the failure dialog restores the old state.
				this.nextAutoSaveTime = Time.realtimeSinceStartup + SaveGame.saveSoonDelay;
			}
			return false;
		}

		public LoadResult Load(bool loadFromResource, bool ignoreTimePassed = false, NetworkFileTimeStamps networkFileTimeStamps = null)
		{
			if (this.currentOperation != CurrentOperation.None)
			{
				Debug.LogFormat("Cannot load game: other operation ({0}) is in progress! Game paused.", this.currentOperation);
				Debug.Break();
				return LoadResult.Failed;
			}
			bool wasSaveDisabled = this.saveDisabled;
			// Cleared before the key check; restored below for any non-success result.
			this.saveDisabled = false;
			if (this.ekBytes == null)
			{
				return LoadResult.Failed;
			}
			this.currentOperation = CurrentOperation.Loading;
			LoadResult loadResult = loadFromResource ? LoadFromResource() : LoadFromFile(networkFileTimeStamps, ignoreTimePassed);
			this.currentOperation = CurrentOperation.None;
			if (loadResult != LoadResult.Success)
			{
				this.saveDisabled = wasSaveDisabled;
			}
			// Every persistent receives defaults before any of them receives OnLoadSkipped.
			if (loadResult == LoadResult.Skipped)
			{
				foreach (IPersistent persistent in PersistentMultiIterator.Iterator(this.persistentList))
				{
					persistent.InitDefaultData();
				}
				foreach (IPersistent persistent in PersistentMultiIterator.Iterator(this.persistentList))
				{
					persistent.OnLoadSkipped();
				}
			}
			// A failed or skipped load leaves this false, so SaveOnThisFrame requests are ignored
			// until the first successful save.
			this.saveGameExists = (loadResult == LoadResult.Success);
			return loadResult;
		}

		public void ChangeSaveGameBehaviour(SaveGameBehaviour saveGameBehaviour)
		{
			switch (saveGameBehaviour)
			{
			case SaveGameBehaviour.SaveDisabled:
				if (!this.saveDisabled)
				{
					Debug.Log("Savegame is disabled.");
					this.saveDisabled = true;
				}
				break;
			case SaveGameBehaviour.SaveEnabled:
				if (this.saveDisabled)
				{
					Debug.Log("Savegame is enabled.");
					this.saveDisabled = false;
					// The first save of a new game waits firstSaveDelay seconds and drops any
					// frame request.
					if (!this.saveGameExists)
					{
						Debug.Log("First savegame, delaying save.");
						this.saveOnThisFrame = false;
						this.nextAutoSaveTime = Time.realtimeSinceStartup + SaveGame.firstSaveDelay;
					}
				}
				break;
			// One-way: nothing in this class undoes it.
			case SaveGameBehaviour.SaveForbidden:
				if (!this.saveForbiddenOnCriticalError)
				{
					Debug.LogWarning("Disabling Savegame in this session!");
					this.saveOnThisFrame = false;
					this.saveForbiddenOnCriticalError = true;
				}
				break;
			}
		}

		public void ScheduleSave(ScheduledSaveType scheduledSaveType)
		{
			switch (scheduledSaveType)
			{
			case ScheduledSaveType.SaveOnThisFrame:
				// Frame saves are only accepted once a save file has been written or loaded.
				if (!this.saveForbiddenOnCriticalError && this.saveGameExists)
				{
					this.saveOnThisFrame = true;
				}
				break;
			case ScheduledSaveType.SaveSoon:
				// An existing deadline is not pushed back: a request at t=10 sets 13, and another
				// at t=12 keeps 13.
				if (!this.saveForbiddenOnCriticalError && this.nextAutoSaveTime == 0f)
				{
					this.nextAutoSaveTime = Time.realtimeSinceStartup + SaveGame.saveSoonDelay;
				}
				break;
			}
		}

		/// <summary>
		/// Runs performAction and then saves at once; rollbackAction runs only when the save itself
		/// fails, not when performAction returns false.
		/// </summary>
		public bool ImmediateSaveTransaction(bool onlyIfSaveQueued, Func<bool> performAction, Action rollbackAction = null)
		{
			if (this.saveForbiddenOnCriticalError)
			{
				Debug.Log("Cannot save game: game saving is forbidden in this session, this cannot be undone! Game paused.");
				return false;
			}
			if (this.currentOperation != CurrentOperation.None)
			{
				Debug.LogFormat("Cannot save game: other operation ({0}) is in progress!", this.currentOperation);
				return false;
			}
			// A required immediate save while saving is disabled refuses and pauses the player via
			// Debug.Break.
			if (this.saveDisabled && !onlyIfSaveQueued)
			{
				Debug.Log("Cannot perform immediate game saving: game saving is disabled now! Game paused.");
				Debug.Break();
				return false;
			}
			if (performAction != null && !performAction())
			{
				return false;
			}
			// With onlyIfSaveQueued, the action still runs, but a save happens only when saving is
			// enabled and a frame or timed save is pending; otherwise the call counts as success.
			if (onlyIfSaveQueued && (this.saveDisabled || (!this.saveOnThisFrame && this.nextAutoSaveTime == 0f)))
			{
				return true;
			}
			this.currentOperation = CurrentOperation.Saving;
			bool saved = DoSave(onlyIfSaveQueued ? SaveType.ImmediateOptional : SaveType.Immediate);
			this.currentOperation = CurrentOperation.None;
			if (saved)
			{
				// Pending requests are cleared only after success, unlike TrySave, so a failed
				// transaction keeps them queued.
				this.saveOnThisFrame = false;
				this.nextAutoSaveTime = 0f;
				if (!this.saveGameExists)
				{
					this.saveGameExists = true;
					PersistentCore.instance.NotifySaveGameCreated();
					Action action = this.onSaveGameCreated;
					if (action != null)
					{
						action();
					}
				}
				// updateNow is true here, while TrySave passes false.
				PersistentCore.instance.networkController.NotifySaveGameUpdated(updateNow: true);
				return true;
			}
			if (rollbackAction != null)
			{
				rollbackAction();
			}
			return false;
		}

		private byte[] EKBytes(string resourceFileName)
		{
			TextAsset textAsset = Resources.Load(resourceFileName) as TextAsset;
			// Fewer than 8 bytes is treated as no key.
			if (!((UnityEngine.Object)textAsset == (UnityEngine.Object)null) && textAsset.bytes != null && textAsset.bytes.Length >= 8)
			{
				return textAsset.bytes;
			}
			return null;
		}

		private LoadResult LoadFromFile(NetworkFileTimeStamps networkFileTimeStamps = null, bool ignoreTimePassed = false)
		{
			// Returns Failed, so Load restores its previous saveDisabled state.
			if (this.saveFileName == null || this.saveFileName == string.Empty)
			{
				return LoadResult.Failed;
			}
			try
			{
				// OnPreLoad reaches every persistent before the file is checked, even when the
				// result is Skipped.
				foreach (IPersistent persistent in PersistentMultiIterator.Iterator(this.persistentList))
				{
					persistent.OnPreLoad();
				}
				FileInfo fileInfo = new FileInfo(this.saveFileName);
				DateTime dateTime = fileInfo.LastWriteTimeUtc.ToUniversalTime();
				// A file of 16 bytes or less counts as no save game.
				if (!fileInfo.Exists || fileInfo.Length <= SaveGame.encKeySize / 8)
				{
					return LoadResult.Skipped;
				}
				// A mismatch is only logged here; DoLoad decides whether the network stamps are
				// used.
				if (networkFileTimeStamps != null && fileInfo.LastWriteTimeUtc != networkFileTimeStamps.fileTimeStamp)
				{
					Debug.LogWarningFormat("File modification time doesn't match provided network time stamps, so it's possibly updated outside of game session! File modification time: {0}, Time stamp: {1}", fileInfo.LastWriteTimeUtc, networkFileTimeStamps.fileTimeStamp);
				}
				using (FileStream fileStream = fileInfo.OpenRead())
				{
					using (CryptoStream cryptoStream = EH.CD(this.ekBytes, (Stream)fileStream, SaveGame.encKeySize))
					{
						// Same 1048576 block size as the writer in SynchronousSave.
						using (LZ4Stream lz4Stream = new LZ4Stream(cryptoStream, LZ4StreamMode.Decompress, LZ4StreamFlags.None, 1048576))
						{
							// The root is read as an object, not an array, and dates are read as
							// UTC.
							using (BsonReader jsonReader = new BsonReader(lz4Stream, false, DateTimeKind.Utc))
							{
								return DoLoad(jsonReader, dateTime, this.saveFileName, networkFileTimeStamps, ignoreTimePassed);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// In the editor a load exception forbids saving for the session, so a later save
				// cannot overwrite the file that failed to load; in a player it is only logged.
				if (Application.isEditor)
				{
					this.saveForbiddenOnCriticalError = true;
					Debug.LogErrorFormat("Got exception while loading SaveGame from file '{0}'!\nGAME SAVING IS FORBIDDEN IN THIS PLAY SESSION!!! See exception below and fix errors or remove your save game manually!\n\n{1}", this.saveFileName, ex);
				}
				else
				{
					Debug.LogErrorFormat("Got exception while loading SaveGame from file '{0}'!\nSee exception below and fix errors or remove your save game manually!\n\n{1}", this.saveFileName, ex);
				}
			}
			return LoadResult.Failed;
		}

		private LoadResult LoadFromResource()
		{
			// The bundled demo save is plain JSON text; it is loaded with UtcNow as its time and
			// with time passed ignored, so OnPostLoad receives zero.
			string path = ResourcePaths.Persistent.saveGamesResFolder + ResourcePaths.Persistent.saveGameDemoResource;
			try
			{
				foreach (IPersistent persistent in PersistentMultiIterator.Iterator(this.persistentList))
				{
					persistent.OnPreLoad();
				}
				TextAsset textAsset = Resources.Load(path) as TextAsset;
				if (textAsset == null)
				{
					Debug.LogErrorFormat("Cannot load SaveGame from resource '{0}', missing TextAsset resource.", path);
					return LoadResult.Failed;
				}
				using (StringReader textReader = new StringReader(textAsset.text))
				{
					using (JsonTextReader jsonReader = new JsonTextReader(textReader))
					{
						return DoLoad(jsonReader, DateTime.UtcNow, path, null, true);
					}
				}
			}
			catch (Exception ex)
			{
				if (Application.isEditor)
				{
					this.saveForbiddenOnCriticalError = true;
					Debug.LogErrorFormat("Got exception while loading SaveGame from resource '{0}'!\nGAME SAVING IS FORBIDDEN IN THIS PLAY SESSION!!! See exception below and fix errors or remove your save game manually!\n\n{1}", path, ex);
				}
				else
				{
					Debug.LogErrorFormat("Got exception while loading SaveGame from resource '{0}'!\nSee exception below and fix errors or remove your save game manually!\n\n{1}", path, ex);
				}
			}
			return LoadResult.Failed;
		}

		/// <summary>
		/// Expects {"header": {...}, "&lt;propertyName&gt;": value, ...} with the header first; any
		/// other start fails before a persistent is touched.
		/// </summary>
		private LoadResult DoLoad(Newtonsoft.Json.JsonReader jsonReader, DateTime saveModificationTime, string fileOrResourceName, NetworkFileTimeStamps networkFileTimeStamps, bool ignoreTimePassed)
		{
			if (this.persistentList == null || this.persistentList.Length == 0)
			{
				return LoadResult.Failed;
			}
			bool isVersionCompatible = false;
			bool loadingSucceed = true;
			SaveGameDataHeader saveGameDataHeader = null;
			Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings
			{
				ContractResolver = SaveGameContractResolver.Instance,
				Context = new System.Runtime.Serialization.StreamingContext(System.Runtime.Serialization.StreamingContextStates.File | System.Runtime.Serialization.StreamingContextStates.Persistence, this)
			};
			Newtonsoft.Json.JsonSerializer jsonSerializer = Newtonsoft.Json.JsonSerializer.Create(settings);
			SetCommonSerializerOptions(jsonSerializer);
			if (jsonReader.Read() && jsonReader.TokenType == Newtonsoft.Json.JsonToken.StartObject)
			{
				if (jsonReader.Read() && jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName && (string)jsonReader.Value == "header" && jsonReader.Read())
				{
					saveGameDataHeader = (SaveGameDataHeader)jsonSerializer.Deserialize(jsonReader, typeof(SaveGameDataHeader));
					// Both bounds are inclusive.
					isVersionCompatible = (saveGameDataHeader.serializationVersion >= Data.Serialization.minSupportedSerializationVersion && saveGameDataHeader.serializationVersion <= Data.Serialization.currentSerializationVersion);
					if (isVersionCompatible)
					{
						// Stops at the closing EndObject or at the first persistent that fails.
						while (jsonReader.Read() && jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
						{
							string persistentName = (string)jsonReader.Value;
							bool processed = false;
							foreach (IPersistent persistent in PersistentMultiIterator.Iterator(this.persistentList))
							{
								string propertyName = persistent.propertyName;
								Type propertyType = persistent.propertyType;
								// The first persistent with a matching propertyName takes the
								// value; persistents with a null propertyType never match.
								if (propertyType != null && persistentName == persistent.propertyName)
								{
									processed = true;
									if (jsonReader.Read())
									{
										object persistentData = jsonSerializer.Deserialize(jsonReader, persistent.propertyType);
										if (persistentData != null)
										{
											if (!persistent.Deserialize(persistentData))
											{
												loadingSucceed = false;
											}
										}
										else
										{
											// A null value resets that persistent to defaults
											// instead of calling Deserialize.
											persistent.InitDefaultData();
										}
									}
									else
									{
										// A truncated stream with no value after the name counts
										// as failure.
										loadingSucceed = false;
									}
									break;
								}
							}
							if (!loadingSucceed)
							{
								break;
							}
							if (!processed)
							{
								// Names no persistent claims are skipped whole, so leftover data
								// does not stop loading.
								jsonReader.Skip();
							}
						}
					}
					else
					{
						Debug.LogErrorFormat("Loading game from file/resource '{0}' failed. Unsupported savegame version (minimum supported version is {1}, current version is {2}, got {3}).", fileOrResourceName, Data.Serialization.minSupportedSerializationVersion, Data.Serialization.currentSerializationVersion, saveGameDataHeader.serializationVersion);
					}
					bool loadStatus = isVersionCompatible && loadingSucceed;
					// Every persistent gets OnLoaded. Only on failure are all reset first; on
					// success, persistents missing from the file keep their current state.
					foreach (IPersistent persistent in PersistentMultiIterator.Iterator(this.persistentList))
					{
						if (!loadStatus)
						{
							persistent.InitDefaultData();
						}
						persistent.OnLoaded(loadStatus);
					}
				}
				else
				{
					// These early returns skip OnLoaded entirely.
					Debug.LogErrorFormat("Loading game from file/resource '{0}' failed. Failed to read savegame header data.", fileOrResourceName);
					return LoadResult.Failed;
				}
			}
			else
			{
				Debug.LogErrorFormat("Loading game from file/resource '{0}' failed. Invalid start of savegame file.", fileOrResourceName);
				return LoadResult.Failed;
			}
			if (isVersionCompatible)
			{
				if (loadingSucceed)
				{
					// Time passed is the sum of three clamped deltas when the network stamps match
					// the file. For example: saved 10:00, uploaded 10:05 client time (5 min);
					// server upload 12:00, download 14:00 (2 h); downloaded 09:00, now 09:10
					// client time (10 min); total 2 h 15 min.
					TimeSpan stampDiff = TimeSpan.Zero;
					if (!ignoreTimePassed)
					{
						DateTime utcNow = DateTime.UtcNow;
						if (networkFileTimeStamps != null && networkFileTimeStamps.fileTimeStamp != saveModificationTime)
						{
							Debug.LogWarningFormat("Network file time stamps present but modification time is different, will be ignored. Stamp time: {0}, file modification time: {1}", networkFileTimeStamps.fileTimeStamp, saveModificationTime);
						}
						if (networkFileTimeStamps != null && networkFileTimeStamps.fileTimeStamp == saveModificationTime)
						{
							TimeSpan saveToUploadDelta = networkFileTimeStamps.uploadClientTimeStamp - saveGameDataHeader.saveDate;
							if (saveToUploadDelta < TimeSpan.Zero)
							{
								Debug.LogWarningFormat("Remote file 'save to upload' time delta is negative, using zero time difference! Upload client's time: {0}, save game client's time: {1}, delta: {2}.", networkFileTimeStamps.uploadClientTimeStamp, saveGameDataHeader.saveDate, saveToUploadDelta);
								saveToUploadDelta = TimeSpan.Zero;
							}
							TimeSpan uploadToDownloadDelta = networkFileTimeStamps.downloadServerTimeStamp - networkFileTimeStamps.uploadServerTimeStamp;
							if (uploadToDownloadDelta < TimeSpan.Zero)
							{
								Debug.LogWarningFormat("Remote file 'server upload to download' time delta is negative, using zero time difference! Upload server's time: {0}, Download server's time: {1}, delta: {2}.", networkFileTimeStamps.uploadServerTimeStamp, networkFileTimeStamps.downloadServerTimeStamp, uploadToDownloadDelta);
								uploadToDownloadDelta = TimeSpan.Zero;
							}
							TimeSpan downloadToNowDelta = utcNow - networkFileTimeStamps.downloadClientTimeStamp;
							if (downloadToNowDelta < TimeSpan.Zero)
							{
								Debug.LogWarningFormat("Remote file 'download to now' time delta is negative, using zero time difference! Download local time: {0}, Time now: {1}, delta: {2}.", networkFileTimeStamps.downloadClientTimeStamp, utcNow, downloadToNowDelta);
								downloadToNowDelta = TimeSpan.Zero;
							}
							stampDiff = saveToUploadDelta + uploadToDownloadDelta + downloadToNowDelta;
							Debug.LogFormat("Using remote file (downloaded) time differences. Save to upload delta: {0}, Server upload to download delta: {1}, Download to now delta: {2}, Total delta: {3}.", saveToUploadDelta, uploadToDownloadDelta, downloadToNowDelta, stampDiff);
						}
						else
						{
							// Without matching stamps the header's saveDate is compared with now;
							// a clock set back gives zero rather than a negative span.
							stampDiff = utcNow - saveGameDataHeader.saveDate;
							if (stampDiff < TimeSpan.Zero)
							{
								Debug.LogWarningFormat("Time delta is negative, using zero time difference! Time now: {0}, save game time: {1}, delta: {2}.", utcNow, saveGameDataHeader.saveDate, stampDiff);
								stampDiff = TimeSpan.Zero;
							}
							else
							{
								Debug.LogFormat("Using local time difference. Time now: {0}, save game time: {1}, delta: {2}.", utcNow, saveGameDataHeader.saveDate, stampDiff);
							}
						}
					}
					else
					{
						Debug.Log("Time passed ignored for this save, it's zero.");
					}
					// OnPostLoad runs only after a compatible and fully successful load.
					foreach (IPersistent persistent in PersistentMultiIterator.Iterator(this.persistentList))
					{
						persistent.OnPostLoad(stampDiff);
					}
				}
			}
			if (isVersionCompatible && loadingSucceed)
			{
				Debug.LogFormat("Game Loaded from file/resource '{0}'.", fileOrResourceName);
			}
			else
			{
				Debug.LogErrorFormat("Loading game from file/resource '{0}' failed. Some error occurred on deserialization.", fileOrResourceName);
			}
			// Set even on failure, so a frame save requested now waits for the next frame.
			this.lastSaveFrame = Time.frameCount;
			return (!isVersionCompatible || !loadingSucceed) ? LoadResult.Failed : LoadResult.Success;
		}

		private bool DoSave(SaveType saveType)
		{
			if (this.saveFileName == null || this.saveFileName == string.Empty || this.persistentList == null || this.persistentList.Length == 0)
			{
				return false;
			}
			if (this.ekBytes == null)
			{
				return false;
			}
			DateTime utcNow = DateTime.UtcNow;
			// The header records this save's UTC time, which DoLoad later uses to compute time
			// passed.
			SaveGameDataHeader saveHeader = new SaveGameDataHeader(utcNow, Data.Serialization.currentSerializationVersion);
			try
			{
				SynchronousSave(saveHeader, this.saveFileName);
			}
			catch (Exception ex)
			{
				Debug.LogErrorFormat("Saving game to file '{0}' failed.\n{1}", this.saveFileName, ex);
				// A failed frame save is turned into a timed retry after saveSoonDelay.
				if (saveType == SaveType.FrameSave)
				{
					this.saveOnThisFrame = false;
					this.nextAutoSaveTime = Time.realtimeSinceStartup + SaveGame.saveSoonDelay;
				}
				// Saving stays disabled while the dialog is open; the callback paired with idRetry
				// restores the previous state so a queued or later save can run again, and the
				// other quits.
				bool prevSaveDisabledState = this.saveDisabled;
				this.saveDisabled = true;
				PersistentCore.instance.analytics.GameEvent("SaveGame Saving Failed", "Error", ex.Message);
				PersistentCore.instance.QueueModalConfirmMessage(Loc.Get("SaveGameSavingFailedHeader"), Loc.Get("SaveGameSavingFailedMessage"), delegate
				{
					saveDisabled = prevSaveDisabledState;
				}, Loc.Get("idRetry"), delegate
				{
					PersistentCore.Quit(true);
				}, Loc.Get("idQuitGame"), ModalConfirmWindow.IconType.Default);
				return false;
			}
			this.lastSaveFrame = Time.frameCount;
			// Success also cancels a pending timed save.
			this.nextAutoSaveTime = 0f;
			Debug.LogFormat("Game Saved: '{0}'. Iteration: {1}, Frame: {2}, Time spent: {3}, Save type: {4}.", this.saveFileName, ++this.dbgSaveIteration, Time.frameCount, (DateTime.UtcNow - utcNow).TotalSeconds, saveType);
			return true;
		}

		/// <summary>
		/// Order: delete the old backup, move the live file to the backup name, move the temporary
		/// file in. If that last move throws, the backup is moved back and the exception rethrown.
		/// After success the previous save remains as the backup.
		/// </summary>
		private void CommitFiles(string fileName, string tmpFileName)
		{
			string backupFileName = string.Format(SaveGame.backupFileNameTemplate, fileName);
			File.Delete(backupFileName);
			if (File.Exists(fileName))
			{
				File.Move(fileName, backupFileName);
			}
			try
			{
				File.Move(tmpFileName, fileName);
			}
			catch (Exception)
			{
				if (File.Exists(backupFileName))
				{
					File.Move(backupFileName, fileName);
				}
				throw;
			}
		}

		private void SynchronousSave(SaveGameDataHeader saveHeader, string fileName)
		{
			string tempFileName = string.Format(SaveGame.tempFileNameTemplate, fileName);
			// The nested using blocks must close before CommitFiles, so every layer has written
			// its final data before the temporary file replaces the live one.
			using (FileStream fileStream = File.Create(tempFileName))
			{
				using (CryptoStream cryptoStream = EH.CE(this.ekBytes, (Stream)fileStream, SaveGame.encKeySize))
				{
					using (LZ4Stream lz4Stream = new LZ4Stream(cryptoStream, LZ4StreamMode.Compress, LZ4StreamFlags.HighCompression, 1048576))
					{
						using (BsonWriter jsonWriter = new BsonWriter(lz4Stream))
						{
							jsonWriter.DateTimeKindHandling = DateTimeKind.Utc;
							DoSerialize(jsonWriter, this, saveHeader);
						}
					}
				}
			}
			// If writing throws, this is never reached and the live file is untouched.
			CommitFiles(fileName, tempFileName);
		}

		private void DoSerialize(Newtonsoft.Json.JsonWriter jsonWriter, object contextObject, SaveGameDataHeader saveHeader)
		{
			jsonWriter.Formatting = Newtonsoft.Json.Formatting.Indented;
			Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings
			{
				ContractResolver = SaveGameContractResolver.Instance,
				Context = new System.Runtime.Serialization.StreamingContext(System.Runtime.Serialization.StreamingContextStates.File | System.Runtime.Serialization.StreamingContextStates.Persistence, contextObject)
			};
			Newtonsoft.Json.JsonSerializer jsonSerializer = Newtonsoft.Json.JsonSerializer.Create(settings);
			SetCommonSerializerOptions(jsonSerializer);
			jsonWriter.WriteStartObject();
			jsonWriter.WritePropertyName("header");
			jsonSerializer.Serialize(jsonWriter, saveHeader);
			foreach (IPersistent persistent in PersistentMultiIterator.Iterator(this.persistentList))
			{
				string propertyName = persistent.propertyName;
				Type propertyType = persistent.propertyType;
				// Persistents with no type or name are not written, and a null Serialize result
				// omits the property, so on load that persistent gets no Deserialize call.
				if (propertyType != null && propertyName != null && !(propertyName == string.Empty))
				{
					object persistentData = persistent.Serialize();
					if (persistentData != null)
					{
						jsonWriter.WritePropertyName(propertyName);
						jsonSerializer.Serialize(jsonWriter, persistentData);
					}
				}
			}
			jsonWriter.WriteEndObject();
		}

		/// <summary>
		/// Used for both reading and writing so the two sides agree. Each serializer gets a new
		/// SimpleReferenceResolver, so references from one save or load never carry into the next.
		/// Auto writes type names only where the runtime type differs from the declared one, and
		/// Populate fills absent members with their default values.
		/// </summary>
		private void SetCommonSerializerOptions(Newtonsoft.Json.JsonSerializer serializer)
		{
			serializer.ReferenceResolver = new SimpleReferenceResolver();
			serializer.Converters.Add(this.isoDateTimeConverter);
			serializer.Converters.Add(this.stringEnumConverter);
			serializer.NullValueHandling = NullValueHandling.Ignore;
			serializer.DefaultValueHandling = DefaultValueHandling.Populate;
			serializer.MissingMemberHandling = MissingMemberHandling.Ignore;
			serializer.TypeNameHandling = TypeNameHandling.Auto;
			serializer.TypeNameAssemblyFormat = FormatterAssemblyStyle.Simple;
			serializer.Culture = CultureInfo.InvariantCulture;
			serializer.FloatParseHandling = FloatParseHandling.Double;
		}
	}
}
