/*
 * Immutable host and port pair that Setup hands to the socket wrapper for connecting.
 */
namespace GALMEZA.Billing.Verification
{
    public sealed class ConnectionInfo
    {
        public readonly string IPAddress;

        public readonly int Port;

        public ConnectionInfo(string ipAddress, int port)
        {
            IPAddress = ipAddress;

            Port = port;
        }
    }
}
