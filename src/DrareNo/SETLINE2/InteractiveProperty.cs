using System;

namespace DrareNo.SETLINE2 {

	/// <summary>
	/// One named value of a device. Update is a value read from the device and raises
	/// PropertyUpdated; Write is a command from the user and raises PropertyWritten, which makes
	/// the device act (Online -> Connect). Both also raise PropertyChanged. A property does not
	/// register itself: the device adds it to its PropertyStub when it wants it listed.
	/// </summary>
	public abstract class InteractiveProperty : IDisposable {

		private readonly InteractiveObject device;
		private readonly string name;
		private bool readOnly;
		private bool supported = true;

		public event EventHandler PropertyUpdated;
		public event EventHandler PropertyWritten;
		public event EventHandler PropertyChanged;

		protected InteractiveProperty(InteractiveObject io, string name, bool readOnly) {
			this.device = io;
			this.name = name;
			this.readOnly = readOnly;
		}

		public string Description { get; set; }

		public InteractiveObject Device {
			get { return device; }
		}

		public virtual string DisplayName {
			get { return name; }
		}

		public bool IsSupported {
			get { return supported; }
			set { if (supported != value) { supported = value; OnPropertyChanged(); } }
		}

		public bool IsReadOnly {
			get { return readOnly; }
			set { if (readOnly != value) { readOnly = value; OnPropertyChanged(); } }
		}

		/// <summary>
		/// Back to the default value, notified as an update when something changed.
		/// </summary>
		public abstract void Reset();

		public virtual void OnPropertyUpdated() {
			EventHandler handler = PropertyUpdated;
			if (handler != null) {
				handler(this, EventArgs.Empty);
			}
			OnPropertyChanged();
		}

		/// <summary>
		/// A handler that throws (a connection that fails) puts the device in the ERROR state under
		/// this property's key, unless the device already tells an error, and the exception goes on
		/// to the writer; the next successful write clears that key.
		/// </summary>
		public virtual void OnPropertyWritten() {
			EventHandler handler = PropertyWritten;
			try {
				if (handler != null) {
					handler(this, EventArgs.Empty);
				}
			} catch (Exception e) {
				if (device != null && !PropertyStub.DontCatch(e) && device.State != IOStateLevels.ERROR) {
					device.StateProperty.Set(IOStateLevels.ERROR, this, e.Message);
				}
				throw;
			}
			if (device != null && device.StateProperty != this) {
				device.StateProperty.Reset(this);
			}
			OnPropertyChanged();
		}

		protected virtual void OnPropertyChanged() {
			EventHandler handler = PropertyChanged;
			if (handler != null) {
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Drops every listener; a second call does nothing more.
		/// </summary>
		public virtual void Dispose() {
			PropertyUpdated = null;
			PropertyWritten = null;
			PropertyChanged = null;
		}
	}

	/// <summary>
	/// A property holding one value of type T and its default. Update and Write notify only when
	/// the value changes; a Write whose handlers throw puts the old value back, so writing the
	/// same value again retries the command.
	/// </summary>
	public abstract class InteractiveValue<T> : InteractiveProperty {

		protected readonly object valueLock = new object();
		private T defaultValue;
		private T value;

		protected InteractiveValue(InteractiveObject io, string name, bool readOnly, T defaultValue)
			: base(io, name, readOnly) {
			this.defaultValue = defaultValue;
			this.value = defaultValue;
		}

		public virtual T Value {
			get { return value; }
		}

		protected T DefaultValue {
			get { return defaultValue; }
			set { defaultValue = value; }
		}

		public virtual void Update(T v) {
			if (Change(v)) {
				OnPropertyUpdated();
			}
		}

		public virtual void Write(T v) {
			T old = value;
			if (Change(v)) {
				try {
					OnPropertyWritten();
				} catch {
					Change(old);
					throw;
				}
			}
		}

		public override void Reset() {
			Update(defaultValue);
		}

		private bool Change(T v) {
			lock (valueLock) {
				if (Equals(value, v)) {
					return false;
				}
				value = v;
				return true;
			}
		}
	}

	public class InteractiveString : InteractiveValue<string> {
		public InteractiveString(InteractiveObject io, string name, bool readOnly, string defaultValue)
			: base(io, name, readOnly, defaultValue) {
		}
	}

	public class InteractiveBoolean : InteractiveValue<bool> {
		public InteractiveBoolean(InteractiveObject io, string name, bool readOnly, bool defaultValue)
			: base(io, name, readOnly, defaultValue) {
		}
	}

	/// <summary>
	/// Minimum and Maximum are the range offered to editors; values from the device are kept as
	/// they come.
	/// </summary>
	public class InteractiveDecimal : InteractiveValue<decimal> {
		public InteractiveDecimal(InteractiveObject io, string name, bool readOnly, decimal defaultValue, decimal minimum, decimal maximum)
			: base(io, name, readOnly, defaultValue) {
			Minimum = minimum;
			Maximum = maximum;
		}

		public decimal Minimum { get; set; }
		public decimal Maximum { get; set; }
	}
}
