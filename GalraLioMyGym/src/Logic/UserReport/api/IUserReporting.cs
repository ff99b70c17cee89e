/*
 * Contract for a user report flow: create a report, then submit it with text fields and optional
 * save and log bytes from the providers, or cancel; progress, thumbnail and state arrive as Unity
 * events.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace GalraLio.MyGym.Logic.UserReport.api
{
    public interface IUserReporting
    {
        void Configure();
        UnityEvent<float> Progress { get; }
        UnityEvent<Texture2D> ThumbnailView { get; }
        UnityEvent<UserReportingState> ChangeState { get; }
        
        void Create(bool silent = false);
        void Submit(string category = "", string summary = "", string description = "", bool sendSave = true,
            bool sendLog = true);

        void Cancel();
        void Update();

        Func<byte[]> SaveProvider { set; }
        Func<byte[]> LogProvider { set; }
        
        UserReportingState State { get; }
    }
    
    /// <summary>
    /// Each state is a separate bit, so values can be combined.
    /// </summary>
    [Flags]
    public enum UserReportingState
    {
        Idle = 0x1,
        CreatingUserReport = 0x2,
        ShowingForm = 0x4,
        SubmittingForm = 0x8,
        Error = 0x10,
    }
}
