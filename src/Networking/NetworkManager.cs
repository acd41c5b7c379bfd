/*
 * Keeps one LiteNetLib client connection to a game server, sends serialized CmdRequest commands
 * and hands decoded CmdResponse replies to CommandProcessor, which matches them to callbacks by
 * the request's Time. The constructor starts the NetManager, and Init opens the connection, with
 * host and port optionally taken from serverconfig.json in persistentDataPath. The
 * INetEventListener callbacks run when the owner calls PollEvents. A disconnect, a socket error or
 * an unconnected message resets the state, invokes the matching Action and calls Init again, so
 * the manager keeps reconnecting on its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LiteNetLib;
using LiteNetLib.Utils;
using Newtonsoft.Json;
using SharedLogic;
using UnityEngine;

namespace Networking
{
    public class NetworkManager : INetEventListener
    {
        public const short Version = 5;
        public static bool IsLittleEndian = BitConverter.IsLittleEndian;
        public static string ServerIp = "203.0.113.10";
        public static int ServerPort = 8092;

        private NetManager _networkManager;
        private NetDataWriter _dataWriter;
        private NetPeer _netPeer;

        public bool IsConnected { get; private set; }
        public int Latency { get; private set; }
        
        /// <summary>
        /// Each event starts as an empty lambda, so it can be invoked without a null check;
        /// assigning a handler replaces it rather than adding to it.
        /// </summary>
        public Action<DisconnectInfo> OnDisconnected = a => { };
        public Action<int> OnError = a => { };
        public Action<string> OnCommandFail = a => { };
        public Action<UnconnectedMessageType> OnReceiveUnconnected = a => { };

        public NetworkManager()
        {
            _networkManager = new NetManager(this, "raft")
            {
                MaxConnectAttempts = 45,
                PingInterval = 2000,
            };
            _networkManager.Start();
        }

        public void Init()
        {
            // Init is also re-entered from the failure callbacks, so queued outgoing data is
            // flushed before a fresh writer and peer replace the old ones.
            _networkManager.Flush();
            _dataWriter = new NetDataWriter();
            IsConnected = false;
            
            // The static defaults are overridden only if both keys are read and the port parses;
            // for example "port":"abc" makes int.Parse throw, logs the error and keeps both the
            // default host and port.
            var serverIp = ServerIp;
            var serverPort = ServerPort;
            
            var configFilePath = Path.Combine(Application.persistentDataPath, "serverconfig.json");
            if (File.Exists(configFilePath))
            {
                try
                {
                    var config = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(configFilePath));

                    var ip = config["ip"];
                    var port = int.Parse(config["port"]);

                    serverIp = ip;
                    serverPort = port;
                }
                catch (Exception e)
                {
                    Debug.LogError("Failed to deserialize serverconfig.json " + e);
                }
            }
            // Connect returns the peer at once; IsConnected becomes true only later, in
            // OnPeerConnected.
            _netPeer = _networkManager.Connect(serverIp, serverPort);
        }

        public ConnectionState GetConnectionState()
        {
            // A null peer reads as Disconnected.
            return _netPeer?.ConnectionState ?? ConnectionState.Disconnected;
        }

        public void PollEvents()
        {
            _networkManager.PollEvents();
        }

        public void OnPeerConnected(NetPeer peer)
        {
            Debug.Log("SuccesfullConnected");
            IsConnected = true;
        }

        public void Send(CmdRequest data, Action<byte[]> callback, Action<ResponseStatus> errorCallback = null)
        {
            // Sending is refused with an exception rather than queued, so callers should check
            // GetConnectionState first.
            if (_netPeer == null || _netPeer.ConnectionState != ConnectionState.Connected)
                throw new Exception("Try to send while not connected");
            
            // The one shared writer is cleared, so each call sends only its own payload.
            _dataWriter.Reset();
            _dataWriter.Put(Serializer.Serialize(data));
            // Callbacks are registered under data.Time, the key CommandProcessor uses to route the
            // reply.
            CommandProcessor.AddCallBack(data.Time, callback);
            if (errorCallback != null)
                CommandProcessor.AddErrorHandler(data.Time, errorCallback);
            _netPeer.Send(_dataWriter, SendOptions.ReliableOrdered);
        }

        public void OnPeerDisconnected(NetPeer peer, DisconnectInfo disconnectInfo)
        {
            // The peer is cleared before OnDisconnected runs, so handlers see Disconnected and
            // cannot Send; Init then assigns a new peer.
            _netPeer = null;
            Debug.LogWarning("OnPeerDisconnected " + disconnectInfo.Reason);
            IsConnected = false;
            OnDisconnected(disconnectInfo);
            Init();
        }

        public void OnNetworkError(NetEndPoint endPoint, int socketErrorCode)
        {
            _netPeer = null;
            Debug.LogWarning("socket error" + socketErrorCode);
            IsConnected = false;
            OnError(socketErrorCode);
            Init();
        }

        public void OnNetworkReceive(NetPeer peer, NetDataReader reader)
        {
            // Packets shorter than five bytes are dropped without being deserialized.
            if (reader.Data.Length < 5)
                return;

            // A failure in either deserialization or processing is logged and reported through
            // OnCommandFail; the connection stays open.
            try
            {
                var cmdResponse = Serializer.Deserialize<CmdResponse>(reader.Data);
                CommandProcessor.Process(cmdResponse);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                OnCommandFail(e.ToString());
            }
        }

        public void OnNetworkReceiveUnconnected(NetEndPoint remoteEndPoint, NetDataReader reader,
            UnconnectedMessageType messageType)
        {
            // Every unconnected message is treated as a lost connection and triggers a reconnect.
            Debug.LogWarning(messageType);
            IsConnected = false;
            OnReceiveUnconnected(messageType);
            Init();
        }

        public void OnNetworkLatencyUpdate(NetPeer peer, int latency)
        {
            Latency = latency;
        }

        ~NetworkManager()
        {
            // The finalizer stops the NetManager and its socket when the object is collected.
            if (_networkManager != null)
                _networkManager.Stop();
        }
    }
}
