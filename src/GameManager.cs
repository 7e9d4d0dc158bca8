/*
 * Keeps match-wide state: the weapon catalogue, named sounds and effects, and each client's
 * player, gold and score. It plays sounds and effects either locally or for everyone. Awake stores
 * the instance and subscribes to client connections, so NetworkManager.Singleton must already
 * exist. Each connection appends a PlayerController and a fresh PlayerMatchInfo, so list index
 * equals client id only while clients connect in id order from 0. A shared sound goes to the
 * server RPC, which passes it through the client RPC back into the local branch on each client.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.Netcode;

public class GameManager : NetworkBehaviour
{
    public static GameManager instance;

    public SettingsManager settingsManager;
    public UIManager uiManager;
    public Transform[] respawnPoints;

    public List<WeaponScriptableObject> globalWeapons = new List<WeaponScriptableObject>();

    public List<AudioSource> sounds = new List<AudioSource>();
    public List<GameObject> effects = new List<GameObject>();

    //indexed by client id
    public List<PlayerController> players = new List<PlayerController>();
    public List<PlayerMatchInfo> playerMatchInfos = new List<PlayerMatchInfo>();
    /// <summary>
    /// Throws ArgumentOutOfRangeException until the local client has connected.
    /// </summary>
    public PlayerController localPlayer => players[(int)NetworkManager.Singleton.LocalClientId];

    void Awake()
    {
        instance = this;
        NetworkManager.Singleton.OnClientConnectedCallback += OnClientConnected;
    }
    void Start()
    {
        // Players holding the same weapon object share this one count.
        foreach (WeaponScriptableObject weapon in globalWeapons)
            weapon.curMagazineCount = weapon.magazineCount;
    }
    void OnClientConnected(ulong clientId)
    {
        players.Add(NetworkManager.Singleton.ConnectedClients[clientId].PlayerObject.GetComponent<PlayerController>());
        playerMatchInfos.Add(new PlayerMatchInfo());
    }
    public void PlaySound(string id, Vector3 position, bool forEveryone, float pitchVariation)
    {
        if (forEveryone)
        {
            PlaySoundServerRPC(id, position, pitchVariation);
            return;
        }
        // An id with no matching AudioSource gives null, and the next line throws.
        AudioSource sound = sounds.Find(s => s.name == id);
        sound.transform.position = position;
        // Pitch spreads evenly around 1; a variation of 0.1 gives 0.9 to 1.1.
        sound.pitch = 1 + Random.Range(-pitchVariation, pitchVariation);
        sound.Play();
    }
    [ServerRpc(RequireOwnership = false)]
    void PlaySoundServerRPC(string id, Vector3 position, float pitchVariation)
    {
        PlaySoundClientRPC(id, position, pitchVariation);
    }
    [ClientRpc]
    void PlaySoundClientRPC(string id, Vector3 position, float pitchVariation)
    {
        PlaySound(id, position, false, pitchVariation);
    }
    [ClientRpc]
    public void SpawnSoundTargetedClientRPC(string id, Vector3 position, ulong targetClientId, float pitchVariation)
    {
        // Every client receives the call; only the targeted one plays the sound, locally.
        if (NetworkManager.Singleton.LocalClientId == targetClientId)
            PlaySound(id, position, false, pitchVariation);
    }
    public void SpawnEffect(string id, Vector3 position, bool forEveryone)
    {
        // A shared effect goes straight to the client RPC, not through the server; locally, an
        // unknown id hands Instantiate null.
        if (forEveryone)
            SpawnEffectClientRPC(id, position);
        else
            Instantiate(effects.Find(e => e.name == id), position, Quaternion.identity).GetComponent<ParticleSystem>().Play();
    }
    [ClientRpc]
    void SpawnEffectClientRPC(string id, Vector3 position)
    {
        SpawnEffect(id, position, false);
    }
    public void AddGold(int clientId, int amount)
    {
        playerMatchInfos[clientId].gold += amount;
    }
    public void IncrementScore(int clientId)
    {
        playerMatchInfos[clientId].score++;
    }
    public void DeployDeployable(DeployableSO deployable, Vector3 position)
    {
        Instantiate(deployable.deployablePrefab, position, Quaternion.identity);
    }
    public void RespawnPlayer()
    {
        // Heals by the missing amount so health ends at maxHealth; e.g. 30 of 100 restores 70.
        localPlayer.RestoreHealthServerRPC(localPlayer.maxHealth - localPlayer.health.Value);
    }
}
