/*
 * Turns connection-manager messages into calls on UARTInterface. It also tracks when the last
 * write happened, so a read-timeout message reports a timeout only for a write left unanswered.
 * Connect, disconnect and connect failure reset both timestamps.
 */
using Android.OS;
using Shifter.Util;
using ShifterApp.Platforms.Utils;
using ShifterApp.Translation;

namespace ShifterApp.Platforms.Android.UART;

internal class UARTConnectionHandler : Handler
{
    public string TAG = "UARTConnectionHandler";

    private long MsgReceivedTime;

    private long MsgSentTime;
    public override void HandleMessage(Message msg)
    {
        base.HandleMessage(msg);
        switch (msg.What)
        {
            case UARTConnectionManager.MESSAGE_DEVICE_CONNECTED:
                FileLoggerImp.Instance.LogAndFlush("Message MESSAGE_DEVICE_CONNECTED");
                UARTInterface.GetInstance().DeviceConnected();
                MsgReceivedTime = 0L;
                MsgSentTime = 0L;
                break;
            case UARTConnectionManager.MESSAGE_READ:
                FileLoggerImp.Instance.LogAndFlush("Message MESSAGE_READ");
                MsgReceivedTime = Java.Lang.JavaSystem.CurrentTimeMillis();
                // A reply clears the pending write, so a later MESSAGE_READ_TIMEOUT does nothing.
                MsgSentTime = 0L;
                break;
            case UARTConnectionManager.MESSAGE_WRITE:
                FileLoggerImp.Instance.LogAndFlush("Message MESSAGE_WRITE");
                MsgSentTime = Java.Lang.JavaSystem.CurrentTimeMillis();
                break;
            case UARTConnectionManager.MESSAGE_READ_TIMEOUT:
                {
                    long elapsed = Java.Lang.JavaSystem.CurrentTimeMillis() - MsgSentTime;
                    // A MsgSentTime of 0 means no write is outstanding. Example: with a write at
                    // 1000 ms, a check at 1000 + TIMEOUT_VALUE + 1 ms reports one timeout. The
                    // reset then prevents repeats until the next write.
                    if (MsgSentTime > 0 && elapsed > UARTConnectionManager.TIMEOUT_VALUE)
                    {
                        UARTInterface.GetInstance().ReadTimeout();
                        MsgSentTime = 0L;
                    }

                    break;
                }
            case UARTConnectionManager.MESSAGE_UNABLE_TO_CONNECT:
                MsgReceivedTime = 0L;
                MsgSentTime = 0L;
                // Uses the message's "toast" string when present, otherwise the localized fallback
                // text.
                AlertUtil.Instance.ShowToast(msg.Data.GetString("toast", ResourceLoader.Instance["unable_to_connect"])); //"Unable to connect device"
                break;
            case UARTConnectionManager.MESSAGE_DEVICE_DISCONNECTED:
                MsgReceivedTime = 0L;
                MsgSentTime = 0L;
                UARTInterface.GetInstance().DeviceDisConnected();
                break;
        }
    }
}
