// Stand-in for the parts of Android's Mono.Android that src/ uses; there is no Android here.

namespace Android.App
{
    /// <summary>Marks the Android application class; nothing reads it here.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
    }
}

namespace Android.OS
{
    public static class Process
    {
        public static int MyPid() => Environment.ProcessId;

        /// <summary>Ends the process at once, as Android does; nothing after it runs.</summary>
        public static void KillProcess(int pid) => System.Diagnostics.Process.GetProcessById(pid).Kill();
    }
}
