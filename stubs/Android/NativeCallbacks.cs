// Stand-in of the Java side: the native path back into C#. The framework's Java classes answer the
// game by calling the framework's miberen.NativeMessageHandler.FireNativeCallback with a receiver
// id, a message id, the module and the arguments; this class makes that call. It also gives the
// services their data folders under Application.persistentDataPath and their log.
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace AndroidSide
{
    internal static class NativeCallbacks
    {
        private static MethodInfo sFireNativeCallback;

        /// <summary>Sends a message to the C# receiver; it is delivered on the main thread in a frame.</summary>
        public static void Fire(int receiverId, int messageId, string moduleIdentifier, string[] args = null, byte[] data = null)
        {
            if (sFireNativeCallback == null)
            {
                Type handler = AppDomain.CurrentDomain.GetAssemblies()
                    .Select(a => a.GetType("miberen.NativeMessageHandler", false))
                    .FirstOrDefault(t => t != null);
                if (handler == null) throw new InvalidOperationException("NativeMessageHandler is not loaded");
                sFireNativeCallback = handler.GetMethod("FireNativeCallback", BindingFlags.Public | BindingFlags.Static);
            }
            sFireNativeCallback.Invoke(null, new object[] { receiverId, messageId, moduleIdentifier, args ?? new string[0], data });
        }

        /// <summary>The data folder of a service, created on first use.</summary>
        public static string DataFolder(string service)
        {
            string folder = Path.Combine(UnityEngine.Application.persistentDataPath, "AndroidSide", service);
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>A file name for any identifier.</summary>
        public static string SafeFileName(string identifier)
        {
            char[] invalid = Path.GetInvalidFileNameChars();
            return new string((identifier ?? string.Empty).Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }

        public static void Log(string service, string message)
        {
            UnityEngine.Debug.Log("[Android " + service + "] " + message);
        }
    }
}
