// Stand-in for Xamarin.Android's Java bindings (Mono.Android): only the members that the app calls.
using System;
using Android.Runtime;

namespace Java.Lang
{
    public class Object
    {
        public Object() { }
        public Object(IntPtr handle, JniHandleOwnership transfer) { }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }
        public string Path { get; private set; }
    }
}

namespace Java.Interop
{
    /// <summary>Marks a method that the page's scripts may call on a registered object.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ExportAttribute : Attribute
    {
        public ExportAttribute(string name) { Name = name; }
        public string Name { get; private set; }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer, TransferLocalRef }

    public struct JValue
    {
        public JValue(bool value) { }
    }

    /// <summary>There is no Java VM on this device: handles are empty and calls do nothing.</summary>
    public static class JNIEnv
    {
        public static IntPtr FindClass(Type type) { return IntPtr.Zero; }
        public static IntPtr GetStaticMethodID(IntPtr jclass, string name, string signature) { return IntPtr.Zero; }
        public static void CallStaticVoidMethod(IntPtr jclass, IntPtr jmethod, params JValue[] args) { }
    }
}
