// Stand-in for the Unity engine (UnityEngine): the Android Java bridge (AndroidJNI,
// AndroidJavaClass, AndroidJavaObject). There is no Java VM in the headless player: JNI look-ups
// find nothing and making a Java class or object throws, as off-device in Unity.
using System;

namespace UnityEngine
{
    public static class AndroidJNI
    {
        public static IntPtr FindClass(string name) { throw new PlatformNotSupportedException("AndroidJNI: no Java VM in the headless player"); }
        public static IntPtr GetStaticFieldID(IntPtr clazz, string name, string sig) { throw new PlatformNotSupportedException("AndroidJNI: no Java VM in the headless player"); }
        public static int GetStaticIntField(IntPtr clazz, IntPtr fieldID) { throw new PlatformNotSupportedException("AndroidJNI: no Java VM in the headless player"); }
        public static IntPtr ExceptionOccurred() { return IntPtr.Zero; }
        public static void ExceptionDescribe() { }
        public static void ExceptionClear() { }
    }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw new PlatformNotSupportedException("AndroidJavaObject '" + className + "': no Java VM in the headless player");
        }
        internal AndroidJavaObject() { }
        public T GetStatic<T>(string fieldName) { throw new PlatformNotSupportedException(); }
        public void CallStatic(string methodName, params object[] args) { throw new PlatformNotSupportedException(); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            throw new PlatformNotSupportedException("AndroidJavaClass '" + className + "': no Java VM in the headless player");
        }
    }
}
