/*
 * Non-generic UnityEvent subclasses that carry float, Texture2D and UserReportingState payloads.
 */
using GalraLio.MyGym.Logic.UserReport.api;
using UnityEngine;
using UnityEngine.Events;

namespace GalraLio.MyGym.Logic.UserReport.imp {
    internal class ProgressEvent : UnityEvent<float> { }
    
    internal class ThumbnailEvent : UnityEvent<Texture2D> { }
    
    internal class ChangeStateEvent : UnityEvent<UserReportingState> { }   
}
