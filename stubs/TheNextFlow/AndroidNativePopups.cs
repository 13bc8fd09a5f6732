// Stands in for TheNextFlow's Android native popups plugin (TheNextFlow.UnityPlugins): AndroidNativePopups; a toast is printed.
using UnityEngine;

namespace TheNextFlow.UnityPlugins
{
    public static class AndroidNativePopups
    {
        /// <summary>The callers spell the short duration both ways.</summary>
        public enum ToastDuration
        {
            Short = 0,
            SHORT = Short
        }

        public static void OpenToast(string message, ToastDuration duration)
        {
            Debug.Log("[Toast] " + message);
        }
    }
}
