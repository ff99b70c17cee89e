/*
 * Mutable movement settings that also serve as a read-only IMovementSettingsInfo through explicit
 * getters returning the same fields. Constructors set the fields directly or copy them from
 * another instance or from any info source, and the defaults are numRetries -1 and retryDelay 1.
 */
namespace GalraLio.MyGym.Data.Person
{
	public class MovementSettings : Data.Person.IMovementSettingsInfo, System.IFormattable
	{
		public MovementMode mode;
		public bool blendAnimations;
		public int priorityDelta;
		public int numRetries = -1;
		public float retryDelay = 1f;

		public MovementSettings()
		{
		}

		public MovementSettings(MovementMode mode, bool blendAnimations = false, int priorityDelta = 0, int numRetries = -1, float retryDelay = 1f)
		{
			this.mode = mode;
			this.blendAnimations = blendAnimations;
			this.priorityDelta = priorityDelta;
			this.numRetries = numRetries;
			this.retryDelay = retryDelay;
		}

		public MovementSettings(MovementSettings other)
		{
			this.mode = other.mode;
			this.blendAnimations = other.blendAnimations;
			this.priorityDelta = other.priorityDelta;
			this.numRetries = other.numRetries;
			this.retryDelay = other.retryDelay;
		}

		/// <summary>
		/// Values are copied, so later changes to the source don't reach this instance.
		/// </summary>
		public MovementSettings(IMovementSettingsInfo info)
		{
			this.mode = info.mode;
			this.blendAnimations = info.blendAnimations;
			this.priorityDelta = info.priorityDelta;
			this.numRetries = info.numRetries;
			this.retryDelay = info.retryDelay;
		}

		/// <summary>
		/// Explicit implementations let callers holding only the interface read the fields without
		/// any setter.
		/// </summary>
		MovementMode IMovementSettingsInfo.mode
		{
			get
			{
				return this.mode;
			}
		}

		bool IMovementSettingsInfo.blendAnimations
		{
			get
			{
				return this.blendAnimations;
			}
		}

		int IMovementSettingsInfo.priorityDelta
		{
			get
			{
				return this.priorityDelta;
			}
		}

		int IMovementSettingsInfo.numRetries
		{
			get
			{
				return this.numRetries;
			}
		}

		float IMovementSettingsInfo.retryDelay
		{
			get
			{
				return this.retryDelay;
			}
		}

		/// <summary>
		/// Ignores format and provider; the text is the same for any arguments.
		/// </summary>
		string System.IFormattable.ToString(string format, System.IFormatProvider formatProvider)
		{
			return string.Format("Mode: {0}, blend animations: {1}, priorityDelta: {2}, numRetries: {3}, retryDelay: {4}", this.mode, this.blendAnimations, this.priorityDelta, this.numRetries, this.retryDelay);
		}
	}
}
