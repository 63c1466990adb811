/*
 * An Android Handler that turns Bluetooth connection messages into calls on the shared
 * BluetoothInterface and tracks an outstanding write. MESSAGE_WRITE records the send time,
 * MESSAGE_READ clears it, and MESSAGE_READ_TIMEOUT reports a timeout only if a write is pending
 * and older than TIMEOUT_VALUE. Connect, disconnect and connection-failure messages reset both
 * timestamps.
 */
using Android.OS;
using Shifter.Util;
using ShifterApp.Platforms.Android.BluetoothWrapper;
using ShifterApp.Platforms.Utils;
using ShifterApp.Translation;

namespace ShifterApp.Platforms.Android.Utils
{
    public class BTConnectionHandler : Handler
    {               
        const string TAG = "ConnectionHandler";
        private long MsgReceivedTime = 0;
        /// <summary>
        /// Zero means no write is awaiting a reply.
        /// </summary>
        private long MsgSentTime = 0;

        public BTConnectionHandler()
        {                       
        }

        public override void HandleMessage(Message msg)
        {
            base.HandleMessage(msg);
            switch (msg.What)
            {
                case BTConnectionManager.MESSAGE_UNABLE_TO_CONNECT:
                    MsgReceivedTime = 0;
                    MsgSentTime = 0;
                    BluetoothInterface.GetInstance().UnableToConnect();
                    BluetoothInterface.GetInstance().UpdatePairedDevices();
                    // Titles and messages come from localized resource keys.
                    AlertUtil.Instance.DisplayAlert(ResourceLoader.Instance["failed"], ResourceLoader.Instance["unable_to_connect_selected_device"], ResourceLoader.Instance["Ok"], null);                  
                    break;
                case BTConnectionManager.MESSAGE_DEVICE_CONNECTED:
                    MsgReceivedTime = 0;
                    MsgSentTime = 0;
                    FileLoggerImp.Instance.LogAndFlush("connected In Handler");
                    BluetoothInterface.GetInstance().DeviceConnected();
                    break;
                case BTConnectionManager.MESSAGE_READ:
                    // Any read counts as the reply, so it cancels the pending timeout.
                    MsgReceivedTime = Java.Lang.JavaSystem.CurrentTimeMillis();
                    MsgSentTime = 0;
                    break;
                case BTConnectionManager.MESSAGE_WRITE:
                    MsgSentTime = Java.Lang.JavaSystem.CurrentTimeMillis();
                    break;
                case BTConnectionManager.MESSAGE_READ_TIMEOUT:
                    // For example, with a send at 1000 and a current time of 1000 + TIMEOUT_VALUE
                    // + 1, the timeout is reported. MsgSentTime is then reset, so each write
                    // reports at most once.
                    long diff = Java.Lang.JavaSystem.CurrentTimeMillis() - MsgSentTime;
                    if ((MsgSentTime > 0) && diff > BTConnectionManager.TIMEOUT_VALUE)
                    {
                        BluetoothInterface.GetInstance().ReadTimeOut();
                        MsgSentTime = 0;
                    }                    
                    break;
                case BTConnectionManager.MESSAGE_DEVICE_DISCONNECTED:
                    MsgReceivedTime = 0;
                    MsgSentTime = 0;                    
                    BluetoothInterface.GetInstance().DeviceDisConnected();
                    break;
            }
        }
    }
}
