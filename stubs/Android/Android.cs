// Stand-in for the Android members that the Android head calls; there is no Android here.
using System;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        // The ids in Resource.designer.cs are final here: there are no library ids to renumber.
        public static void UpdateIdValues()
        {
        }
    }
}
