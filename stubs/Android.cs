// Stand-in for Unity's Android bridge (UnityEngine.AndroidJavaClass, AndroidJavaObject, AndroidJavaRunnable):
// there is no Android here, so each call prints one line with the class, method and arguments; an activity's
// runOnUiThread runs the runnable it is given.
using System;
using System.Linq;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable
    {
        readonly string className;

        public AndroidJavaObject(string className) { this.className = className; }

        public void Call(string methodName, params object[] args)
        {
            Console.WriteLine("android: " + className + "." + methodName + "(" + string.Join(", ", args.Select(Show)) + ")");
            if (methodName == "runOnUiThread") ((AndroidJavaRunnable)args[0])();
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return (T)(object)new AndroidJavaObject(className);
        }

        public T GetStatic<T>(string fieldName)
        {
            Console.WriteLine("android: " + className + "." + fieldName);
            return (T)(object)new AndroidJavaObject(className + "." + fieldName);
        }

        static string Show(object arg)
        {
            return arg is string s ? "\"" + s + "\"" : arg is AndroidJavaObject o ? o.className : arg is Delegate ? "runnable" : Convert.ToString(arg);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
