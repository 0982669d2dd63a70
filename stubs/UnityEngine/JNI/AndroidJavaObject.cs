// Stand-in for Unity's Java bridge (AndroidJavaObject, AndroidJavaClass). Only the Java classes the game
// reaches exist: com.unity3d.player.UnityPlayer (currentActivity is a plain object whose package manager knows
// no other app) and the FreeWheel ad plug-in com.tallavex.services.FreeWheelController (see FreeWheelPlugin).
// Anything else logs and answers default.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        internal AndroidJavaObject(string className)
        {
            ClassName = className;
        }

        internal string ClassName { get; private set; }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            object result = null;
            if (ClassName == "com.unity3d.player.UnityPlayerActivity" && methodName == "getPackageManager")
            {
                result = new AndroidJavaObject("android.content.pm.PackageManager");
            }
            else if (ClassName == "android.content.pm.PackageManager" && methodName == "getLaunchIntentForPackage")
            {
                Debug.Log("Java: no app " + (args.Length > 0 ? args[0] : null) + " is installed");
            }
            else
            {
                // Unity throws an AndroidJavaException when the Java method is missing, but this
                // stub only logs and returns the default; GetStatic and CallStatic do the same for
                // missing fields and static methods.
                Debug.Log("Java: no method " + ClassName + "." + methodName);
            }
            return result is ReturnType ? (ReturnType)result : default(ReturnType);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (ClassName == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
            {
                return (FieldType)(object)new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
            }
            Debug.Log("Java: no static field " + ClassName + "." + fieldName);
            return default(FieldType);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Call(methodName, args);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            object result = Call(methodName, args);
            return result is ReturnType ? (ReturnType)result : default(ReturnType);
        }

        private object Call(string methodName, object[] args)
        {
            if (ClassName == FreeWheelPlugin.ClassName)
            {
                return FreeWheelPlugin.Call(methodName, args);
            }
            Debug.Log("Java: no static method " + ClassName + "." + methodName);
            return null;
        }
    }
}
