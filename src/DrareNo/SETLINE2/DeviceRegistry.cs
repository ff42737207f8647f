using System;
using System.Collections.Generic;

namespace DrareNo.SETLINE2 {

	/// <summary>
	/// The devices of the running program, so that a saved name or a type finds its device.
	/// </summary>
	public static class DeviceRegistry {

		private static readonly List<InteractiveObject> devices = new List<InteractiveObject>();

		public static void Register(InteractiveObject io) {
			lock (devices) {
				if (!devices.Contains(io)) {
					devices.Add(io);
				}
			}
		}

		public static void Unregister(InteractiveObject io) {
			lock (devices) {
				devices.Remove(io);
			}
		}

		public static void UnregisterAll() {
			lock (devices) {
				devices.Clear();
			}
		}

		public static bool IsRegistered(InteractiveObject io) {
			lock (devices) {
				return devices.Contains(io);
			}
		}

		public static List<InteractiveObject> FindAllDevices() {
			lock (devices) {
				return new List<InteractiveObject>(devices);
			}
		}

		/// <summary>
		/// The first device registered with that DisplayName, or null.
		/// </summary>
		public static InteractiveObject FindDeviceByDisplayName(string name) {
			lock (devices) {
				return devices.Find(io => io.DisplayName == name);
			}
		}

		/// <summary>
		/// Devices of exactly that type, or with exactType false also of its derived types.
		/// </summary>
		public static List<InteractiveObject> FindDevicesOfType(Type type, bool exactType) {
			lock (devices) {
				return devices.FindAll(io => exactType ? io.GetType() == type : type.IsInstanceOfType(io));
			}
		}
	}
}
