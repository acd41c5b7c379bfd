// Stand-in for LiteNetLib 0.7 (the API the game was written against): the listener interface and the
// values its callbacks carry. The served LiteNetLib 2.1.5 does the work; NetManager translates.
namespace LiteNetLib
{
    public interface INetEventListener
    {
        void OnPeerConnected(NetPeer peer);

        void OnPeerDisconnected(NetPeer peer, DisconnectInfo disconnectInfo);

        void OnNetworkError(NetEndPoint endPoint, int socketErrorCode);

        void OnNetworkReceive(NetPeer peer, Utils.NetDataReader reader);

        void OnNetworkReceiveUnconnected(NetEndPoint remoteEndPoint, Utils.NetDataReader reader, UnconnectedMessageType messageType);

        void OnNetworkLatencyUpdate(NetPeer peer, int latency);
    }

    public enum DisconnectReason
    {
        SocketReceiveError,
        ConnectionFailed,
        Timeout,
        SocketSendError,
        RemoteConnectionClose,
        DisconnectPeerCalled
    }

    public struct DisconnectInfo
    {
        public DisconnectReason Reason;
    }

    public enum UnconnectedMessageType
    {
        Default,
        DiscoveryRequest,
        DiscoveryResponse
    }

    public class NetEndPoint
    {
        /// <summary>
        /// Keeps the host text as given and resolves nothing, unlike LiteNetLib 0.7, which turns it
        /// into an IP address when constructed.
        /// </summary>
        public NetEndPoint(string hostStr, int port)
        {
            Host = hostStr;
            Port = port;
        }

        public string Host { get; private set; }

        public int Port { get; private set; }

        public override string ToString()
        {
            return Host + ":" + Port;
        }
    }
}
