// Stand-in for Unity's Android bridge: runtime permissions, answered by the DEVICE_PERMISSION
// setting (granted unless "denied") when asked, and the Java classes the scripts read
// (android.os.Build$VERSION.SDK_INT from the DEVICE_SDK_INT setting).
using System;
using System.Collections.Generic;

namespace UnityEngine.Android
{
    public struct Permission
    {
        public const string ExternalStorageRead = "android.permission.READ_EXTERNAL_STORAGE";

        internal static readonly HashSet<string> granted = new HashSet<string>();

        public static bool HasUserAuthorizedPermission(string permission) { return granted.Contains(permission); }

        /// <summary>
        /// Unlike Unity, which shows the system dialog and returns before the user answers, this
        /// grants or denies at once, and HasUserAuthorizedPermission sees only grants made here.
        /// </summary>
        public static void RequestUserPermission(string permission)
        {
            bool yes = Application.Setting("DEVICE_PERMISSION", "granted") != "denied";
            Debug.Log("Permission " + permission + (yes ? " granted" : " denied"));
            if (yes) granted.Add(permission);
        }
    }
}

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;

        public AndroidJavaObject(string className) { this.className = className; }

        public T GetStatic<T>(string fieldName)
        {
            if (className == "android.os.Build$VERSION" && fieldName == "SDK_INT")
            {
                int sdk;
                object v = int.TryParse(Application.Setting("DEVICE_SDK_INT", "28"), out sdk) ? sdk : 28;
                return (T)v;
            }
            throw new InvalidOperationException("No Java field " + className + "." + fieldName + " on this device");
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
