/*
 * Runs the local player's gun. Input messages only set flags, scope state or the magazine. Update
 * ticks the cooldown and wind-up, eases spread back to base, plays the recoil kick and calls Shoot
 * once every firing condition holds. Shoot spends a round, casts one ray or projectile request per
 * pellet, then widens spread and adds camera recoil. ChangeWeapon stores the catalogue index in
 * the player's curGlobalWeaponIndex, and GlobalWeaponIndexChanged rebuilds the model and IK weight
 * from such an index.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using Unity.Netcode;

public class PlayerWeaponController : NetworkBehaviour
{
    public enum GunState
    {
        Shooting,
        Scoped,
        Idle
    }
    public GunState gunState = GunState.Idle;
    public WeaponScriptableObject curGun;
    public int curWeaponIndex;
    public float spread;
    /// <summary>
    /// firedThisPress keeps non-automatic guns to one shot until the next fire message clears it.
    /// </summary>
    private bool fireInput, firedThisPress;
    private float windupTimer, kickTimer;

    public Transform gunHolder;
    private GameObject gunModel;
    private PlayerController pc;

    void Awake()
    {
        pc = GetComponent<PlayerController>();
    }
    void Start()
    {
        if (IsLocalPlayer)
            ChangeWeapon(0);
        // Every copy, local or not, builds its model from the stored index, with 0 passed as the
        // previous value.
        GlobalWeaponIndexChanged(0, pc.curGlobalWeaponIndex.Value);
    }
    void Update()
    {
        if (!IsLocalPlayer)
            return;

        // The cooldown keeps falling below zero between shots until Shoot resets it.
        curGun.shotTimer -= Time.deltaTime;
        // Wind-up counts only while fire is held; the shotgun's 0.2 s needs about 12 frames at
        // 1/60 s.
        windupTimer = fireInput ? windupTimer + Time.deltaTime : 0;

        //spread decays as the slide does
        spread = Mathf.Lerp(spread, curGun.baseSpread, curGun.spreadDecay * Time.deltaTime);
        spread = Mathf.MoveTowards(spread, curGun.baseSpread, curGun.spreadLinearFalloff * Time.deltaTime);
        spread = Mathf.MoveTowards(spread, curGun.baseSpread, curGun.spreadExponentialFalloff * Time.deltaTime / spread);

        //the gun model goes back and tilts, then returns
        kickTimer += Time.deltaTime;
        // Kick rises from 0 to 1 over recoilBackwardsTime, then falls back over
        // recoilForwardsTime. With 0.1 and 0.2 s, kickTimer 0.05 gives 0.5, 0.2 gives 1 - 0.1 /
        // 0.2 = 0.5, and 0.3 gives 0.
        float kick = Mathf.Clamp(Mathf.Min(kickTimer / curGun.recoilBackwardsTime, 1 - (kickTimer - curGun.recoilBackwardsTime) / curGun.recoilForwardsTime), 0, 1);
        gunModel.transform.localPosition = new Vector3(0, 0, -curGun.recoilBackOffset * kick);
        gunModel.transform.localRotation = Quaternion.Euler(-curGun.recoilBackTilt * kick, 0, 0);

        if (fireInput && !pc.isDead && !pc.isFrozen && windupTimer >= curGun.windup && curGun.shotTimer <= 0 && (curGun.isAutomatic || !firedThisPress))
            Shoot();
    }
    void OnFire(InputValue value)
    {
        fireInput = value.isPressed;
        firedThisPress = false;
        // Releasing fire turns Shooting back to Idle but leaves Scoped alone.
        if (!fireInput && gunState == GunState.Shooting)
            gunState = GunState.Idle;
    }
    void OnScope(InputValue value)
    {
        // Releasing scope, or holding a gun that cannot scope, sets Idle even in the middle of a
        // burst.
        gunState = value.isPressed && curGun.canScope ? GunState.Scoped : GunState.Idle;
    }
    void OnReload()
    {
        // Takes the smaller of the magazine's free room and the reserve for this weapon type; a
        // 30-round magazine holding 12 with 10 in reserve takes 10, leaving 22 and 0.
        int taken = (int)Mathf.Min(curGun.magazineCount - curGun.curMagazineCount, pc.ammo[curGun.weaponType]);
        curGun.curMagazineCount += taken;
        pc.ammo[curGun.weaponType] -= taken;
    }
    void Shoot()
    {
        if (!curGun.isMelee)
        {
            // Melee weapons use no magazine; an empty gun returns before the cooldown or sound.
            if (curGun.curMagazineCount < 1)
                return;
            curGun.curMagazineCount--;
        }
        // The rifle's fireRate of 10 gives 0.1 s between shots, six frames.
        curGun.shotTimer = 1 / curGun.fireRate;
        firedThisPress = true;
        if (gunState != GunState.Scoped)
            gunState = GunState.Shooting;
        GameManager.instance.PlaySound(curGun.shootSoundID, transform.position, true, 0);

        Transform aim = pc.cam.transform;
        // Scoping scales spread; the rifle's 0.2 turns 5 degrees into 1.
        float curSpread = gunState == GunState.Scoped ? spread * curGun.scopedSpreadMultiplier : spread;
        for (int i = 0; i < curGun.bulletsPerShot; i++)
        {
            // Each pellet gets its own random pitch and yaw within plus or minus curSpread degrees
            // around the camera's aim.
            Vector3 dir = aim.rotation * Quaternion.Euler(Random.Range(-curSpread, curSpread), Random.Range(-curSpread, curSpread), 0) * Vector3.forward;
            RaycastHit hit;
            // Projectile guns only ask the server for a rocket per pellet. Other guns cast a ray
            // of the gun's range, and a hit whose root has no IHealth does nothing.
            if (curGun.isProjectile)
                pc.SpawnProjectileServerRPC(aim.position, dir, pc.curGlobalWeaponIndex.Value, OwnerClientId);
            else if (Physics.Raycast(aim.position, dir, out hit, curGun.range))
                hit.transform.root.GetComponent<IHealth>()?.TakeDamage(curGun.damage, OwnerClientId, true);
        }

        spread = Mathf.Min(spread + curGun.spreadGain, curGun.maxSpread);
        pc.cameraForces.Add(new PlayerController.CameraForce(new Vector2(Random.Range(-curGun.recoilSway, curGun.recoilSway) * curGun.recoil, curGun.recoil), curGun.recoilDecay, 1));
        kickTimer = 0;
    }
    void OnWeaponSwap1() => SelectSlot(0);
    void OnWeaponSwap2() => SelectSlot(1);
    void OnWeaponSwap3() => SelectSlot(2);
    void SelectSlot(int index)
    {
        // Slots at or past the player's active weapon count are ignored.
        if (index < pc.ActiveWeaponCount())
            ChangeWeapon(index);
    }
    public void ChangeWeapon(int index)
    {
        curWeaponIndex = index;
        curGun = pc.weapons[index];
        // A weapon missing from the catalogue yields -1 here.
        pc.curGlobalWeaponIndex.Value = GameManager.instance.globalWeapons.IndexOf(curGun);
    }
    public void GlobalWeaponIndexChanged(int previous, int current)
    {
        WeaponScriptableObject weapon = GameManager.instance.globalWeapons[current];

        if (gunModel != null)
            Destroy(gunModel);
        gunModel = Instantiate(weapon.gunPrefab, gunHolder);

        pc.leftHandIK.weight = weapon.isOneHanded ? 0 : 1;
    }
    public void SpawnProjectile(Vector3 pos, Vector3 dir, int weaponIndex, ulong originID)
    {
        WeaponScriptableObject weapon = GameManager.instance.globalWeapons[weaponIndex];
        // The projectile is built from the catalogue entry at weaponIndex, so both sides must
        // share catalogue order.
        Projectile projectile = Instantiate(weapon.projectilePrefab, pos, Quaternion.LookRotation(dir, Vector3.up)).GetComponent<Projectile>();
        // Speed comes from the weapon, not from dir's length; the launcher's 30 gives 30 units per
        // second.
        projectile.velocity = dir.normalized * weapon.projectileSpeed;
        projectile.damage = weapon.damage;
        projectile.originID = originID;
        projectile.GetComponent<NetworkObject>().Spawn();
    }
}
