// Stand-in for Unity's engine (UnityEngine): AndroidJavaClass as the device and its native share plugin, which writes the image to a file and prints the share.
using System;
using System.IO;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string m_ClassName;
        /// <summary>
        /// Arguments are ignored and no Java object exists, so Dispose frees nothing, unlike Unity,
        /// which constructs the object through JNI and releases its reference on Dispose.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        static readonly AndroidJavaObject s_UnityActivity = new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
        static AndroidJavaObject s_PluginActivity;

        public AndroidJavaClass(string className) : base(className) { }

        public T GetStatic<T>(string fieldName)
        {
            if (m_ClassName == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity") return (T)(object)s_UnityActivity;
            throw new MissingFieldException(m_ClassName, fieldName);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            switch (m_ClassName + "." + methodName)
            {
                case "com.valdemex.androidnative.MainActivity.setCurrentActivity":
                    s_PluginActivity = (AndroidJavaObject)args[0];
                    break;
                case "com.valdemex.androidnative.Sharing.shareImageAndText":
                    if (s_PluginActivity == null) throw new InvalidOperationException("The share plugin holds no activity.");
                    string path = Path.Combine(Application.persistentDataPath, "share.png");
                    File.WriteAllBytes(path, (byte[])args[2]);
                    Console.WriteLine("[Share] " + args[0] + " | " + args[1] + " | image " + path);
                    break;
                default:
                    throw new MissingMethodException(m_ClassName, methodName);
            }
        }
    }
}
