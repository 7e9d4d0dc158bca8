/*
 * Defines a Unity asset type that stores a weapon's tuning data for firing, recoil, spread,
 * scoping, melee, hand IK and projectiles; it holds no logic, so other code reads these fields.
 * The two fields at the end are hidden from the Inspector, unlike the settings above them.
 */
using UnityEngine;

/// <summary>
/// Adds a Create menu entry under Game Content/Weapon that makes a new asset named NewWeapon.
/// </summary>
[CreateAssetMenu(fileName = "NewWeapon", menuName = "Game Content/Weapon", order = 1)]
public class WeaponScriptableObject : BaseItemSO {
    
    public bool isAutomatic;
    [Header("Gameplay Settings")]
    public float fireRate = 5f; // 5 rounds per second

    public float magazineCount = 15;
    public float damage = 10;
    public float bulletsPerShot = 1;
    public string shootSoundID = "p1";
    public GameObject gunPrefab;

    public bool canScope;
    public float scopeFov = 60;
    public float scopedSpreadMultiplier = 1;

    public float range = 999;

    [Header("Recoil Settings")]
    public float recoil = 10;
    public float recoilSway = .5f;
    public float recoilDecay = 20f;

    [Header("Recoil Animation Settings")]
    public float recoilBackOffset = 0.1f;   
    public float recoilBackTilt = 5f;      
    public float recoilBackwardsTime = 0.05f;
    public float recoilForwardsTime = 0.1f;

    [Header("Spread Settings")]
    public float baseSpread = 1;
    public float spreadGain = 5;
    public float spreadDecay = 1;
    public float spreadLinearFalloff = 5;
    public float spreadExponentialFalloff = 5;
    public float maxSpread = 7;

    public float windup;

    public enum WeaponType { Pistol, Rifle, Shotgun, Special }
    public WeaponType weaponType;

    [Header("Melee Settings")]
    public bool isMelee;
    
    [Header("IK Settings")]
    public bool isOneHanded = true;


    [Header("Projectile Settings")]
    public bool isProjectile;
    public GameObject projectilePrefab;
    public float projectileSpeed;
    

    /// <summary>
    /// HideInInspector only hides the field; it stays public and serialized on the asset.
    /// </summary>
    [HideInInspector]
    public float shotTimer;
    [HideInInspector]
    public float curMagazineCount;
}
