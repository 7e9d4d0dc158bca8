using UnityEngine;
using UnityEngine.Animations.Rigging;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Unity.Netcode;

//what the scene and the player prefab would hold, built by hand; the art is blank
public static class Scene
{
    public static GameManager gameManager;
    public static PlayerController local, remote;
    public static WeaponScriptableObject rifle, shotgun, launcher, knife;

    public static void Build()
    {
        Engine.Reset();
        new GameObject("NetworkManager").AddComponent<NetworkManager>();
        Object("Ground", null, new Vector3(0, -0.5f, 0)).AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);
        GameObject manager = Object("GameManager", null, Vector3.zero);
        gameManager = manager.AddComponent<GameManager>();
        manager.AddComponent<NetworkObject>();
        gameManager.settingsManager = manager.AddComponent<SettingsManager>();
        gameManager.uiManager = manager.AddComponent<UIManager>();
        gameManager.uiManager.deathOverlay = manager.AddComponent<Image>();
        gameManager.respawnPoints = new[] { Object("Respawn", null, new Vector3(20, 0, 0)).transform, Object("Respawn", null, new Vector3(-20, 0, 20)).transform };
        foreach (string id in new[] { "cancel", "dash_whoosh", "heal", "kill_player", "p1" })
            gameManager.sounds.Add(Object(id, manager.transform, Vector3.zero).AddComponent<AudioSource>());
        gameManager.effects.Add(Prefab("gold"));
        gameManager.effects[0].AddComponent<ParticleSystem>();

        rifle = Weapon(new WeaponScriptableObject { name = "rifle", isAutomatic = true, fireRate = 10, magazineCount = 30, canScope = true, scopedSpreadMultiplier = 0.2f, weaponType = WeaponScriptableObject.WeaponType.Rifle });
        shotgun = Weapon(new WeaponScriptableObject { name = "shotgun", bulletsPerShot = 6, damage = 2, windup = 0.2f, fireRate = 1, isOneHanded = false });
        launcher = Weapon(new WeaponScriptableObject { name = "launcher", isProjectile = true, projectileSpeed = 30, projectilePrefab = Prefab("rocket") });
        launcher.projectilePrefab.AddComponent<Projectile>();
        launcher.projectilePrefab.AddComponent<NetworkObject>();
        knife = Weapon(new WeaponScriptableObject { name = "knife", isMelee = true, range = 2 });
        GameObject pickup = Object("Pickup", null, new Vector3(0, 1.8f, 2));
        pickup.AddComponent<BoxCollider>();
        pickup.AddComponent<ItemPickup>().item = knife;

        NetworkManager.Singleton.StartHost();
        manager.GetComponent<NetworkObject>().Spawn();
        local = Player(0, Vector3.zero);
        remote = Player(1, new Vector3(0, 0, 5));
        foreach (PlayerMatchInfo info in gameManager.playerMatchInfos)
            info.gold = 10;
        Engine.Run(1 / 60f);
    }
    static GameObject Object(string name, Transform parent, Vector3 localPosition)
    {
        GameObject o = new GameObject(name);
        o.transform.parent = parent;
        o.transform.localPosition = localPosition;
        return o;
    }
    //an object kept out of the scene, to be instantiated
    static GameObject Prefab(string name)
    {
        GameObject prefab = new GameObject(name);
        prefab.SetActive(false);
        return prefab;
    }
    static WeaponScriptableObject Weapon(WeaponScriptableObject weapon)
    {
        weapon.gunPrefab = Prefab(weapon.name + " model");
        gameManager.globalWeapons.Add(weapon);
        return weapon;
    }
    static PlayerController Player(ulong id, Vector3 position)
    {
        GameObject player = Object("Player " + id, null, position);
        player.SetActive(false);
        player.AddComponent<CharacterController>();
        player.AddComponent<PlayerInput>().enabled = false;
        PlayerWeaponController pwc = player.AddComponent<PlayerWeaponController>();
        PlayerController pc = player.AddComponent<PlayerController>();
        player.AddComponent<NetworkObject>();
        pc.cameraHolder = Object("CameraHolder", player.transform, Vector3.up * 1.8f).transform;
        GameObject camera = Object("Camera", pc.cameraHolder, Vector3.zero);
        camera.AddComponent<Camera>().fieldOfView = 110;
        camera.AddComponent<AudioListener>();
        pwc.gunHolder = camera.transform;
        GameObject model = Object("Model", player.transform, Vector3.zero);
        pc.thirdPersonParent = model.transform;
        model.AddComponent<Animator>();
        pc.rc = model.AddComponent<RagdollController>();
        pc.leftHandIK = model.AddComponent<ChainIKConstraint>();
        GameObject body = Object("Body", model.transform, Vector3.up);
        body.AddComponent<SkinnedMeshRenderer>();
        body.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
        body.AddComponent<Rigidbody>().isKinematic = true;
        pc.armMesh = new Mesh();
        GameObject slide = Object("slide", player.transform, Vector3.zero);
        pc.SlideParent = slide.transform;
        pc.slideEffect = slide.AddComponent<ParticleSystem>();
        pc.slideSoundEffect = slide.AddComponent<AudioSource>();

        pc.maxStamina = 5;
        pc.speedCutoffFOV = 8;
        pc.staminaRegen = pc.dashStaminaCost = 2;
        pc.staminaRegenCooldown = pc.inAirControlMultiplier = pc.slideDecay = 1;
        pc.movementSmoothing = 0.1f;
        pc.fovSmoothing = 0.005f;
        pc.slideLinearFalloff = 2;
        pc.weapons.AddRange(new[] { rifle, shotgun, launcher });
        pc.utilityItems.Add(new UtilityItemSO { healthGain = 10, cooldown = 5, ammoGains = new[] { 12, 30, 8, 2 } });
        pc.deployables.Add(new DeployableSO { deployablePrefab = Prefab("mine") });
        player.SetActive(true);
        player.GetComponent<NetworkObject>().SpawnAsPlayerObject(id);
        return pc;
    }
    //what the player sees
    public static string State()
    {
        PlayerController p = local;
        var infos = gameManager.playerMatchInfos;
        return $"pos {p.transform.position} {p.curMovementState.Value} stamina {p.curStamina:F1} health {p.health.Value} fov {p.cam.fieldOfView:F0} weapon {p.pwc.curGun.name} {p.pwc.gunState} mag {p.pwc.curGun.curMagazineCount} spread {p.pwc.spread:F1} ammo {string.Join("/", p.ammo.Values)} overlay {gameManager.uiManager.deathOverlay.color} gold {infos[0].gold}/{infos[1].gold} score {infos[0].score}/{infos[1].score} remote ragdoll {!remote.rc.GetComponent<Animator>().enabled}";
    }
}
