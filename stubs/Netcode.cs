// Stand-in for Unity Netcode for GameObjects: the RPC attributes, and whether this machine is the host or
// the server.
using System;
using UnityEngine;

namespace Unity.Netcode
{
    public class ClientRpcAttribute : Attribute
    {
    }

    public class ServerRpcAttribute : Attribute
    {
        public bool RequireOwnership = true;
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager Singleton { get; private set; }
        public bool IsHost { get; set; }
        public bool IsServer { get; set; }

        private void Awake()
        {
            Singleton = this;
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkManager NetworkManager => NetworkManager.Singleton;
        public bool IsServer => NetworkManager.IsServer;
    }
}
