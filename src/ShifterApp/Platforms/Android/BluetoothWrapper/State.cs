/*
 * Phases of a channel: connecting, reading and writing.
 */
namespace ShifterApp.Platforms.Android.BluetoothWrapper
{
	public enum State
	{
		Connecting,
		Reading,
		Writing,
		/// <summary>
		/// Max shares Writing's value, 2.
		/// </summary>
		Max = Writing
	};
}
