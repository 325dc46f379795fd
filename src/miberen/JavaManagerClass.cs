using UnityEngine;

namespace miberen {

	/// <summary>
	/// The manager class of one kind of connector on the native (Java) side, shared by the
	/// connectors of that kind: made when the first connector is created, which also configures it
	/// with the receiver id of the C# manager that hears its answers.
	/// </summary>
	public class JavaManagerClass {

		private readonly string mClassName;
		private AndroidJavaClass mClass = null;
		private int mConnectorCount = 0;

		public JavaManagerClass(string className) {
			mClassName = className;
		}

		public void Configure(int receiverId) {
			if (mClass == null) {
				mClass = new AndroidJavaClass(mClassName);
			}
			// call configure only on the first native java connector is created
			if (mConnectorCount == 0) {
				mClass.CallStatic("configure", receiverId);
			}
			mConnectorCount++;
		}

		public void Release() {
			mConnectorCount--;
		}

		public void CallStatic(string methodName, params object[] args) {
			mClass.CallStatic(methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args) {
			return mClass.CallStatic<T>(methodName, args);
		}
	}
}
