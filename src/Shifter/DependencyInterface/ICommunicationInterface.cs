/*
 * Defines a device link that sends TSIP packets, reports connection state and routes responses to
 * handlers.
 */
using Shifter.Tsip;

namespace Shifter.DependencyInterface
{
    using static Shifter.Tsip.TSIPCodec;

    //  This interface provides hook for various definition of the methods
    public interface ICommunicationInterface
    {
        void DeviceConnected();
        void DeviceDisConnected();
        ConnectionState GetConnectionState();
        void SendTSIPPacket(TSIPPacket packet);
        void SetConnectionFeature(ConnectionFeature feature);

        /// <summary>
        /// Handlers are keyed by response packet id; RemoveTsipHandler needs only that id to drop
        /// one.
        /// </summary>
        void AddTsipHandler(int responsePacketId, ITSIPHandler handler);
        void RemoveTsipHandler(int responsePacketId);
        void ReleaseInterface();
    }
}
