// Stand-in for Firebase Storage (Firebase.Storage): references by URL; there is no storage service
// here, so every download fails with a FirebaseException (the callers' failure path).
using System;
using System.Threading.Tasks;

namespace Firebase.Storage
{
    public sealed class FirebaseStorage
    {
        static readonly FirebaseStorage defaultInstance = new FirebaseStorage();

        public static FirebaseStorage DefaultInstance { get { return defaultInstance; } }

        public StorageReference GetReferenceFromUrl(string fullUrl) { return new StorageReference(fullUrl); }
    }

    public sealed class StorageReference
    {
        internal StorageReference(string url) { Path = url; }

        public string Path { get; private set; }

        public Task<byte[]> GetBytesAsync(long maxDownloadSizeBytes)
        {
            return Task.FromException<byte[]>(new FirebaseException(-13010, "Object does not exist at location: " + Path + " (no storage service in this build)."));
        }
    }
}
