// Stands in for Unity's Android bridge: it records the names of the Java methods called.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public static List<string> calls = new List<string>();

        public T Call<T>(string methodName, params object[] args)
        {
            calls.Add(methodName);
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }

        // Every static field is taken to be a Java object, as "currentActivity" is.
        public T GetStatic<T>(string fieldName) => (T)(object)new AndroidJavaObject();
    }
}
