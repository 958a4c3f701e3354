namespace DigitalRubyShared
{
	/// <summary>
	/// Gesture recognizer current state enum
	/// </summary>
	public enum GestureRecognizerState
	{
		/// <summary>
		/// Possible state
		/// </summary>
		Possible = 1,

		/// <summary>
		/// Began state - first state notified to callback
		/// </summary>
		Began = 2,

		/// <summary>
		/// Executing state, sent after began. Sometimes this may be skipped and only began and ended are sent.
		/// </summary>
		Executing = 4,

		/// <summary>
		/// Ended state - will not be sent for gestures that update w/o end events, such as swipe and double click.
		/// </summary>
		Ended = 8,

		/// <summary>
		/// End pending state - depends on continuous property, which means the gesture may or may not end. Only applies to some gestures, such as swipe.
		/// </summary>
		EndPending = 16,

		/// <summary>
		/// Failed state
		/// </summary>
		Failed = 32
	}

	/// <summary>
	/// Delegate for when a gesture has updated and is ready for interrogation
	/// </summary>
	/// <param name="gesture">Gesture</param>
	public delegate void GestureRecognizerStateUpdatedDelegate(GestureRecognizer gesture);
}
