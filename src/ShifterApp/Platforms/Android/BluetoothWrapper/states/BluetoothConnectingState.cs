/*
 * Opens the Bluetooth channels: Init creates a socket for each strategy in the context, Execute
 * connects them, and Next opens their streams and hands the context to the Reading state. Each
 * step stops at the first strategy that fails, which leaves later strategies untouched and returns
 * false.
 */
using ShifterApp.Platforms.Android.BluetoothWrapper.strategies;
using ShifterApp.Platforms.Utils;

namespace ShifterApp.Platforms.Android.BluetoothWrapper.states
{
    public class BluetoothConnectingState : BaseBluetoothState
    {
        private string TAG = "BTConnectingState";
        public BluetoothConnectingState(BluetoothStateContext bluetoothStatecontext, State state) : base(bluetoothStatecontext, state) { }
        public override bool Init()
        {
            foreach (IBluetoothChanelStrategy strategy in stateContext.Strategies)
                if (!strategy.CreateSockets())
                    return false;

            return true;
        }

        public override bool Execute()
        {
            foreach (IBluetoothChanelStrategy strategy in stateContext.Strategies)
                if (!strategy.ConnectSockets())
                    return false;

            return true;
        }

        /// <summary>
        /// An exception from any strategy's Init is logged and returns false without switching
        /// state, so the context stays in the connecting state.
        /// </summary>
        public override bool Next()
        {
            foreach (IBluetoothChanelStrategy strategy in stateContext.Strategies)
            {
                try
                {
                    strategy.Init();
                }
                catch (Exception e)
                {
                    FileLoggerImp.Instance.LogAndFlush("unable create outputstream and inputstream " + e.StackTrace);
                    return false;
                }
            }
            stateContext.SetCurrentState(State.Reading);
            return true;
        }
    }
}
