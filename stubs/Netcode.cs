//stand-in for Unity Netcode for GameObjects: one process hosts every player; RPCs are plain calls
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unity.Netcode;

public class ServerRpcAttribute : Attribute
{
    public bool RequireOwnership = true;
}

public class ClientRpcAttribute : Attribute { }

public enum NetworkVariableReadPermission
{
    Everyone
}

public enum NetworkVariableWritePermission
{
    Server,
    Owner
}

public class NetworkVariable<T>
{
    public delegate void OnValueChangedDelegate(T previousValue, T newValue);
    public OnValueChangedDelegate OnValueChanged;
    T value;

    public NetworkVariable(T value = default, NetworkVariableReadPermission read = 0, NetworkVariableWritePermission write = 0) => this.value = value;
    public T Value
    {
        get => value;
        // Any caller may write here, and changes stay in this process; Netcode refuses writes
        // lacking write permission and sends changes to other peers.
        set
        {
            T previous = this.value;
            this.value = value;
            if (!EqualityComparer<T>.Default.Equals(previous, value))
                OnValueChanged?.Invoke(previous, value);
        }
    }
}

public class NetworkManager : MonoBehaviour
{
    public static NetworkManager Singleton;
    public bool IsServer;
    public ulong LocalClientId;
    public Dictionary<ulong, NetworkClient> ConnectedClients = new Dictionary<ulong, NetworkClient>();
    public event Action<ulong> OnClientConnectedCallback;

    void Awake() => Singleton = this;
    /// <summary>
    /// Only sets IsServer here; Netcode's StartHost also starts and connects the host's own client.
    /// </summary>
    public bool StartHost() => IsServer = true;
    internal void Connect(ulong clientId, NetworkObject playerObject)
    {
        ConnectedClients[clientId] = new NetworkClient { PlayerObject = playerObject };
        OnClientConnectedCallback?.Invoke(clientId);
    }
}

public class NetworkClient
{
    public NetworkObject PlayerObject;
}

public class NetworkObject : MonoBehaviour
{
    public ulong OwnerClientId;
    public bool IsPlayerObject;

    public void Spawn()
    {
        foreach (NetworkBehaviour behaviour in gameObject.components.OfType<NetworkBehaviour>())
            behaviour.OnNetworkSpawn();
    }
    public void SpawnAsPlayerObject(ulong clientId)
    {
        OwnerClientId = clientId;
        IsPlayerObject = true;
        Spawn();
        NetworkManager.Singleton.Connect(clientId, this);
    }
}

public class NetworkBehaviour : MonoBehaviour
{
    NetworkObject networkObject => GetComponent<NetworkObject>();
    public bool IsServer => NetworkManager.Singleton.IsServer;
    public ulong OwnerClientId => networkObject.OwnerClientId;
    public bool IsOwner => OwnerClientId == NetworkManager.Singleton.LocalClientId;
    public bool IsLocalPlayer => IsOwner && networkObject.IsPlayerObject;
    public virtual void OnNetworkSpawn() { }
}
