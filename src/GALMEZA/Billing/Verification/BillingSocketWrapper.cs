/*
 * Wraps a TcpClient so that connecting, reading and closing are all driven by polling. Setup must
 * run before Connect. Update must then be called each frame: it first waits on the connect task,
 * then reads whatever bytes are available. A failed connect logs a warning and closes the socket,
 * which raises OnSocketRelease just as a normal close does.
 */
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;

namespace GALMEZA.Billing.Verification
{
    /// <summary>
    /// One TCP connection per command: Connect opens it, OnSocketAvailable fires once it is up and
    /// the first answer read closes it again. Events are raised from Update, on the main thread.
    /// </summary>
    public class BillingSocketWrapper
    {
        public event Action<byte[]> OnDataReceived;

        public event Action OnSocketAvailable;

        public event Action OnSocketRelease;

        /// <summary>
        /// Busy from Connect until CloseSocket, including while the connect is still pending.
        /// </summary>
        public bool IsBusy { get { return _client != null; } }

        private ConnectionInfo _connectionInfo;

        private TcpClient _client;

        private Task _connectTask;

        public void Setup(ConnectionInfo info)
        {
            _connectionInfo = info;
        }

        public void Connect()
        {
            _client = new TcpClient();

            // The connect task is only started here; Update checks its outcome.
            _connectTask = _client.ConnectAsync(_connectionInfo.IPAddress, _connectionInfo.Port);
        }

        public void Update()
        {
            if (_client == null)
            {
                return;
            }

            if (_connectTask != null)
            {
                if (!_connectTask.IsCompleted)
                {
                    return;
                }

                if (_connectTask.IsFaulted)
                {
                    Debug.LogWarning("Billing socket failed to connect: " + _connectTask.Exception.GetBaseException().Message);
                    CloseSocket();
                    return;
                }

                // Cleared so OnSocketAvailable is raised only once per connection.
                _connectTask = null;

                if (OnSocketAvailable != null)
                {
                    OnSocketAvailable();
                }
            }

            // _client is checked again because an OnSocketAvailable handler may have closed the
            // socket.
            if (_client != null && _client.Available > 0)
            {
                // There is a single read of the bytes available now, and the socket closes right
                // after it.
                byte[] data = new byte[_client.Available];

                int read = _client.GetStream().Read(data, 0, data.Length);

                // Closed before the answer is handed on, so the handler may connect again at once.
                CloseSocket();

                if (OnDataReceived != null)
                {
                    // When fewer bytes were read, the range operator hands on a copy of just the
                    // first read bytes.
                    OnDataReceived(read == data.Length ? data : data[..read]);
                }
            }
        }

        public void Write(byte[] data)
        {
            // Needs a connected client, so call it only after OnSocketAvailable has fired.
            _client.GetStream().Write(data, 0, data.Length);
        }

        public void CloseSocket()
        {
            if (_client == null)
            {
                return;
            }

            _client.Close();

            // Cleared before OnSocketRelease is raised, so IsBusy already reads false inside its
            // handlers.
            _client = null;

            _connectTask = null;

            if (OnSocketRelease != null)
            {
                OnSocketRelease();
            }
        }
    }
}
