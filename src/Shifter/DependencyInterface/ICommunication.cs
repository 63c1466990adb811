/*
 * Defines the link to a connected device: callers send TSIP packets and register handlers keyed by
 * response packet id.
 */
using Shifter.Tsip;

namespace Shifter.DependencyInterface
{
    using static Shifter.Tsip.TSIPCodec;

    //  This interface provides hook for various definition of the methods
    public interface ICommunication
    {
        void DeviceConnected();
        void DeviceDisConnected();
        ConnectionState GetConnectionState();
        void SendTSIPPacket(TSIPPacket packet);
        void SetConnectionFeature(ConnectionFeature feature);

        void AddTsipHandler(int responsePacketId, ITSIPHandler handler);
        /// <summary>
        /// Removal takes only the packet id, not the handler instance.
        /// </summary>
        void RemoveTsipHandler(int responsePacketId);
        void ReleaseInterface();
    }
}
