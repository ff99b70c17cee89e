/*
 * Syncs the player's profile save with the server. Each class is an ApiRequest subclass that sets
 * its path, method and status mapping and handles the decoded reply. GetProfileRequest decodes the
 * Base-64 save into a local file, then builds NetworkFileTimeStamps from the file's write time,
 * the server's times and the HTTP Date header. PostProfileRequest reads the same kind of file into
 * Base-64 and records the send time in GetRequestData, then reuses that time in HandleResponse, so
 * the payload must be built before the reply is handled. LoginRequest treats both 200 and 201 as
 * success and flags a 201 as a new client id.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI;
using UnityEngine;
using Loc = GalraLio.MyGym.Data.Loc;

namespace GalraLio.MyGym.Core.Network.Requests
{
    public class GetProfileRequest : ApiRequest<GetProfileDataStatus, ProfileApiGetResponseData>
    {
        private readonly string profileId;
        /// <summary>
        /// Destination of the downloaded save; it is overwritten on success.
        /// </summary>
        private readonly FileInfo fileInfo;

        public GetProfileRequest(string profileId, FileInfo file)
        {
            this.profileId = profileId;
            this.fileInfo = file;
        }

        public override BestHTTP.HTTPMethods Method { get { return BestHTTP.HTTPMethods.Get; } }

        /// <summary>
        /// The path uses CurrentClientId; profileId only goes into the time stamps.
        /// </summary>
        public override string Uri { get { return string.Format("/api/profile/{0}", CurrentClientId); } }

        /// <summary>
        /// Stays null unless the save was decoded, written and stamped without an exception.
        /// </summary>
        public NetworkFileTimeStamps TimeStamps { get; set; }

        protected override void AddStatusHandlings(IDictionary<HttpStatusCode, GetProfileDataStatus> statusHandlings)
        {
            base.AddStatusHandlings(statusHandlings);
            // Added after the base mappings, so a 404 reports NotFound and not whatever the base
            // class assigns to it.
            statusHandlings[HttpStatusCode.NotFound] = GetProfileDataStatus.NotFound;
        }

        protected override void HandleResponse()
        {
            // A null or empty save, which is also the default in ProfileApiGetResponseData, counts
            // as InvalidResponse and leaves the file untouched.
            if (!string.IsNullOrEmpty(Result.save))
            {
                // The outer catch turns Base-64 decode failures into InvalidResponse. The inner
                // catch turns write and stamping failures into FileIOError, so the two causes get
                // different statuses.
                try
                {
                    var save = Convert.FromBase64String(Result.save);
                    try
                    {
                        using (var stream = fileInfo.Create())
                        {
                            stream.Write(save, 0, save.Length);
                        }

                        // FileInfo caches attributes, so without Refresh LastWriteTimeUtc could
                        // show the state before the write.
                        fileInfo.Refresh();
                        // When the Date header is missing or unparseable this is MinValue, and the
                        // file's own write time is used in its place as the server time.
                        var serverTime = GetServerTime();
                        TimeStamps = new NetworkFileTimeStamps(
                            profileId,
                            fileInfo.LastWriteTimeUtc.ToUniversalTime(),
                            Result.profile_saved,
                            Result.client_time,
                            serverTime != DateTime.MinValue ? serverTime : fileInfo.LastWriteTimeUtc.ToUniversalTime(),
                            fileInfo.LastWriteTimeUtc.ToUniversalTime()
                            );
                    }
                    catch (Exception e)
                    {
                        Debug.LogErrorFormat("REST request {0}. Failed to write file '{1}'. Exception:\n{2}",
                            Request,
                            fileInfo.FullName,
                            e
                        );
                        Status = GetProfileDataStatus.FileIOError;
                    }

                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("REST request {0}. Failed to convert 'save' field in response from Base-64. Exception:\n{1}",
                        Request,
                        e
                    );
                    Status = GetProfileDataStatus.InvalidResponse;
                }
            }
            else
            {
                Debug.LogErrorFormat("REST request {0}. Empty 'save' field in response.",
                    Request
                    );
                Status = GetProfileDataStatus.InvalidResponse;
            }
        }

        
        
        /// <summary>
        /// Reads the first Date header of the response and parses it as RFC 1123. It returns
        /// MinValue, with a warning, when the header is empty or does not parse.
        /// </summary>
        private DateTime GetServerTime()
        {
            var rawDate = Request.Response.GetFirstHeaderValue("Date");
            if (string.IsNullOrEmpty(rawDate))
            {
                Debug.LogWarning("Missing Wrong \"Date\" header format in request's response.");
                return DateTime.MinValue;
            }

            DateTime date;
            // "r" is the RFC 1123 pattern. AssumeUniversal with AdjustToUniversal yields a
            // UTC-kind value instead of converting it to local time.
            var isParsed = DateTime.TryParseExact(
                rawDate, 
                "r", //rfc1123
                DateTimeFormatInfo.InvariantInfo, 
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, 
                out date
            );

            if (!isParsed)
            {
                Debug.LogWarningFormat($"Wrong \"Date\" header format in request's response, must be in RFC-1123 format: '{rawDate}'.");
                return DateTime.MinValue;
            }
            return date;
        }
    }


    /// <summary>
    /// Reply body for GetProfileRequest. The parameterless constructor leaves save empty and both
    /// times at MinValue, which HandleResponse treats as InvalidResponse.
    /// </summary>
    public class ProfileApiGetResponseData
    {
        public string save;
        public DateTime client_time;
        public DateTime profile_saved;

        public ProfileApiGetResponseData(string save, DateTime client_time, DateTime profileSaved)
        {
            this.save = save;
            this.client_time = client_time;
            this.profile_saved = profileSaved;
        }

        public ProfileApiGetResponseData()
        {
            this.save = string.Empty;
            this.client_time = DateTime.MinValue;
            this.profile_saved = DateTime.MinValue;
        }
    }

    public class LoginRequest : ApiRequest<LoginStatus, LoginData>
    {
        /// <summary>
        /// Starts as ConnectionFailed until the base class assigns another status.
        /// </summary>
        public override LoginStatus Status { get; protected set; } = LoginStatus.ConnectionFailed;

        public LoginRequest(bool isStartupLogin = false, bool switchToSelf = false)
        {
            IsStartupLogin = isStartupLogin;
            SwitchToSelf = switchToSelf;
        }

        /// <summary>
        /// Login is the request that establishes the session, so it does not ask for one first.
        /// </summary>
        public override bool NeedLogin { get { return false; } }
        public override BestHTTP.HTTPMethods Method { get { return BestHTTP.HTTPMethods.Post; } }

        public override string Uri { get { return string.Format("/api/login/{0}", CurrentClientId); } }

        public override bool OnlyOneAtTime { get { return true; } }
        /// <summary>
        /// Startup logins take both timeouts from Settings; any other login uses the base values.
        /// </summary>
        public override float ConnectionTimeout { get { return IsStartupLogin ? this.Settings.startupLoginConnectionTimeout : base.ConnectionTimeout; } }
        public override float Timeout { get { return IsStartupLogin ? this.Settings.startupLoginTimeout : base.Timeout; } }

        protected override object GetRequestData()
        {
            // Serialised as a single "switch" boolean through the JsonProperty name on the struct.
            return new LoginApiPostRequestData(SwitchToSelf);
        }

        public bool IsStartupLogin { get; }
        public bool SwitchToSelf { get; }
        public bool IsNewClientId { get; private set; }

        protected override HttpStatusCode[] AcceptableCodes
        {
            // A 201 is accepted as well as 200, since the login endpoint can create the client id.
            get { return new[] { HttpStatusCode.OK, HttpStatusCode.Created }; }
        }

        protected override void AddStatusHandlings(IDictionary<HttpStatusCode, LoginStatus> statusHandlings)
        {
            base.AddStatusHandlings(statusHandlings);

            // Because 201 also maps to OK, HandleResponse has to read the raw status code to tell
            // a new client apart.
            statusHandlings[HttpStatusCode.Created] = LoginStatus.OK;
        }

        protected override void HandleResponse()
        {
            if (Status == LoginStatus.OK)
            {
                // Only a 201 marks the id as new. In that case both lastClientId and
                // activeClientId in Result are set to CurrentClientId.
                IsNewClientId = Request.Response.StatusCode == (int)HttpStatusCode.Created;
                if (IsNewClientId)
                {
                    Result.lastClientId = CurrentClientId;
                    Result.activeClientId = CurrentClientId;
                }
            }
        }

        private struct LoginApiPostRequestData
        {
            // ReSharper disable once NotAccessedField.Local
            [JsonProperty("switch")] public bool switchToSelf;

            public LoginApiPostRequestData(bool switchToSelf)
            {
                this.switchToSelf = switchToSelf;
            }
        }
    }
    
    public class PostProfileRequest : ApiRequest<SendProfileDataStatus, ProfileApiPostResponseData>
    {
        /// <summary>
        /// Used only for the analytics event and the time stamps, not in the path.
        /// </summary>
        private string profileId;
        private readonly int level;
        private readonly int experience;
        private readonly FileInfo fileInfo;

        /// <summary>
        /// Written in GetRequestData and read in HandleResponse, so it keeps its default if the
        /// payload was never built.
        /// </summary>
        private DateTime sendTime;
        
        public PostProfileRequest(string profileId, int level, int experience, FileInfo fileInfo)
        {
            this.level = level;
            this.experience = experience;
            this.fileInfo = fileInfo;
            this.profileId = profileId;
        }

        public override bool NeedLogin { get { return false; } }
        public override string Uri { get { return string.Format("/api/profile/{0}", CurrentClientId); } }
        public override BestHTTP.HTTPMethods Method { get { return BestHTTP.HTTPMethods.Post; } }

        protected override void AddStatusHandlings(IDictionary<HttpStatusCode, SendProfileDataStatus> statusHandlings)
        {
            base.AddStatusHandlings(statusHandlings);
            statusHandlings[HttpStatusCode.NotFound] = SendProfileDataStatus.NotFound;
            // 404 maps to NotFound and 409 to Conflict, on top of the base mappings.
            statusHandlings[HttpStatusCode.Conflict] = SendProfileDataStatus.Conflict;
        }

        /// <summary>
        /// Left null when the upload ends in a conflict.
        /// </summary>
        public NetworkFileTimeStamps TimeStamps { get; private set; }

        protected override object GetRequestData()
        {
            // The constructor sets client_time to UtcNow; that value is overwritten below.
            var data = new ProfileApiPostRequestData(level, experience);
            try
            {
                using (var stream = fileInfo.OpenRead())
                {
                    // The buffer is sized to the whole file, and the read length is cast to int.
                    var contents = new byte[fileInfo.Length];
                    var result = stream.Read(contents, 0, (int)fileInfo.Length);
                    if (result != fileInfo.Length)
                    {
                        return new ValueTuple<SendProfileDataStatus, NetworkFileTimeStamps>(SendProfileDataStatus.FileIOError, null);
                    }
                    data.save = Convert.ToBase64String(contents);
                }
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("REST request {0}. Failed to read file '{1}'. Exception:\n{2}",
                    Request,
                    fileInfo.FullName,
                    e
                );
                // Read failures are logged with the file path and then rethrown, so the exception
                // still reaches whatever called GetRequestData.
                throw;
            }

            // client_time and sendTime share one UtcNow reading, so the stamps match exactly what
            // the server received.
            data.client_time = sendTime = DateTime.UtcNow;
            return data;
        }
        
        
        protected override void HandleResponse()
        {
            // On a conflict the code logs an analytics event and queues a modal whose confirm
            // action schedules a full reload. It then returns early, leaving TimeStamps null.
            if (Status == SendProfileDataStatus.Conflict)
            {
                PersistentCore.instance.Analytics.GameEvent("Save Upload Conflict: In-Game", "ProfileID", profileId);
                
                // In-game we want to know as soon as error appears
                PersistentCore.instance.modalConfirmWindow.QueueModalConfirmMessage(
                    Loc.Get("InGameSyncSaveConflictHeader"),
                    Loc.Get("InGameSyncSaveConflictMessage"),
                    PersistentCore.ScheduleFullReload,
                    Loc.Get("idRestart"),
                    null,
                    "Cancel",
                    ModalConfirmWindow.IconType.Default);

                return;
            }
            
            // Combines the file's current write time, the server's profile_saved and the time the
            // payload was built.
            TimeStamps = new NetworkFileTimeStamps(
                profileId,
                fileInfo.LastWriteTimeUtc.ToUniversalTime(),
                Result.profile_saved,
                sendTime
                );
        }
    }

    /// <summary>
    /// Reply body for PostProfileRequest. The parameterless constructor sets profile_saved to
    /// MinValue.
    /// </summary>
    public class ProfileApiPostResponseData
    {
        public DateTime profile_saved;

        public ProfileApiPostResponseData(DateTime profile_saved)
        {
            this.profile_saved = profile_saved;
        }

        public ProfileApiPostResponseData()
        {
            this.profile_saved = DateTime.MinValue;
        }
    }

    /// <summary>
    /// Upload body; save holds the Base-64 file contents and client_time the send time.
    /// </summary>
    public class ProfileApiPostRequestData
    {
        public int level;
        public int experience;
        public string save;
        public DateTime client_time;

        public ProfileApiPostRequestData()
        {
            level = 0;
            experience = 0;
            save = string.Empty;
            client_time = DateTime.MinValue;
        }

        public ProfileApiPostRequestData(int level, int experience)
        {
            this.level = level;
            this.experience = experience;
            save = string.Empty;
            client_time = DateTime.UtcNow;
        }
    }
}
