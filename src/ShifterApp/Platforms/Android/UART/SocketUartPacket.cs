/*
 * Builds big-endian byte buffers for the daemon socket. A data packet is a 16-byte header alone; a
 * control packet is 120 bytes and carries a serial number, port number and flag bits (spy, disable
 * receive). Buffers come back with their position at the end of the written bytes, so callers flip
 * or rewind them before sending.
 */
using Java.Nio;

namespace ShifterApp.Platforms.Android.UART;

internal class SocketUartPacket
{
    private const int PKT_HEADER_SIZE = 16;

    private const int PKT_CONTROL_SIZE = 120;

    private const int PKT_HEADER_START_SENTINEL = -1549434071;

    private const int PKT_HEADER_END_SENTINEL = 1549434070;

    private const int PROTOCOL_VERSION_1 = -2039140351;

    private const short PKT_TYPE_DATA = 1;

    private const short PKT_TYPE_CONTROL = 6;

    public const short PKT_CONTROL_FLAG_SPY = 1;

    public const short PKT_CONTROL_FLAG_DISABLE_RX = 2;

    public static ByteBuffer EncodeControl(string sn, int portNum, int flags)
    {
        ByteBuffer byteBuffer = ByteBuffer.Wrap(new byte[PKT_CONTROL_SIZE]);
        // The header's length field is 104, the bytes after the 16-byte header. Layout: 16 header
        // + 32 serial + 4 port + 4 flags + 64 zero bytes = 120.
        byteBuffer = EncodeHeader(byteBuffer, PKT_TYPE_CONTROL, PKT_CONTROL_SIZE - PKT_HEADER_SIZE);
        // At most 31 characters are copied, so the 32-byte field always ends with at least one
        // zero byte. Each char is narrowed to a single byte.
        int snLength = Math.Min(sn.Length, 31);
        for (int i = 0; i < snLength; i++)
        {
            byteBuffer.Put((sbyte)sn.ToCharArray()[i]);
        }

        for (int j = snLength; j < 32; j++)
        {
            byteBuffer.Put((sbyte)0);
        }

        byteBuffer.PutInt(portNum);
        byteBuffer.PutInt(flags);
        for (int k = 0; k < PKT_HEADER_SIZE; k++)
        {
            byteBuffer.PutInt(0);
        }

        return byteBuffer;
    }

    public static ByteBuffer EncodeData(short dataLength)
    {
        return EncodeHeader(ByteBuffer.Wrap(new byte[PKT_HEADER_SIZE]), PKT_TYPE_DATA, dataLength);
    }

    private static ByteBuffer EncodeHeader(ByteBuffer bb, short type, short dataLength)
    {
        bb.Order(ByteOrder.BigEndian);
        bb.PutInt(PKT_HEADER_START_SENTINEL);
        bb.PutInt(PROTOCOL_VERSION_1);
        bb.PutShort(type);
        bb.PutShort(dataLength);
        bb.PutInt(PKT_HEADER_END_SENTINEL);
        return bb;
    }
}
