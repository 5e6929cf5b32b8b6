// Stand-in of Netcode for GameObjects, Unity Transport and Unity.Collections (not the packages
// themselves). The transport's address and port are used for real over loopback TCP: a host listens
// and gives each client that connects an id and a player that it owns; a client learns its id. Nothing
// else is replicated, and an RPC runs as a plain call.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Unity.Netcode.Transports.UTP;
using UnityEngine;

namespace Unity.Netcode
{
    public class NetworkConfig
    {
        public GameObject PlayerPrefab;
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager Singleton { get; internal set; }

        public NetworkConfig NetworkConfig = new NetworkConfig();

        public bool IsServer { get; private set; }
        public bool IsClient { get; private set; }
        public bool IsListening { get; private set; }
        public ulong LocalClientId { get; private set; }

        public event Action<ulong> OnClientConnectedCallback;
        public event Action<ulong> OnClientDisconnectCallback;

        TcpListener listener;
        TcpClient connection;
        Task<ulong> connecting;
        readonly List<TcpClient> clients = new List<TcpClient>();
        readonly ConcurrentQueue<ulong> joined = new ConcurrentQueue<ulong>();

        void Awake()
        {
            Singleton = this;
        }

        public bool StartHost()
        {
            var data = GetComponent<UnityTransport>().ConnectionData;
            var accepting = new TcpListener(IPAddress.Parse(data.Address), data.Port);
            try
            {
                accepting.Start();
            }
            catch (SocketException e)
            {
                // As in the engine, a transport that can't listen is logged and StartHost returns false.
                Debug.LogError("The transport could not listen on port " + data.Port + ": " + e.Message);
                return false;
            }
            listener = accepting;
            IsServer = IsClient = IsListening = true;
            LocalClientId = 0;
            Task.Run(() => Accept(accepting));
            foreach (var sceneObject in Host.Live<NetworkObject>().Where(o => !o.IsSpawned))
            {
                sceneObject.Spawn();
            }
            SpawnPlayer(0);
            return true;
        }

        // Gives each client that connects the next id; its player spawns on the main thread.
        void Accept(TcpListener accepting)
        {
            try
            {
                while (true)
                {
                    var client = accepting.AcceptTcpClient();
                    ulong id;
                    lock (clients)
                    {
                        clients.Add(client);
                        id = (ulong)clients.Count;
                    }
                    client.GetStream().Write(BitConverter.GetBytes(id));
                    joined.Enqueue(id);
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is System.IO.IOException)
            {
            }
        }

        public bool StartClient()
        {
            var data = GetComponent<UnityTransport>().ConnectionData;
            IsClient = IsListening = true;
            var client = connection = new TcpClient();
            connecting = Task.Run(() =>
            {
                client.Connect(data.Address, data.Port);
                var id = new byte[sizeof(ulong)];
                client.GetStream().ReadExactly(id);
                return BitConverter.ToUInt64(id);
            });
            // Loopback answers at once: waiting for it keeps the outcome from hanging on how fast frames run here.
            ((IAsyncResult)connecting).AsyncWaitHandle.WaitOne(1000);
            return true;
        }

        public void Shutdown()
        {
            listener?.Stop();
            connection?.Close();
            lock (clients)
            {
                clients.ForEach(client => client.Close());
                clients.Clear();
            }
            listener = null;
            connection = null;
            connecting = null;
            IsServer = IsClient = IsListening = false;
        }

        // Once a frame, on the main thread: spawns the players of new clients and reports a finished connect.
        internal void Poll()
        {
            while (joined.TryDequeue(out var id))
            {
                SpawnPlayer(id);
            }
            if (connecting != null && connecting.IsCompleted)
            {
                var done = connecting;
                connecting = null;
                if (done.IsCompletedSuccessfully)
                {
                    LocalClientId = done.Result;
                    OnClientConnectedCallback?.Invoke(LocalClientId);
                }
                else
                {
                    OnClientDisconnectCallback?.Invoke(LocalClientId);
                }
            }
        }

        void SpawnPlayer(ulong clientId) => Instantiate(NetworkConfig.PlayerPrefab).GetComponent<NetworkObject>().SpawnAsPlayerObject(clientId);
    }

    public sealed class NetworkObject : MonoBehaviour
    {
        public bool IsSpawned { get; private set; }
        public ulong OwnerClientId { get; private set; }

        public void Spawn(bool destroyWithScene = false) => SpawnAsPlayerObject(0, destroyWithScene);

        public void SpawnAsPlayerObject(ulong clientId, bool destroyWithScene = false)
        {
            OwnerClientId = clientId;
            IsSpawned = true;
            foreach (var behaviour in GetComponentsInChildren<NetworkBehaviour>())
            {
                Host.Safely(behaviour.OnNetworkSpawn);
            }
        }

        public void Despawn(bool destroy = true)
        {
            IsSpawned = false;
            if (destroy)
            {
                Destroy(gameObject);
            }
        }
    }

    public abstract class NetworkBehaviour : MonoBehaviour
    {
        public NetworkManager NetworkManager => NetworkManager.Singleton;

        public NetworkObject NetworkObject => GetComponentInParent<NetworkObject>();

        public bool IsServer => NetworkManager != null && NetworkManager.IsServer;

        public bool IsOwner => NetworkManager != null && NetworkObject != null && NetworkObject.IsSpawned && NetworkObject.OwnerClientId == NetworkManager.LocalClientId;

        public virtual void OnNetworkSpawn() { }
    }

    public class NetworkVariable<T>
    {
        public delegate void OnValueChangedDelegate(T previousValue, T newValue);

        public OnValueChangedDelegate OnValueChanged;

        T value;

        public NetworkVariable(T value = default)
        {
            this.value = value;
        }

        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value))
                {
                    return;
                }
                var previous = this.value;
                this.value = value;
                OnValueChanged?.Invoke(previous, value);
            }
        }
    }

    public struct NetworkObjectReference
    {
        readonly NetworkObject networkObject;

        public NetworkObjectReference(NetworkObject networkObject)
        {
            this.networkObject = networkObject;
        }

        /// <summary>
        /// The reference holds the object itself and ignores the manager argument; Unity's
        /// reference stores the object's network id and looks it up among spawned objects.
        /// </summary>
        public bool TryGet(out NetworkObject networkObject, NetworkManager networkManager = null)
        {
            networkObject = this.networkObject;
            return networkObject != null && networkObject.IsSpawned;
        }

        public static implicit operator NetworkObjectReference(NetworkObject networkObject) => new NetworkObjectReference(networkObject);
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ServerRpcAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ClientRpcAttribute : Attribute { }

    public struct ClientRpcParams { }
}

namespace Unity.Netcode.Components
{
    public class NetworkTransform : NetworkBehaviour
    {
        public bool IsServerAuthoritative() => OnIsServerAuthoritative();

        protected virtual bool OnIsServerAuthoritative() => true;
    }

    public class NetworkAnimator : NetworkBehaviour
    {
        public bool IsServerAuthoritative() => OnIsServerAuthoritative();

        protected virtual bool OnIsServerAuthoritative() => true;
    }
}

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : MonoBehaviour
    {
        [Serializable]
        public struct ConnectionAddressData
        {
            public string Address;
            public ushort Port;
        }

        public ConnectionAddressData ConnectionData;
    }
}

namespace Unity.Collections
{
    public struct FixedString128Bytes : IEquatable<FixedString128Bytes>
    {
        readonly string value;

        public FixedString128Bytes(string source)
        {
            // Any string is kept whole here; Unity.Collections' FixedString128Bytes holds at most
            // 125 bytes of UTF-8 text.
            value = source;
        }

        public static implicit operator FixedString128Bytes(string source) => new FixedString128Bytes(source);

        public bool Equals(FixedString128Bytes other) => ToString() == other.ToString();

        public override string ToString() => value ?? "";
    }
}
