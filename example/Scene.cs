/*
 * Builds a one-process match and drives it from typed lines. Build creates the network manager
 * before the game manager, whose Awake subscribes to client connections. It then registers four
 * weapons, places a knife pickup, hosts, and spawns players 0 and 1, so each connection appends
 * them to GameManager's lists in id order. One frame then runs the Start methods. Play turns a
 * line into a wait, a hit or an input action on the local player, and State prints what that
 * player sees.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.Animations.Rigging;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Unity.Netcode;

//what the scene and the player prefab hold; the art is blank
public static class Scene
{
    public static GameManager gameManager;
    public static PlayerController local, remote;
    public static WeaponScriptableObject rifle, shotgun, launcher, knife;

    public static void Build()
    {
        // Invariant culture makes float.Parse in Play read '.' as the decimal point and keeps
        // printed numbers in that form.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.Reset();
        new GameObject("NetworkManager").AddComponent<NetworkManager>();
        // A 100 by 1 by 100 box centred at y = -0.5 has its top face at y = 0, the height
        // CharacterController.Move treats as ground.
        Object("Ground", null, new Vector3(0, -0.5f, 0)).AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);
        GameObject manager = Object("GameManager");
        gameManager = manager.AddComponent<GameManager>();
        manager.AddComponent<NetworkObject>();
        gameManager.settingsManager = manager.AddComponent<SettingsManager>();
        gameManager.uiManager = manager.AddComponent<UIManager>();
        gameManager.uiManager.deathOverlay = manager.AddComponent<Image>();
        gameManager.respawnPoints = new[] { Object("Respawn", null, new Vector3(20, 0, 0)).transform, Object("Respawn", null, new Vector3(-20, 0, 20)).transform };
        // GameManager.PlaySound finds sounds by object name, so these ids are the names callers
        // must pass.
        foreach (string id in new[] { "cancel", "dash_whoosh", "heal", "kill_player", "p1" })
            gameManager.sounds.Add(Object(id, manager.transform).AddComponent<AudioSource>());
        gameManager.effects.Add(Prefab("gold"));
        // SpawnEffect plays the ParticleSystem on each copy, so the prefab needs one.
        gameManager.effects[0].AddComponent<ParticleSystem>();

        rifle = Weapon(new WeaponScriptableObject { name = "rifle", isAutomatic = true, fireRate = 10, magazineCount = 30, canScope = true, scopedSpreadMultiplier = 0.2f, weaponType = WeaponScriptableObject.WeaponType.Rifle });
        shotgun = Weapon(new WeaponScriptableObject { name = "shotgun", bulletsPerShot = 6, damage = 2, windup = 0.2f, fireRate = 1, isOneHanded = false });
        launcher = Weapon(new WeaponScriptableObject { name = "launcher", isProjectile = true, projectileSpeed = 30, projectilePrefab = Prefab("rocket") });
        // SpawnProjectile reads Projectile from the copy and spawns it through its NetworkObject,
        // so the rocket needs both.
        launcher.projectilePrefab.AddComponent<Projectile>();
        launcher.projectilePrefab.AddComponent<NetworkObject>();
        // The knife is catalogued but sits in no player's slots; only the pickup hands it out.
        knife = Weapon(new WeaponScriptableObject { name = "knife", isMelee = true, range = 2 });
        GameObject pickup = Object("Pickup", null, new Vector3(0, 0.5f, 1.5f));
        pickup.AddComponent<BoxCollider>().size = new Vector3(1, 0.5f, 1);
        pickup.AddComponent<ItemPickup>().item = knife;

        NetworkManager.Singleton.StartHost();
        manager.GetComponent<NetworkObject>().Spawn();
        // LocalClientId stays 0, so client 0 is the local player and client 1 a remote copy whose
        // weapon controller skips Update.
        local = Player(0, Vector3.zero);
        remote = Player(1, new Vector3(0, 0, 5));
        foreach (PlayerMatchInfo info in gameManager.playerMatchInfos)
            info.gold = 10;
        // One 1/60 s frame runs each pending Start once; GameManager fills every magazine and the
        // local weapon controller equips slot 0.
        Engine.Run(1 / 60f);
    }
    static GameObject Object(string name, Transform parent = null, Vector3 localPosition = default)
    {
        GameObject o = new GameObject(name);
        o.transform.parent = parent;
        o.transform.localPosition = localPosition;
        return o;
    }
    static GameObject Prefab(string name) => new GameObject(name) { activeSelf = false };
    static WeaponScriptableObject Weapon(WeaponScriptableObject weapon)
    {
        // Registration order sets catalogue indices (rifle 0, shotgun 1, launcher 2, knife 3),
        // which curGlobalWeaponIndex carries.
        weapon.gunPrefab = Prefab(weapon.name + " model");
        gameManager.globalWeapons.Add(weapon);
        return weapon;
    }
    static PlayerController Player(ulong id, Vector3 position)
    {
        // The player is built inactive so no Awake runs until every field is set;
        // PlayerWeaponController, added before PlayerController, would otherwise find none in its
        // Awake.
        GameObject player = Prefab("Player " + id);
        player.transform.position = position;
        player.AddComponent<CharacterController>();
        player.AddComponent<PlayerInput>().enabled = false;
        PlayerWeaponController pwc = player.AddComponent<PlayerWeaponController>();
        PlayerController pc = player.AddComponent<PlayerController>();
        player.AddComponent<NetworkObject>();
        GameObject camera = Object("Camera", player.transform, Vector3.up * 1.8f);
        pc.cameraHolder = camera.transform;
        pwc.gunHolder = Object("GunHolder", camera.transform).transform;
        camera.AddComponent<Camera>().fieldOfView = 110;
        camera.AddComponent<AudioListener>();
        // The model's 1 by 2 by 1 box, centred one unit up, spans the player's height, and rays
        // hitting it resolve through transform.root to the player object.
        GameObject model = Object("Model", player.transform, Vector3.up);
        pc.thirdPersonParent = model.transform;
        model.AddComponent<Animator>();
        pc.rc = model.AddComponent<RagdollController>();
        pc.leftHandIK = model.AddComponent<ChainIKConstraint>();
        model.AddComponent<SkinnedMeshRenderer>();
        model.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
        model.AddComponent<Rigidbody>().isKinematic = true;
        pc.armMesh = new Mesh();
        GameObject slide = Object("slide", player.transform);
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
        // Activation wakes the player object's behaviours in the order added; SpawnAsPlayerObject
        // then sets the owner and connects the client.
        player.SetActive(true);
        player.GetComponent<NetworkObject>().SpawnAsPlayerObject(id);
        return pc;
    }
    //a typed line, then what the player sees
    public static string Play(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Every word after the first must be a number, or float.Parse throws.
        float[] numbers = Array.ConvertAll(words[1..], float.Parse);
        // 'wait 0.5' runs 30 frames, and 'hit 5' deals 5 damage with origin id 1. Any other first
        // word goes to the local player as an action: two numbers as a Vector2, one as a float and
        // none as 1, which InputValue reads as pressed, so 'Fire 0' releases fire.
        if (words[0] == "wait")
            Engine.Run(numbers[0]);
        else if (words[0] == "hit")
            local.TakeDamage(numbers[0], 1, true);
        else
            local.GetComponent<PlayerInput>().Send(words[0], numbers.Length == 2 ? new Vector2(numbers[0], numbers[1]) : numbers.Length == 1 ? numbers[0] : 1f);
        return State();
    }
    public static string State()
    {
        PlayerController p = local;
        var infos = gameManager.playerMatchInfos;
        return $"pos {p.transform.position} view {p.cameraHolder.forward} {p.curMovementState.Value} stamina {p.curStamina:F1} health {p.health.Value} fov {p.cam.fieldOfView:F0} weapon {p.pwc.curGun.name} {p.pwc.gunState} mag {p.pwc.curGun.curMagazineCount} spread {p.pwc.spread:F1} ammo {string.Join("/", p.ammo.Values)} overlay {gameManager.uiManager.deathOverlay.color} gold {infos[0].gold}/{infos[1].gold} score {infos[0].score}/{infos[1].score} remote health {remote.health.Value} ragdoll {!remote.rc.GetComponent<Animator>().enabled}";
    }
}
