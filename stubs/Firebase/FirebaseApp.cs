// Stand-in for the Firebase Unity SDK core (namespace Firebase): FirebaseApp's dependency check,
// which always finds the (local) dependencies available, and FirebaseException.
using System;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableDisabled, UnavailableInvalid, UnavilableMissing, UnavailablePermission, UnavailableUpdating, UnavailableUpdaterequired, UnavailableOther }

    public sealed class FirebaseApp
    {
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }

    public class FirebaseException : Exception
    {
        public FirebaseException() { }
        public FirebaseException(int errorCode, string message) : base(message) { ErrorCode = errorCode; }
        public FirebaseException(int errorCode, string message, Exception inner) : base(message, inner) { ErrorCode = errorCode; }

        public int ErrorCode { get; private set; }
    }
}
