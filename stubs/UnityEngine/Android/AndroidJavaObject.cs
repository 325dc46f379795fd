// Stand-in of the Unity engine: UnityEngine.AndroidJavaObject, a reference to an object of the Java
// side. Here the Java side is a set of C# stand-ins in the assembly "Android" (stubs/Android): a Java
// class is found by its simple name (the part after the last dot) among that assembly's public
// classes, and a Java method, field or constructor by its name and the number and kinds of the
// arguments. A class without a stand-in throws AndroidJavaException, as on a device that lacks it.
// Objects coming back are wrapped in a new AndroidJavaObject when the caller asks for one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private const string JavaSideAssembly = "Android";
        private static readonly Dictionary<string, Type> sClasses = new Dictionary<string, Type>();

        internal readonly Type mClass;
        internal readonly object mObject;

        public AndroidJavaObject(string className, params object[] args)
        {
            mClass = FindClass(className);
            object[] converted = ConvertArgs(args);
            ConstructorInfo constructor = mClass.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(c => Accepts(c.GetParameters(), converted));
            if (constructor == null)
                throw new AndroidJavaException("java.lang.NoSuchMethodError: no constructor of " + className + " with " + converted.Length + " argument(s)", string.Empty);
            mObject = Invoke(() => constructor.Invoke(converted));
        }

        /// <summary>A class reference without an object (AndroidJavaClass).</summary>
        internal AndroidJavaObject(Type javaClass)
        {
            mClass = javaClass;
        }

        private AndroidJavaObject(object javaObject)
        {
            mClass = javaObject.GetType();
            mObject = javaObject;
        }

        // ---- methods ----
        public void Call(string methodName, params object[] args) { CallMethod(methodName, false, args); }

        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return Convert<ReturnType>(CallMethod(methodName, false, args)); }

        public void CallStatic(string methodName, params object[] args) { CallMethod(methodName, true, args); }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Convert<ReturnType>(CallMethod(methodName, true, args)); }

        // ---- fields ----
        public FieldType Get<FieldType>(string fieldName) { return Convert<FieldType>(GetField(fieldName, false)); }

        public void Set<FieldType>(string fieldName, FieldType val) { SetField(fieldName, false, val); }

        public FieldType GetStatic<FieldType>(string fieldName) { return Convert<FieldType>(GetField(fieldName, true)); }

        public void SetStatic<FieldType>(string fieldName, FieldType val) { SetField(fieldName, true, val); }

        /// <summary>
        /// Dispose does nothing in this stub, unlike Unity, where it releases the reference the
        /// object holds to its Java object.
        /// </summary>
        public void Dispose() { }

        // ---- lookup ----
        internal static Type FindClass(string className)
        {
            string simpleName = className.Substring(className.LastIndexOf('.') + 1);
            lock (sClasses)
            {
                Type found;
                if (sClasses.TryGetValue(simpleName, out found)) return found;
                Assembly javaSide = FindJavaSide();
                if (javaSide != null)
                    found = javaSide.GetExportedTypes().FirstOrDefault(t => t.IsClass && t.Name == simpleName && !t.IsNested);
                if (found == null)
                    throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className, string.Empty);
                sClasses[simpleName] = found;
                return found;
            }
        }

        private static Assembly FindJavaSide()
        {
            Assembly loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == JavaSideAssembly);
            if (loaded != null) return loaded;
            try { return Assembly.Load(new AssemblyName(JavaSideAssembly)); }
            catch (Exception) { return null; }
        }

        private object CallMethod(string methodName, bool isStatic, object[] args)
        {
            object[] converted = ConvertArgs(args);
            BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            MethodInfo method = mClass.GetMethods(flags)
                .FirstOrDefault(m => m.Name == methodName && Accepts(m.GetParameters(), converted));
            if (method == null || (!isStatic && mObject == null))
                throw new AndroidJavaException("java.lang.NoSuchMethodError: no " + (isStatic ? "static " : "") + "method " + methodName
                    + " with " + converted.Length + " argument(s) in " + mClass.Name, string.Empty);
            return Invoke(() => method.Invoke(isStatic ? null : mObject, converted));
        }

        private object GetField(string fieldName, bool isStatic)
        {
            BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            FieldInfo field = mClass.GetField(fieldName, flags);
            if (field != null) return field.GetValue(isStatic ? null : mObject);
            PropertyInfo property = mClass.GetProperty(fieldName, flags);
            if (property != null) return Invoke(() => property.GetValue(isStatic ? null : mObject));
            throw new AndroidJavaException("java.lang.NoSuchFieldError: " + fieldName + " in " + mClass.Name, string.Empty);
        }

        private void SetField(string fieldName, bool isStatic, object value)
        {
            BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            value = ConvertArgs(new object[] { value })[0];
            FieldInfo field = mClass.GetField(fieldName, flags);
            if (field != null) { field.SetValue(isStatic ? null : mObject, value); return; }
            PropertyInfo property = mClass.GetProperty(fieldName, flags);
            if (property != null && property.CanWrite) { Invoke(() => { property.SetValue(isStatic ? null : mObject, value); return null; }); return; }
            throw new AndroidJavaException("java.lang.NoSuchFieldError: " + fieldName + " in " + mClass.Name, string.Empty);
        }

        private static object Invoke(Func<object> call)
        {
            try { return call(); }
            catch (TargetInvocationException e)
            {
                Exception inner = e.InnerException ?? e;
                throw new AndroidJavaException(inner.GetType().Name + ": " + inner.Message, inner);
            }
        }

        // ---- arguments and results ----
        private static object[] ConvertArgs(object[] args)
        {
            if (args == null) return new object[0];
            object[] converted = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                AndroidJavaObject javaObject = args[i] as AndroidJavaObject;
                converted[i] = javaObject != null ? javaObject.mObject : args[i];
            }
            return converted;
        }

        private static bool Accepts(ParameterInfo[] parameters, object[] args)
        {
            if (parameters.Length != args.Length) return false;
            for (int i = 0; i < args.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                if (args[i] == null)
                {
                    if (type.IsValueType && Nullable.GetUnderlyingType(type) == null) return false;
                }
                else if (!type.IsInstanceOfType(args[i]))
                {
                    return false;
                }
            }
            return true;
        }

        private static T Convert<T>(object result)
        {
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)))
                return result == null ? default(T) : (T)(object)new AndroidJavaObject(result);
            if (result == null) return default(T);
            if (result is T) return (T)result;
            return (T)System.Convert.ChangeType(result, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
