/*
 * Persists a fixed array of IPersistent objects to one file and restores them. Saving writes a
 * JSON-shaped object, a "header" then one property per persistent, through a BSON writer, LZ4
 * compression and the EH.CE stream into a temporary file, which is then swapped in with a backup.
 * Loading runs the reverse chain and hands each value to the persistent with the matching
 * propertyName. Callers request saves with ScheduleSave and ChangeSaveGameBehaviour, and TrySave
 * or ImmediateSaveTransaction carries them out. Shared flags (saveDisabled, saveOnThisFrame,
 * nextAutoSaveTime, currentOperation, saveForbiddenOnCriticalError) gate every path.
 */
using LZ4;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Converters;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Encryption;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.View.UI;
using UnityEngine;

using Debug = UnityEngine.Debug;

namespace GalraLio.MyGym.Logic.Serialization
{
    public class SaveGame : ISaver
    {
        public SaveGame(string fileName, IPersistent[] persistentList)
        {
            this.saveFileName = fileName;
            this.persistentList = persistentList;
            
            // Load and LoadFromFile iterate the list without their own null check, so a null list
            // is rejected here.
            if (persistentList == null)
            {
                throw new NullReferenceException("Argument 'persistentList' is null.");
            }

            // The path is a Resources path: the folder plus the resource name, with no file
            // extension.
            var keyBytesResourceFullPath = FileSystem.ResourcePaths.Persistent.keysResFolder + FileSystem.ResourcePaths.Persistent.saveGameKeyResource;
            // EKBytes returns null for a missing resource or one shorter than 8 bytes; a null
            // value makes Load return Failed and DoSave return false.
            this.ekBytes = EKBytes(keyBytesResourceFullPath);
            if (this.ekBytes != null)
            {
                // EH.GK is applied only to a non-null result, with encKeySize / 8 = 128 / 8 = 16
                // as its last argument.
                this.ekBytes = EH.GK(this.ekBytes, K.sgs, SaveGame.encKeySize / 8);
            }
        }

        /// <summary>
        /// Raised after PersistentCore.NotifySaveGameCreated, on the first successful save while
        /// saveGameExists is still false.
        /// </summary>
        public event Action onSaveGameCreated;

        // Convenience helpers
        public static bool Exists(string saveGameFullPath)
        {
            // A file that exists but is empty counts as absent.
            return File.Exists(saveGameFullPath) && new FileInfo(saveGameFullPath).Length > 0;
        }

        /// <summary>
        /// Skipped means there was no usable data and no error; Load then resets every persistent
        /// to its defaults.
        /// </summary>
        public enum LoadResult
        {
            Success,
            Failed,
            Skipped,
        }

        public void ChangeSaveGameBehaviour(SaveGameBehaviour saveGameBehaviour)
        {
            // Each case acts only when the state actually changes, so repeating a call with the
            // same value does nothing.
            switch (saveGameBehaviour)
            {
                case SaveGameBehaviour.SaveDisabled:
                    if (!saveDisabled)
                    {
                        Debug.Log("Savegame is disabled.");
                        saveDisabled = true;
                    }
                    break;

                case SaveGameBehaviour.SaveEnabled:
                    if (saveDisabled)
                    {
                        Debug.Log("Savegame is enabled.");
                        saveDisabled = false;

                        // Enabling saving before any save exists postpones the first write by
                        // firstSaveDelay. For example, enabling at realtimeSinceStartup 10.0 sets
                        // nextAutoSaveTime to 13.0, and any pending frame save is dropped.
                        if (!saveGameExists)
                        {
                            Debug.Log("First savegame, delaying save.");
                            saveOnThisFrame = false;
                            nextAutoSaveTime = Time.realtimeSinceStartup + SaveGame.firstSaveDelay;
                        }
                    }
                    break;

                // Forbidding is one-way. Nothing in this class sets saveForbiddenOnCriticalError
                // back to false, so every later save attempt in the session returns false.
                case SaveGameBehaviour.SaveForbidden:
                    if (!this.saveForbiddenOnCriticalError)
                    {
                        Debug.LogWarning("Disabling Savegame in this session!");
                        saveOnThisFrame = false;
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
                    // A same-frame save is accepted only once a save exists; before that, a first
                    // save comes only from a timed save.
                    if (!this.saveForbiddenOnCriticalError && saveGameExists)
                    {
                        this.saveOnThisFrame = true;
                    }
                    break;

                case ScheduledSaveType.SaveSoon:
                    // A pending deadline is not pushed back: nextAutoSaveTime 0 means nothing is
                    // pending. For example, a deadline of 13.0 stays 13.0 when SaveSoon is
                    // requested again at 12.0.
                    if (!this.saveForbiddenOnCriticalError && nextAutoSaveTime == 0)
                    {
                        this.nextAutoSaveTime = Time.realtimeSinceStartup + SaveGame.saveSoonDelay;
                    }
                    break;
            }
        }

        // Note: The performAction delegate should return true if all stuff is processed correctly, false otherwise (then nothing is saved).
        public bool ImmediateSaveTransaction(bool onlyIfSaveQueued, Func<bool> performAction, Action rollbackAction = null)
        {
            if (this.saveForbiddenOnCriticalError)
            {
                Debug.LogWarning("Cannot save game: game saving is forbidden in this session, this cannot be undone! Game paused.");
                return false;
            }

            // Blocks re-entry while a load or save is running in this instance, including re-entry
            // from code that the operation itself calls.
            if (this.currentOperation != CurrentOperation.None)
            {
                Debug.LogWarningFormat("Cannot save game: other operation ({0}) is in progress!", this.currentOperation);
                return false;
            }

            // Debug.Break pauses the editor player. The optional form falls through, applies the
            // action, and then returns true at the queued-save check.
            if (saveDisabled && !onlyIfSaveQueued)
            {
                Debug.Log("Cannot perform immediate game saving: game saving is disabled now! Game paused.");
                UnityEngine.Debug.Break();
                return false;
            }

            // NOTE: Always apply all changes logically, e.g. modify raw persistent data (of Persistent object)!
            if (performAction != null)
            {
                // A false result from the action aborts before anything is written, and
                // rollbackAction is not invoked.
                if (!performAction())
                {
                    return false;
                }
            }

            // NOTE: Check if there is not queued save then exit!
            if (onlyIfSaveQueued)
            {
                // In optional mode the action has been applied, but the file is written only if a
                // frame save or a timed save is pending. Otherwise the call reports success
                // without writing.
                if (saveDisabled || (!this.saveOnThisFrame && this.nextAutoSaveTime == 0))
                {
                    return true;
                }
            }

            this.currentOperation = CurrentOperation.Saving;
            // DoSave uses the SaveType only for its FrameSave failure handling and for the log
            // line.
            var success = DoSave(onlyIfSaveQueued ? SaveType.ImmediateOptional : SaveType.Immediate);
            this.currentOperation = CurrentOperation.None;

            if (success)
            {
                // A written file holds everything, so both kinds of pending request are cleared.
                this.saveOnThisFrame = false;
                this.nextAutoSaveTime = 0;

                if (!saveGameExists)
                {
                    saveGameExists = true;
                    PersistentCore.instance.NotifySaveGameCreated();
                    this.onSaveGameCreated?.Invoke();
                }

                // true marks this as an immediate save; TrySave passes false.
                PersistentCore.instance.networkController.NotifySaveGameUpdated(true);
                return true;
            }
            else
            {
                // The rollback runs only when writing fails, not when performAction returns false.
                rollbackAction?.Invoke();
                return false;
            }
        }

        /// <summary>
        /// Meant to be polled. It returns true only when a save was written, or when saving is
        /// disabled (see below); a save that is not yet due returns false.
        /// </summary>
        public bool TrySave(bool forceAutoSave = false)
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

            // Pending flags are left untouched here, so they still fire once saving is re-enabled.
            if (saveDisabled)
            {
                return true;
            }

            SaveType? saveType = null;
            // A frame save takes precedence over a timed save. lastSaveFrame limits writes to one
            // per frame: with lastSaveFrame 100, the save waits until frameCount reaches 101.
            if (this.saveOnThisFrame)
            {
                // NOTE: Process normal, once per frame save!
                if (Time.frameCount > lastSaveFrame)
                {
                    saveType = SaveType.FrameSave;
                }
            }
            else if (this.nextAutoSaveTime > 0)
            {
                // NOTE: Process delayed save (delayed time over or forced).
                if (forceAutoSave || Time.realtimeSinceStartup >= this.nextAutoSaveTime)
                {
                    saveType = SaveType.AutoSave;
                }
            }

            if (saveType != null)
            {
                // Flags are cleared before writing, so the failure branch alone decides what is
                // rescheduled.
                this.saveOnThisFrame = false;
                this.nextAutoSaveTime = 0;

                this.currentOperation = CurrentOperation.Saving;
                var success = DoSave((SaveType)saveType);
                this.currentOperation = CurrentOperation.None;

                if (success)
                {
                    if (!saveGameExists)
                    {
                        saveGameExists = true;
                        PersistentCore.instance.NotifySaveGameCreated();
                        this.onSaveGameCreated?.Invoke();
                    }

                    PersistentCore.instance.networkController.NotifySaveGameUpdated(false);
                    return true;
                }
                else
                {
                    // A failed write is retried saveSoonDelay later (20.0 → 23.0). DoSave also
                    // sets saveDisabled, so the retry is only written once the Retry choice in the
                    // modal restores the previous state.
                    this.nextAutoSaveTime = Time.realtimeSinceStartup + SaveGame.saveSoonDelay;
                }
            }

            return false;
        }

        public LoadResult Load(bool loadFromResource, bool ignoreTimePassed = false, NetworkFileTimeStamps networkFileTimeStamps = null)
        {
            if (this.currentOperation != CurrentOperation.None)
            {
                Debug.LogFormat("Cannot load game: other operation ({0}) is in progress! Game paused.", this.currentOperation);
                UnityEngine.Debug.Break();
                return LoadResult.Failed;
            }

            // Loading enables saving. The previous state is restored unless the load succeeds, so
            // a successful load leaves saving enabled.
            var prevSaveDisabledState = saveDisabled;
            saveDisabled = false;

            if (this.ekBytes == null)
            {
                return LoadResult.Failed;
            }

            this.currentOperation = CurrentOperation.Loading;
            // The resource path ignores networkFileTimeStamps and always passes ignoreTimePassed
            // as true.
            var result = loadFromResource ? LoadFromResource() : LoadFromFile(networkFileTimeStamps, ignoreTimePassed);
            this.currentOperation = CurrentOperation.None;

            if (result != LoadResult.Success)
            {
                // Note: Restoring previous state for an invalid current save or no save at all.
                saveDisabled = prevSaveDisabledState;
            }

            // The two passes are kept apart so that every persistent is already reset to defaults
            // before any OnLoadSkipped callback runs.
            if (result == LoadResult.Skipped)
            {
                // NOTE: Resetting data (partially initialized by OnLoaded callback(s)).
                foreach (var persistent in this.persistentList)
                {
                    persistent.InitDefaultData();
                }
                
                foreach (var persistent in this.persistentList)
                {
                    persistent.OnLoadSkipped();
                }
            }

            // Failed and Skipped both mark that no save exists. Same-frame save requests are then
            // ignored, and the next successful save raises onSaveGameCreated.
            this.saveGameExists = result == LoadResult.Success;
            return result;
        }

        public bool isSaveGameExists
        {
            get { return this.saveGameExists; }
        }

        public bool isSaveEnabled
        {
            get { return !this.saveDisabled; }
        }

        // Note: By design, returning null is not an error - the data will be initialized as default.
        private byte[] EKBytes(String resourceFileName)
        {
            var ekData = Resources.Load(resourceFileName) as TextAsset;

            // Fewer than 8 bytes is treated like a missing resource, which returns null.
            return ekData != null && ekData.bytes != null && ekData.bytes.Length >= 8 ? ekData.bytes : null;
        }

        // Note: Returning 'Skipped' if the file not exists/empty and no wrong/fatal error occured, i.e. the first time when the game is starting after install and no data present yet.
        // Only the selected save file will be loaded.
        // Passing networkFileTimeStamps only makes sense when loading the latest save file version (in current save flow design)!
        private LoadResult LoadFromFile(NetworkFileTimeStamps networkFileTimeStamps = null, bool ignoreTimePassed = false)
        {
            if (String.IsNullOrEmpty(saveFileName))
            {
                return LoadResult.Failed;
            }

            try
            {
                // Note: Resetting first.
                foreach (var persistent in this.persistentList)
                {
                    // OnPreLoad runs on every persistent before the file is even checked, so a
                    // Skipped or Failed result leaves them in their pre-load state.
                    persistent.OnPreLoad();
                }

                var finfo = new FileInfo(saveFileName);
                var saveModificationTime = finfo.LastWriteTimeUtc.ToUniversalTime();

                // NOTE: No data is not an error!
                if (!finfo.Exists || finfo.Length <= SaveGame.encKeySize / 8)
                {
                    // A file of at most 16 bytes (128 / 8) holds no payload. For example, a
                    // 16-byte file is Skipped and a 17-byte file is read.
                    return LoadResult.Skipped;
                }

                // A mismatch is only logged. ProcessTimeDifference also compares the stamps with
                // the modification time and falls back to local time when they differ.
                if (networkFileTimeStamps != null && finfo.LastWriteTimeUtc != networkFileTimeStamps.fileTimeStamp)
                {
                    Debug.LogWarningFormat("File modification time doesn't match provided network time stamps, so it's possibly updated outside of game session! File modification time: {0}, Time stamp: {1}", finfo.LastWriteTimeUtc, networkFileTimeStamps.fileTimeStamp);
                }

                // The reader chain mirrors SynchronousSave in reverse: file, EH.CD, LZ4
                // decompression, then BSON read with UTC dates. The using blocks dispose it
                // innermost first.
                using (var fileReadStream = finfo.OpenRead())
                using (var finalCryptoStream = EH.CD(this.ekBytes, fileReadStream, SaveGame.encKeySize))
                using (var lz4Input = new LZ4Stream(finalCryptoStream, LZ4StreamMode.Decompress))
                using (var jsonReader = new Newtonsoft.Json.Bson.BsonReader(lz4Input, false, DateTimeKind.Utc))
                {
                    return DoLoad(jsonReader, saveModificationTime, saveFileName, networkFileTimeStamps, ignoreTimePassed);
                }
            }
            catch (Exception ex)
            {
                // In the editor a failed read forbids saving for the session, so the unreadable
                // file is not overwritten. In a player build the error is only logged and Failed
                // is returned.
                if (Application.isEditor)
                {
                    this.saveForbiddenOnCriticalError = true;
                    Debug.LogErrorFormat("Got exception while loading SaveGame from file '{0}'!\nGAME SAVING IS FORBIDDEN IN THIS PLAY SESSION!!! See exception below and fix errors or remove your save game manually!\n\n{1}",
                        saveFileName, ex);
                }
                else
                {
                    Debug.LogErrorFormat("Got exception while loading SaveGame from file '{0}'!\nSee exception below and fix errors or remove your save game manually!\n\n{1}",
                        saveFileName, ex);
                }
            }

            return LoadResult.Failed;
        }

        // Note: Only loading the demo save file!
        private LoadResult LoadFromResource()
        {
            // Only the fixed demo resource is read here; saveFileName is not used.
            var resourceFullPath = FileSystem.ResourcePaths.Persistent.saveGamesResFolder + FileSystem.ResourcePaths.Persistent.saveGameDemoResource;
            try
            {
                // Note: Resetting first.
                foreach (var persistent in this.persistentList)
                {
                    persistent.OnPreLoad();
                }

                var resFile = Resources.Load(resourceFullPath) as TextAsset;
                if (resFile == null)
                {
                    Debug.LogErrorFormat("Cannot load SaveGame from resource '{0}', missing TextAsset resource.", resourceFullPath);
                    return LoadResult.Failed;
                }

                // The resource is read as plain JSON text, not through EH.CD, LZ4 or BSON.
                using (TextReader reader = new StringReader(resFile.text))
                using (var jsonReader = new JsonTextReader(reader))
                {
                    // UtcNow stands in for the modification time, and ignoreTimePassed is true, so
                    // the time passed is zero.
                    return DoLoad(jsonReader, DateTime.UtcNow, resourceFullPath, null, true);
                }
            }
            catch (Exception ex)
            {
                if (Application.isEditor)
                {
                    this.saveForbiddenOnCriticalError = true;
                    Debug.LogErrorFormat("Got exception while loading SaveGame from resource '{0}'!\nGAME SAVING IS FORBIDDEN IN THIS PLAY SESSION!!! See exception below and fix errors or remove your save game manually!\n\n{1}",
                        resourceFullPath, ex);
                }
                else
                {
                    Debug.LogErrorFormat("Got exception while loading SaveGame from resource '{0}'!\nSee exception below and fix errors or remove your save game manually!\n\n{1}",
                        resourceFullPath, ex);
                }
            }

            return LoadResult.Failed;
        }

        /// <summary>
        /// Expects the layout that DoSerialize writes: {"header": {...}, "name": value, ...}. It
        /// returns Success only if the version is supported and every matched value deserializes.
        /// </summary>
        private LoadResult DoLoad(JsonReader jsonReader, DateTime saveModificationTime, String fileOrResourceName, NetworkFileTimeStamps networkFileTimeStamps, bool ignoreTimePassed)
        {
            if (persistentList == null || persistentList.Length == 0)
            {
                return LoadResult.Failed;
            }

            var loadingSucceed = true;

            // Uses the same settings as DoSerialize, so type names, enums and dates read back as
            // they were written.
            var jsonSerializer = CreateSerializer();

            // Read '{' - start.
            if (!jsonReader.Read() || jsonReader.TokenType != JsonToken.StartObject)
            {
                Debug.LogErrorFormat("Loading game from file/resource '{0}' failed. Invalid start of savegame file.", fileOrResourceName);
                return LoadResult.Failed;
            }

            // Read "header" string name and value - save file's header.
            if (!jsonReader.Read() || jsonReader.TokenType != JsonToken.PropertyName || (string)jsonReader.Value != "header" || !jsonReader.Read())
            {
                // The header must be the first property. The final Read positions the reader on
                // the header's value for Deserialize.
                Debug.LogErrorFormat("Loading game from file/resource '{0}' failed. Failed to read savegame header data.", fileOrResourceName);
                return LoadResult.Failed;
            }

            SaveGameDataHeader saveHeader = (SaveGameDataHeader)jsonSerializer.Deserialize(jsonReader, typeof(SaveGameDataHeader));

            // Checking version compatibility
            var isVersionCompatible = saveHeader.serializationVersion >= Data.Serialization.minSupportedSerializationVersion && saveHeader.serializationVersion <= Data.Serialization.currentSerializationVersion;

            // Both bounds are inclusive. For example, with a minimum of 3 and a current version of
            // 5, a header version of 4 or 5 is accepted and 6 is rejected.
            if (isVersionCompatible)
            {
                // Read/iterate pairs of string and value, process values for keys with provided name string; also detect end of the list.
                while (jsonReader.Read() && jsonReader.TokenType == JsonToken.PropertyName)
                {
                    // The loop ends at the first token that is not a property name, normally the
                    // closing EndObject.
                    var persistentName = (string)jsonReader.Value;
                    var processed = false;

                    // The first persistent with a matching name takes the value. A later
                    // persistent with the same name never receives data.
                    foreach (var persistent in this.persistentList)
                    {
                        var persistentType = persistent.propertyType;
                        // A persistent whose propertyType is null is never matched, so its section
                        // in the file is skipped.
                        if (persistentType == null || persistentName != persistent.propertyName)
                        {
                            continue;
                        }

                        processed = true;
                        // Moves onto the value. If the stream ends here, the load counts as
                        // failed.
                        if (jsonReader.Read())
                        {
                            var persistentData = jsonSerializer.Deserialize(jsonReader, persistent.propertyType);
                            if (persistentData != null)
                            {
                                // A false result marks the load as failed, and the outer loop
                                // stops right after this property.
                                if (!persistent.Deserialize(persistentData))
                                {
                                    loadingSucceed = false;
                                }
                            }
                            else
                            {
                                // A null value resets only this persistent to defaults and does
                                // not fail the load.
                                persistent.InitDefaultData();
                            }
                        }
                        else
                        {
                            loadingSucceed = false;
                        }
                        break;
                    }

                    if (!loadingSucceed)
                    {
                        break;
                    }

                    // NOTE: Skip value, which is for unknown keys.
                    if (!processed)
                    {
                        // Skip on a property name skips its value as well, so sections that no
                        // persistent claims do not break loading.
                        jsonReader.Skip();
                    }
                }
            }
            else
            {
                Debug.LogErrorFormat("Loading game from file/resource '{0}' failed. Unsupported savegame version (minimum supported version is {1}, current version is {2}, got {3}).",
                    fileOrResourceName,
                    Data.Serialization.minSupportedSerializationVersion,
                    Data.Serialization.currentSerializationVersion,
                    saveHeader.serializationVersion);
            }

            var noErrorOnLoading = isVersionCompatible && loadingSucceed;

            // Note: In all cases.
            foreach (var persistent in persistentList)
            {
                // On any failure every persistent is reset to defaults before OnLoaded(false),
                // including those that deserialized correctly.
                if (!noErrorOnLoading)
                {
                    persistent.InitDefaultData();
                }

                persistent.OnLoaded(noErrorOnLoading);
            }

            // Setting lastSaveFrame to the current frame keeps TrySave from making a frame save in
            // the same frame as the load.
            this.lastSaveFrame = Time.frameCount;

            if (noErrorOnLoading)
            {
                var timeDifference = TimeSpan.Zero;

                if (!ignoreTimePassed)
                {
                    timeDifference = ProcessTimeDifference(saveModificationTime, networkFileTimeStamps, saveHeader);
                }
                else
                {
                    Debug.Log("Time passed ignored for this save, it's zero.");
                }

                foreach (var persistent in persistentList)
                {
                    // Every persistent receives the same elapsed span and the current UTC time.
                    persistent.OnPostLoad(timeDifference, DateTime.UtcNow);
                }

                Debug.LogFormat("Game Loaded from file/resource '{0}'.", fileOrResourceName);
                return LoadResult.Success;
            }

            Debug.LogError(string.Format("Loading game from file/resource '{0}' failed. Some error occurred on deserialization.", fileOrResourceName));
            return LoadResult.Failed;
        }

        /// <summary>
        /// Computes the time passed since the save. It uses three network-stamped spans when the
        /// stamps match the file time, and otherwise now minus the header's saveDate.
        /// </summary>
        private static TimeSpan ProcessTimeDifference(DateTime saveModificationTime, NetworkFileTimeStamps networkFileTimeStamps, SaveGameDataHeader saveHeader)
        {
            TimeSpan gameTimePassed;

            var timeNow = DateTime.UtcNow;
            // The default DateTime value serves as the marker for an unset stamp in the checks
            // below.
            var invalidUploadClientTime = new DateTime().ToUniversalTime();
            var invalidServerTime = new DateTime().ToUniversalTime();

            if (networkFileTimeStamps != null && networkFileTimeStamps.fileTimeStamp != saveModificationTime)
            {
                Debug.LogWarningFormat("Network file time stamps present but modification time is different, will be ignored. Stamp time: {0}, file modification time: {1}",
                    networkFileTimeStamps.fileTimeStamp,
                    saveModificationTime);
            }

            // The stamps are used only when fileTimeStamp equals the modification time exactly.
            if (networkFileTimeStamps != null && networkFileTimeStamps.fileTimeStamp == saveModificationTime)
            {
                var saveToUploadFileDelta = TimeSpan.Zero;
                if (networkFileTimeStamps.uploadClientTimeStamp == invalidUploadClientTime || saveHeader.saveDate == invalidUploadClientTime)
                {
                    Debug.LogErrorFormat("Invalid remote file upload time or savegame time stamp, using zero time difference! Upload client's time: {0}, save game client's time: {1}.",
                        networkFileTimeStamps.uploadClientTimeStamp,
                        saveHeader.saveDate);
                }
                else
                {
                    // This span is the client time from when the game was saved to when the file
                    // was uploaded.
                    saveToUploadFileDelta = networkFileTimeStamps.uploadClientTimeStamp - saveHeader.saveDate;
                    if (saveToUploadFileDelta < TimeSpan.Zero)
                    {
                        Debug.LogWarningFormat("Remote file 'save to upload' time delta is negative, using zero time difference! Upload client's time: {0}, save game client's time: {1}, delta: {2}.",
                            networkFileTimeStamps.uploadClientTimeStamp,
                            saveHeader.saveDate,
                            saveToUploadFileDelta);
                    }
                }

                var uploadToDownloadToFileDelta = TimeSpan.Zero;
                if (networkFileTimeStamps.downloadServerTimeStamp == invalidServerTime || networkFileTimeStamps.uploadServerTimeStamp == invalidServerTime)
                {
                    Debug.LogErrorFormat("Invalid server upload time or server download time stamps, using zero time difference! Upload server's time: {0}, Download server's time: {1}.",
                        networkFileTimeStamps.uploadServerTimeStamp,
                        networkFileTimeStamps.downloadServerTimeStamp);
                }
                else
                {
                    // This span is the server time from upload to download.
                    uploadToDownloadToFileDelta = networkFileTimeStamps.downloadServerTimeStamp - networkFileTimeStamps.uploadServerTimeStamp;
                    if (uploadToDownloadToFileDelta < TimeSpan.Zero)
                    {
                        Debug.LogWarningFormat("Remote file 'server upload to download' time delta is negative, using zero time difference! Upload server's time: {0}, Download server's time: {1}, delta: {2}.",
                            networkFileTimeStamps.uploadServerTimeStamp,
                            networkFileTimeStamps.downloadServerTimeStamp,
                            uploadToDownloadToFileDelta);
                    }
                }

                var downloadToNowToFileDelta = TimeSpan.Zero;
                if (networkFileTimeStamps.downloadClientTimeStamp == invalidUploadClientTime)
                {
                    Debug.LogErrorFormat("Invalid 'Download local time' stamp, using zero time difference! Download local time: {0}.",
                        networkFileTimeStamps.downloadClientTimeStamp);
                }
                else
                {
                    // This span is the local time from download to now.
                    downloadToNowToFileDelta = timeNow - networkFileTimeStamps.downloadClientTimeStamp;
                    if (downloadToNowToFileDelta < TimeSpan.Zero)
                    {
                        Debug.LogWarningFormat("Remote file 'download to now' time delta is negative, using zero time difference! Download local time: {0}, Time now: {1}, delta: {2}.",
                            networkFileTimeStamps.downloadClientTimeStamp,
                            timeNow,
                            downloadToNowToFileDelta);

                        // A negative download-to-now span is set to zero.
                        downloadToNowToFileDelta = TimeSpan.Zero;
                    }
                }

                // For example: saved 10:00 and uploaded 10:05 (client) gives 5 minutes; server
                // upload 12:00 and download 12:30 gives 30 minutes; downloaded 13:00 with now
                // 13:10 gives 10 minutes. The total is 45 minutes.
                gameTimePassed = saveToUploadFileDelta + uploadToDownloadToFileDelta + downloadToNowToFileDelta;
                Debug.LogFormat("Using remote file (downloaded) time differences. Save to upload delta: {0}, Server upload to download delta: {1}, Download to now delta: {2}, Total delta: {3}.",
                    saveToUploadFileDelta,
                    uploadToDownloadToFileDelta,
                    downloadToNowToFileDelta,
                    gameTimePassed);
            }
            else
            {
                // When stamps are absent or mismatched, the span is simply now minus saveDate from
                // the header.
                gameTimePassed = timeNow - saveHeader.saveDate;

                if (gameTimePassed < TimeSpan.Zero)
                {
                    Debug.LogWarningFormat("Time delta is negative, using zero time difference! Time now: {0}, save game time: {1}, delta: {2}.",
                        timeNow,
                        saveHeader.saveDate,
                        gameTimePassed);

                    // A saveDate later than now would give a negative span, which is set to zero.
                    gameTimePassed = TimeSpan.Zero;
                }
                else
                {
                    Debug.LogFormat("Using local time difference. Time now: {0}, save game time: {1}, delta: {2}.",
                        timeNow,
                        saveHeader.saveDate,
                        gameTimePassed);
                }
            }

            return gameTimePassed;
        }

        /// <summary>
        /// Writes the whole save synchronously and returns false without throwing. On an exception
        /// it also disables saving and shows a modal with Retry and Quit.
        /// </summary>
        private bool DoSave(SaveType saveType)
        {
            if (String.IsNullOrEmpty(saveFileName) || persistentList == null || persistentList.Length == 0)
            {
                return false;
            }

            if (this.ekBytes == null)
            {
                return false;
            }

            var saveTime = DateTime.UtcNow;
            // The header carries the UTC save time that ProcessTimeDifference later subtracts,
            // together with the current serialization version.
            var saveHeader = new SaveGameDataHeader(saveTime, Data.Serialization.currentSerializationVersion);

            try
            {
                SynchronousSave(saveHeader, this.saveFileName);
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Saving game to file '{0}' failed.\n{1}", saveFileName, e);

                // A failed frame save becomes a timed retry saveSoonDelay later.
                if (saveType == SaveType.FrameSave)
                {
                    this.saveOnThisFrame = false;
                    this.nextAutoSaveTime = Time.realtimeSinceStartup + SaveGame.saveSoonDelay;
                }

                // Saving stays disabled until the user chooses Retry, which restores the state
                // captured here; choosing Quit exits through PersistentCore.Quit.
                var prevSaveDisabledState = saveDisabled;
                saveDisabled = true;

                PersistentCore.instance.Analytics.GameEvent("SaveGame Saving Failed", "Error", e.Message);

                // Note: Show alert
                PersistentCore.instance.modalConfirmWindow.QueueModalConfirmMessage(Loc.Get("SaveGameSavingFailedHeader"), Loc.Get("SaveGameSavingFailedMessage"), 
                    () => { saveDisabled = prevSaveDisabledState; }, Loc.Get("idRetry"),
                    () => { PersistentCore.Quit(true); }, Loc.Get("idQuitGame"), ModalConfirmWindow.IconType.Default);

                return false;
            }

            // Both success and the optional-immediate path end here, so any pending timed save is
            // cleared.
            this.lastSaveFrame = Time.frameCount;
            this.nextAutoSaveTime = 0;

            Debug.LogFormat("Game Saved: '{0}'. Iteration: {1}, Frame: {2}, Time spent: {3}, Save type: {4}.",
                saveFileName,
                ++dbgSaveIteration,
                Time.frameCount,
                (DateTime.UtcNow - saveTime).TotalSeconds,
                saveType);

            return true;
        }

        /// <summary>
        /// The value is in bits. Divided by 8 it gives 16, used both for the EH.GK argument and for
        /// the minimum file size.
        /// </summary>
        private static readonly int encKeySize = 128;

        /// <summary>
        /// Both delays are in seconds, compared against Time.realtimeSinceStartup.
        /// </summary>
        private static readonly float saveSoonDelay = 3;
        private static readonly float firstSaveDelay = 3;

        /// <summary>
        /// For a saveFileName of "save.dat", these give "save.dat.tmp" and "save.dat.bak".
        /// </summary>
        private static readonly string tempFileNameTemplate = "{0}.tmp";
        private static readonly string backupFileNameTemplate = "{0}.bak";

        private readonly string saveFileName;
        private readonly IPersistent[] persistentList;
        private readonly byte[] ekBytes;     // ekBytes = encryption key bytes

        private bool saveForbiddenOnCriticalError = false;
        /// <summary>
        /// Saving starts disabled until ChangeSaveGameBehaviour enables it or a Load succeeds.
        /// </summary>
        private bool saveDisabled = true;
        private enum SaveType { FrameSave, AutoSave, Immediate, ImmediateOptional }
        private bool saveOnThisFrame = false;
        private bool saveGameExists = false;
        /// <summary>
        /// 0 means no timed save is pending; any other value is the realtimeSinceStartup deadline.
        /// </summary>
        private float nextAutoSaveTime = 0;
        private int dbgSaveIteration = 0;

        /// <summary>
        /// This is the frame of the last save or load, used by TrySave to allow at most one frame
        /// save per frame.
        /// </summary>
        private int lastSaveFrame = 0;

        // To avoid multiple simultaneous operations
        private enum CurrentOperation { None, Loading, Saving };
        private CurrentOperation currentOperation = CurrentOperation.None;

        private void CommitFiles(string fileName, string tmpFileName)
        {
            // The steps are: remove the old backup, move the current save to the backup name, then
            // move the temp file into place. After success the previous save remains as the .bak
            // file.
            var backupFileName = String.Format(backupFileNameTemplate, fileName);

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
                // Note: Recovery attempt from backup.
                if (File.Exists(backupFileName))
                {
                    // If the final move fails, the backup is moved back to the save name and the
                    // exception is rethrown to DoSave.
                    File.Move(backupFileName, fileName);
                }

                throw;
            }
        }

        private void SynchronousSave(SaveGameDataHeader saveHeader, string fileName)
        {
            // Data is written to the .tmp file first, so the existing save is replaced only after
            // the whole write has finished.
            var tmpFileName = String.Format(tempFileNameTemplate, fileName);

            // Note: File is overwritten on each save.
            using (var fileSaveStream = File.Create(tmpFileName))
            using (var finalCryptoStream = EH.CE(this.ekBytes, fileSaveStream, SaveGame.encKeySize))
            using (var lz4Output = new LZ4Stream(finalCryptoStream, LZ4StreamMode.Compress, LZ4StreamFlags.HighCompression))
            using (var jsonWriter = new Newtonsoft.Json.Bson.BsonWriter(lz4Output))
            {
                // DateTime values are written as UTC, matching the BsonReader in LoadFromFile,
                // which reads them as UTC.
                jsonWriter.DateTimeKindHandling = DateTimeKind.Utc;
                DoSerialize(jsonWriter, saveHeader);
                // FlushFinalBlock runs on the EH.CE stream inside the using block, before the
                // streams are disposed.
                finalCryptoStream.FlushFinalBlock();
            }

            // This runs only after every stream has been disposed, and only if no exception was
            // thrown.
            CommitFiles(fileName, tmpFileName);
        }

        private void DoSerialize(JsonWriter jsonWriter, SaveGameDataHeader saveHeader)
        {
            jsonWriter.Formatting = Formatting.Indented;    // NOTE: Present in release, not critical since savegame is LZ4ed and encrypted.

            var jsonSerializer = CreateSerializer();

            // Write '{'
            jsonWriter.WriteStartObject();

            // Write "header": {SaveGameDataHeader}
            jsonWriter.WritePropertyName("header");
            jsonSerializer.Serialize(jsonWriter, saveHeader);

            // Write each IPersistent: "name": {object}
            foreach (var persistent in persistentList)
            {
                var persistentName = persistent.propertyName;
                var persistentType = persistent.propertyType;
                // Entries without a name or type are not written; DoLoad could not match them
                // either.
                if (persistentType == null || persistentName == null || persistentName == String.Empty)
                {
                    continue;
                }

                var persistentData = persistent.Serialize();
                // A null result writes no property, so on load this persistent's Deserialize is
                // not called and it keeps its OnPreLoad state.
                if (persistentData != null)
                {
                    jsonWriter.WritePropertyName(persistentName);
                    jsonSerializer.Serialize(jsonWriter, persistentData);
                }
            }

            // Write '}'
            jsonWriter.WriteEndObject();
            jsonWriter.Flush();
        }

        private JsonSerializer CreateSerializer()
        {
            var jsonSerializerSettings = new JsonSerializerSettings
            {
                ContractResolver = SaveGameContractResolver.Instance,
                Context = new StreamingContext(StreamingContextStates.File | StreamingContextStates.Persistence, new SaveGameConverter())
            };

            var serializer = JsonSerializer.Create(jsonSerializerSettings);

            // The save-game binder wraps the serializer's default binder together with
            // Data.Serialization.saveGameTypeMapping.
            serializer.Binder = new SaveGameSerializationBinder(serializer.Binder, Data.Serialization.saveGameTypeMapping);
            serializer.ReferenceResolver = new SimpleReferenceResolver();

            // NOTE: Format the date as a string in universal time and include a timezone
            serializer.Converters.Add(new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, DateTimeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss.fffffffK" });

            // Enums are written as their names rather than as numbers.
            serializer.Converters.Add(new StringEnumConverter());

            serializer.NullValueHandling = NullValueHandling.Ignore;
            // Null members are omitted when writing. Members missing from the input get their
            // default values, and members not in the type are ignored when reading.
            serializer.DefaultValueHandling = DefaultValueHandling.Populate;
            serializer.MissingMemberHandling = MissingMemberHandling.Ignore;

            // Auto writes a $type only when a runtime type differs from the declared type; Simple
            // writes assembly names without version details.
            serializer.TypeNameHandling = TypeNameHandling.Auto;
            serializer.TypeNameAssemblyFormat = FormatterAssemblyStyle.Simple;

            serializer.Culture = CultureInfo.InvariantCulture;

            // Floating-point values are read as double, and the invariant culture fixes number and
            // date formatting.
            serializer.FloatParseHandling = FloatParseHandling.Double;

            return serializer;
        }
        
        /// <summary>
        /// The Conditional attribute removes calls to these methods unless DEBUG is defined.
        /// </summary>
        [Conditional("DEBUG")]
        private void WriteDebugFile()
        {
        }

        [Conditional("DEBUG")]
        private void DebugDumpJsonReaderToFile(JsonReader jsonReader, string fileName)
        {
        }
        
        [Conditional("DEBUG")]
        private void SaveTextJson(SaveGameDataHeader saveHeader)
        {
        }
    }

}
