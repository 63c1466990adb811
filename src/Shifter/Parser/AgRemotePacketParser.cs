using Shifter.DependencyInterface;
using Shifter.Models;
using Shifter.Tsip;
using ShifterApp.Helpers;
using System;
using System.Threading.Tasks;

namespace Shifter.Parser
{
    public class AgRemotePacketParser : TSIPCodec.ITSIPHandler
    {
        #region fields

        private const byte RDI_RESP_ID = TSIPPacket.RDI_RESP_ID;

        private System.Delegate? DisplayContentDelegate;

        private const string TAG = "RDIInterfaceImpl";

        /// <summary>
        /// Cursor modes a display line can carry; Blink is the blinking block cursor.
        /// </summary>
        public enum CursorMode : byte
        {
            Blink = 0x01
        }

        private static AgRemotePacketParser? instance;
        /// <summary>
        /// Created on first access; every caller shares this one instance.
        /// </summary>
        public static AgRemotePacketParser Instance => instance ?? (instance = new AgRemotePacketParser());
        #endregion

        #region public functions


        /// <summary>
        /// This must be called first after creating the object. It passes the delegate which will be invoked on receiving the RDI display page.
        /// </summary>
        /// <param name="displayContentDelegate"></param>
        public void Initialize(Delegate displayContentDelegate)
        {
            this.DisplayContentDelegate = displayContentDelegate;
        }

        /// <summary>
        /// Enable/Disable the RDI mode. Setting it true will send a request for the first page.The response will be contained in TSIPRDIDisplayContent.
        /// </summary>
        /// <param name="onOff">Enable/Disable</param>
        /// <param name="deviceType">Currently connected device</param>
        public void UnlockRDI(bool onOff, DeviceType deviceType)
        {
            // The connection feature is set before the on/off packet is sent, in both directions.
            ServiceHelper.GetService<ICommunication>().SetConnectionFeature(onOff ? DependencyInterface.ConnectionFeature.AG_REMOTE: DependencyInterface.ConnectionFeature.NONE);
            byte rdiMode = onOff ? RDIOnOFFPacket.RDI_MODE_ON : RDIOnOFFPacket.RDI_MODE_OFF;
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new RDIOnOFFPacket(rdiMode));

            if(onOff)
            {
                // Packets with ID 0x8F are routed to ProcessReceivedPacket only while RDI mode is
                // on; removing the handler on disable stops page delivery.
                ServiceHelper.GetService<ICommunication>().AddTsipHandler(RDI_RESP_ID, this);
                RequestDisplayContent(); //Request the first page
            }
            else
            {
                ServiceHelper.GetService<ICommunication>().RemoveTsipHandler(RDI_RESP_ID);
            }

        }

        /// <summary>
        /// Returns to the caller at once, so UnlockRDI does not wait for these requests. Requests
        /// go out at 500, 1000, 1500 and 2000 ms after the call, four in all, and not in response
        /// to any reply.
        /// </summary>
        private async void RequestDisplayContent()
        {
            await Task.Delay(500); 
            for (int i = 0; i < 4; i++) 
            {
                ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new AgRemoteDataPacket()); 
                await Task.Delay(500);
            }
        }

        /// <summary>
        /// Function for enter button press
        /// </summary>
        public void EnterButtonPressed()
        {
            // Each key press is followed by a data request so the page that results from the key
            // is fetched.
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new KeyPressTSIPPacket((byte)KeyPressTSIPPacket.RDI_ENTER));
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new AgRemoteDataPacket());
        }

        /// <summary>
        /// Function for escape button press
        /// </summary>
        public void EscButtonPressed()
        {
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new KeyPressTSIPPacket((byte)KeyPressTSIPPacket.RDI_ESC));
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new AgRemoteDataPacket());
        }

        /// <summary>
        /// Function for down button press
        /// </summary>
        public void DownButtonPressed()
        {
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new KeyPressTSIPPacket((byte)KeyPressTSIPPacket.RDI_DOWN));
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new AgRemoteDataPacket());
        }

        /// <summary>
        /// Function for left button press
        /// </summary>
        public void LeftButtonPressed()
        {
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new KeyPressTSIPPacket((byte)KeyPressTSIPPacket.RDI_LEFT));
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new AgRemoteDataPacket());
        }

        /// <summary>
        /// Function for right button press
        /// </summary>
        public void RightButtonPressed()
        {
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new KeyPressTSIPPacket((byte)KeyPressTSIPPacket.RDI_RIGHT));
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new AgRemoteDataPacket());
        }

        /// <summary>
        /// Function for Up Button press
        /// </summary>
        public void UpButtonPressed()
        {
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new KeyPressTSIPPacket((byte)KeyPressTSIPPacket.RDI_UP));
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new AgRemoteDataPacket());
        }

        public void ProcessReceivedPacket(TSIPPacket packet)
        {
            // Packets that fail validation are ignored and never reach the delegate.
            if (AgRemoteDataPacket.IsValidResponse(packet))
            {
                TSIPRDIDisplayContent displayContent = AgRemoteDataPacket.GetDisplayContent(packet);
                // DynamicInvoke passes one argument, so the delegate must take a single
                // TSIPRDIDisplayContent. If Initialize was never called, pages are dropped without
                // error.
                DisplayContentDelegate?.DynamicInvoke(displayContent);
            }
        }

        #endregion

    }
}
