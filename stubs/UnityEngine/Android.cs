// Stand-in for Unity's AndroidJavaObject/AndroidJavaClass: prints what the device is asked to do.
// Results are plain defaults: an object handle for objects, "en"/"US" for the locale's codes, and
// the intent action's value for Intent.ACTION_VIEW.
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        readonly string what;

        public AndroidJavaObject(string className, params object[] args)
        {
            what = className;
            Say("new " + className, args);
        }
        internal AndroidJavaObject(string what, bool quiet) { this.what = what; }

        static void Say(string call, object[] args) =>
            Debug.Log("[Android] " + call + "(" + string.Join(", ", (args ?? new object[0]).Select(Arg)) + ")");
        static string Arg(object a) => a == null ? "null" : a is string s ? "\"" + s + "\"" : a.ToString();
        public override string ToString() => what;

        static T Result<T>(string what, string member)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(what, true);
            if (typeof(T) == typeof(string) && member == "getLanguage") return (T)(object)"en";
            if (typeof(T) == typeof(string) && member == "getCountry") return (T)(object)"US";
            if (typeof(T) == typeof(string) && member == "ACTION_VIEW") return (T)(object)"android.intent.action.VIEW";
            // Any other call or static field gives the type's default (null, 0, false) here, where
            // Unity returns the value the Java side gives back.
            return default;
        }

        public void Call(string methodName, params object[] args) => Say(what + "." + methodName, args);
        public T Call<T>(string methodName, params object[] args)
        {
            Say(what + "." + methodName, args);
            return Result<T>(what + "." + methodName + "()", methodName);
        }
        public T CallStatic<T>(string methodName, params object[] args) => Call<T>(methodName, args);
        public T GetStatic<T>(string fieldName) => Result<T>(what + "." + fieldName, fieldName);
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { }
    }
}
