// Stand-in for the Unity engine's Android bridge (AndroidJavaClass, AndroidJavaObject, AndroidJavaRunnable) and the app's Java side (not the real engine).
using System;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    /// <summary>
    /// A Java object of the phone: the activity (runOnUiThread, getWindow, LocationPayReq: the WeChat pay stand-in)
    /// and its window (setFlags).
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        /// <summary>The last flags the app gave the window.</summary>
        internal static int WindowFlags;

        readonly string javaClass;

        internal AndroidJavaObject(string className)
        {
            javaClass = className;
        }

        public T GetStatic<T>(string fieldName)
        {
            if (javaClass == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject("android.app.Activity");
            }
            throw new InvalidOperationException("No static field " + fieldName + " in " + javaClass);
        }

        public void Call(string methodName, params object[] args)
        {
            Call<object>(methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            switch (javaClass + "." + methodName)
            {
                case "android.app.Activity.runOnUiThread":
                    ((AndroidJavaRunnable)args[0])();
                    return default(T);
                case "android.app.Activity.getWindow":
                    return (T)(object)new AndroidJavaObject("android.view.Window");
                case "android.view.Window.setFlags":
                    WindowFlags = (int)args[0];
                    Debug.Log("Android window setFlags: " + args[0] + " mask " + args[1]);
                    return default(T);
                case "android.app.Activity.LocationPayReq":
                    Pay(args);
                    return default(T);
            }
            throw new InvalidOperationException("No method " + methodName + " in " + javaClass);
        }

        /// <summary>
        /// WeChat pay: args are fee, body, notify URL, order id, the GameObject and the method that get the answer.
        /// There is no WeChat here, so the payment never goes through: the answer is "-2" (cancelled), on a later frame.
        /// </summary>
        static void Pay(object[] args)
        {
            string target = (string)args[4];
            string method = (string)args[5];
            Debug.Log("WeChat pay request: order " + args[3] + ", fee " + args[0] + ", " + args[1]);
            PendingWork.Begin();
            EngineLoop.RunOnMainThread(() =>
            {
                try
                {
                    GameObject answer = GameObject.Find(target);
                    if (answer != null)
                    {
                        answer.SendMessage(method, "-2");
                    }
                    else
                    {
                        Debug.Log("WeChat pay answer: no active GameObject " + target);
                    }
                }
                finally
                {
                    PendingWork.End();
                }
            });
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
            : base(className)
        {
        }
    }
}
