using System;
using System.Collections.Generic;
using UnityEngine;

namespace miberen {

	/// <summary>
	/// The way back from the native side: every answer of a backend arrives as a callback for a
	/// receiver id (the managers register themselves). The native side may call from any thread,
	/// so callbacks are queued and delivered on the main thread, in the Update of a persistent
	/// object; a callback fired during a frame reaches its receiver at the latest in the next one.
	/// </summary>
	public class NativeMessageHandler : MonoBehaviour {

		private struct NativeMessage {
			public int receiverIdentifier;
			public int messageIdentifier;
			public string moduleIdentifier;
			public string[] messageArguments;
			public byte[] binaryData;
		}

		private static readonly object sLock = new object();
		private static readonly Queue<NativeMessage> sMessages = new Queue<NativeMessage>();
		private static readonly Dictionary<int, INativeMessageReceiver> sReceivers = new Dictionary<int, INativeMessageReceiver>();
		private static int sNextReceiverIdentifier = 1;
		private static NativeMessageHandler sInstance = null;

		public static int RegisterReceiver(INativeMessageReceiver receiver) {
			int receiverIdentifier;
			lock (sLock) {
				receiverIdentifier = sNextReceiverIdentifier++;
				sReceivers.Add(receiverIdentifier, receiver);
			}
			EnsureInstance();
			return receiverIdentifier;
		}

		public static void UnregisterReceiver(int receiverIdentifier) {
			lock (sLock) {
				sReceivers.Remove(receiverIdentifier);
			}
		}

		public static void FireNativeCallback(int receiverIdentifier, int messageIdentifier, string moduleIdentifier, string[] messageArguments = null, byte[] binaryData = null) {
			NativeMessage message = new NativeMessage();
			message.receiverIdentifier = receiverIdentifier;
			message.messageIdentifier = messageIdentifier;
			message.moduleIdentifier = moduleIdentifier;
			message.messageArguments = messageArguments ?? new string[0];
			message.binaryData = binaryData;
			lock (sLock) {
				sMessages.Enqueue(message);
			}
			EnsureInstance();
		}

		private static void EnsureInstance() {
			if (sInstance == null) {
				GameObject handlerObject = new GameObject("NativeMessageHandler");
				DontDestroyOnLoad(handlerObject);
				sInstance = handlerObject.AddComponent<NativeMessageHandler>();
			}
		}

		void Update() {
			// Only the messages queued before this frame's delivery are handled now; callbacks fired
			// by a receiver while it handles one wait for the next frame.
			NativeMessage[] messages;
			lock (sLock) {
				messages = sMessages.ToArray();
				sMessages.Clear();
			}
			for (int i = 0; i < messages.Length; ++i) {
				INativeMessageReceiver receiver;
				lock (sLock) {
					sReceivers.TryGetValue(messages[i].receiverIdentifier, out receiver);
				}
				if (receiver == null) {
					Debug.LogWarning("NativeMessageHandler: no receiver " + messages[i].receiverIdentifier + " for message " + messages[i].messageIdentifier);
					continue;
				}
				try {
					receiver.OnNativeMessageReceived(messages[i].messageIdentifier, messages[i].moduleIdentifier, messages[i].messageArguments, messages[i].binaryData);
				}
				catch (Exception e) {
					Debug.LogException(e);
				}
			}
		}

		void OnDestroy() {
			if (sInstance == this) {
				sInstance = null;
			}
		}
	}
}
