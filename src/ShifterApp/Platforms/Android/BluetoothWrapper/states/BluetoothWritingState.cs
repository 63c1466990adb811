/*
 * Writing phase that alternates with reading: Execute passes this state to every strategy and
 * fails on the first false result, and Next always switches the context back to Reading.
 */
using ShifterApp.Platforms.Android.BluetoothWrapper.strategies;

namespace ShifterApp.Platforms.Android.BluetoothWrapper.states
{
    public class BluetoothWritingState : BaseBluetoothState
    {
        public BluetoothWritingState(BluetoothStateContext bluetoothStatecontext, State state) : base(bluetoothStatecontext, state) { }
        public override bool Init() { return true; }

        public override bool Execute()
        {
            foreach (IBluetoothChanelStrategy strategy in stateContext.Strategies)
                if (!strategy.Execute(this))
                    return false;
            return true;
        }
        public override bool Next()
        {
            stateContext.SetCurrentState(State.Reading);
            return true;
        }
    }
}
