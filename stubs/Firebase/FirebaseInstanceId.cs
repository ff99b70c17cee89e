// Stand-in for Firebase Instance ID (Firebase.InstanceId): one token made up on this machine for
// the life of the process.
using System;
using System.Threading.Tasks;

namespace Firebase.InstanceId
{
    public sealed class FirebaseInstanceId
    {
        static readonly FirebaseInstanceId defaultInstance = new FirebaseInstanceId();
        readonly string token = "local-" + Guid.NewGuid().ToString("N");

        public static FirebaseInstanceId DefaultInstance { get { return defaultInstance; } }

        public Task<string> GetTokenAsync() { return Task.FromResult(token); }
    }
}
