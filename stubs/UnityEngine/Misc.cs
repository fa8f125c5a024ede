// Stands in for Unity's inspector attributes, Camera, QualitySettings and the Android Java bridge (which always throws here).
using System;
using System.Linq;

namespace UnityEngine
{
    public abstract class PropertyAttribute : Attribute { }

    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    public class MultilineAttribute : PropertyAttribute
    {
        public readonly int lines;
        public MultilineAttribute() : this(3) { }
        public MultilineAttribute(int lines) { this.lines = lines; }
    }

    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    public class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera"); } }

        // Perspective projection; fieldOfView is vertical, the aspect that of the screen.
        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 d = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            float t = d.z * MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2f), aspect = (float)Screen.width / Screen.height;
            return new Vector3(Screen.width / 2f * (1 + d.x / (t * aspect)), Screen.height / 2f * (1 + d.y / t), d.z);
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
        static int level = 2;
        /// <summary>
        /// The level names and the starting level are fixed in this stub, whereas Unity reads both
        /// from the project's quality settings.
        /// </summary>
        public static string[] names { get { return new[] { "Low", "Medium", "High" }; } }
        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { level = Mathf.Clamp(index, 0, names.Length - 1); }
    }

    public struct jvalue { public IntPtr l; }

    public static class AndroidJNI
    {
        internal static Exception NoVM() { return new Exception("Android Java calls need a Java VM, which this host does not have"); }
        public static IntPtr FindClass(string name) { throw NoVM(); }
        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { throw NoVM(); }
        public static string CallStringMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { throw NoVM(); }
    }

    public static class AndroidJNIHelper
    {
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature) { throw AndroidJNI.NoVM(); }
    }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { throw AndroidJNI.NoVM(); }
        public IntPtr GetRawObject() { throw AndroidJNI.NoVM(); }
        public T Call<T>(string methodName, params object[] args) { throw AndroidJNI.NoVM(); }
        public T GetStatic<T>(string fieldName) { throw AndroidJNI.NoVM(); }
        public void Dispose() { throw AndroidJNI.NoVM(); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
