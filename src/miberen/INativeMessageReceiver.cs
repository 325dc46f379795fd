namespace miberen {

	/// <summary>
	/// Receives the messages the native side sends back for a receiver id (see NativeMessageHandler).
	/// </summary>
	public interface INativeMessageReceiver {
		void OnNativeMessageReceived(int messageIdentifier, string moduleIdentifier, string[] messageArguments, byte[] binaryData);
	}
}
