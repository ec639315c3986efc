// Stand-in for Android's Java bridge (AndroidJavaObject, AndroidJavaClass) as the share intent
// uses it. A device: it keeps the calls made on each object; startActivity writes the chooser's
// title and the shared text to the log.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        protected readonly string className;
        private readonly object[] args;
        protected readonly List<(string method, object[] args)> calls = new List<(string, object[])>();

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            this.args = args;
        }

        public void Call(string methodName, params object[] args)
        {
            calls.Add((methodName, args));
            if (methodName == "startActivity" && args[0] is AndroidJavaObject chooser)
            {
                var intent = chooser.args.OfType<AndroidJavaObject>().FirstOrDefault();
                var text = intent?.calls.LastOrDefault(c => c.method == "putExtra").args[1];
                Debug.Log($"startActivity: {chooser.args.OfType<string>().FirstOrDefault()}: {text}");
            }
        }

        /// <summary>
        /// The intent's builder calls hand back the object itself.
        /// </summary>
        public T Call<T>(string methodName, params object[] args)
        {
            calls.Add((methodName, args));
            return this is T self ? self : default;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }

        /// <summary>
        /// A static field: a string is its full name, an object a new one of that name.
        /// </summary>
        public T GetStatic<T>(string fieldName)
        {
            string full = $"{className}.{fieldName}";
            return typeof(T) == typeof(string) ? (T)(object)full : (T)(object)new AndroidJavaObject(full);
        }

        /// <summary>
        /// A static factory: a new object of this class, holding the call's arguments.
        /// </summary>
        public T CallStatic<T>(string methodName, params object[] args)
        {
            calls.Add((methodName, args));
            return (T)(object)new AndroidJavaObject(className, args);
        }
    }
}
