using System;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class PlayerTests
{
    PlayerController player, remote;
    GameManager gm;

    public PlayerTests()
    {
        Scene.Build();
        (player, remote, gm) = (Scene.local, Scene.remote, Scene.gameManager);
    }
    void Send(string action, object value = null) => player.GetComponent<PlayerInput>().Send(action, value ?? 1f);
    bool Played(string id) => gm.sounds.Find(s => s.name == id).isPlaying;
    Color Overlay => gm.uiManager.deathOverlay.color;
    void Shoot(string weaponSwap)
    {
        UnityEngine.Object.Destroy(GameObject.all.Find(g => g.name == "Pickup"));
        Send(weaponSwap);
        Send("Fire");
    }

    [Fact]
    public void SpawnReadiesOnlyTheLocalPlayer()
    {
        Assert.True(player.GetComponent<PlayerInput>().enabled);
        Assert.Same(player.armMesh, player.thirdPersonParent.GetComponentInChildren<SkinnedMeshRenderer>().sharedMesh);
        Assert.Same(player.cameraHolder, player.thirdPersonParent.parent);
        Assert.False(player.thirdPersonParent.GetComponentInChildren<Collider>().enabled || remote.cam.enabled);
    }

    [Fact]
    public void LookTurnsAndClampsPitch()
    {
        Send("Look", new Vector2(1, -10));
        Engine.Run(0.1f);
        Assert.Equal(0.5, player.transform.forward.x, 2);
        Assert.Equal(-1, player.cameraHolder.forward.y, 3);
    }

    [Fact]
    public void MoveWalksAndHalvesWhileShooting()
    {
        Send("Move", new Vector2(0, 1));
        Engine.Run(1);
        Assert.Equal(6, player.cc.velocity.z, 1);
        Assert.Equal(1, player.thirdPersonParent.GetComponent<Animator>().GetFloat("Y"));
        player.pwc.gunState = 0;
        Engine.Run(0.2f);
        Assert.Equal(3, player.cc.velocity.z, 1);
    }

    [Fact]
    public void SprintDrainsStaminaWidensViewThenRefills()
    {
        Send("Move", new Vector2(0, 1));
        Send("Sprint");
        Engine.Run(1);
        Assert.Equal(9, player.cc.velocity.z, 1);
        Assert.Equal((4, 140), (Math.Round(player.curStamina), player.cam.fieldOfView));
        Send("Sprint", 0f);
        Engine.Run(1.6f);
        Assert.Equal(5, player.curStamina);
    }

    [Fact]
    public void JumpPaysStaminaOrCancelsWhenTired()
    {
        player.curStamina = 1;
        Send("Jump");
        Assert.True(Played("cancel"));
        player.curStamina = 5;
        Send("Jump");
        Engine.Run(0.1f);
        Assert.True(player.transform.position.y > 0.5f && player.curStamina == 4);
    }

    [Fact]
    public void DashRushesUntilJumpEndsIt()
    {
        Send("Move", new Vector2(1, 0));
        Engine.Run(0.5f);
        Send("Dash");
        Engine.Run(0.1f);
        Assert.True(Played("dash_whoosh") && player.curStamina == 3);
        Assert.Equal(20, player.cc.velocity.x, 0);
        Send("Jump");
        Engine.Run(0.1f);
        Assert.Equal(PlayerController.PlayerMovementState.InAir, player.curMovementState.Value);
    }

    [Fact]
    public void SlideFromSprintElseCrouchWalk()
    {
        Send("Slide");
        Send("Move", new Vector2(0, 1));
        Engine.Run(1);
        Assert.Equal((3, 1), (Math.Round(player.cc.velocity.z), player.cameraHolder.localPosition.y));
        Send("Slide", 0f);
        Send("Sprint");
        Engine.Run(1);
        Send("Slide");
        Engine.Run(0.1f);
        Assert.True(player.slideEffect.isPlaying && player.cc.velocity.z > 7);
        Send("Slide", 0f);
        Engine.Run(0.5f);
        Assert.False(player.slideEffect.isPlaying);
        Assert.Equal(1.8f, player.cameraHolder.localPosition.y);
    }

    [Fact]
    public void PvpKillPaysOnlyTheKiller()
    {
        player.TakeDamage(5, 1, true);
        Assert.Equal(new Color(1, 0, 0, .1f), Overlay);
        player.TakeDamage(15, 1, true);
        player.TakeDamage(15, 1, true);
        Assert.False(Played("kill_player"));
        Assert.Equal(1, gm.playerMatchInfos[1].score);
        remote.TakeDamage(20, 0, true);
        Assert.True(Played("kill_player") && gm.playerMatchInfos[0].gold == 30);
        Assert.Equal(player.transform.position + Vector3.up * 1.8f, GameObject.all.Last().transform.position);
    }

    [Fact]
    public void DeathGreysTheViewAndRespawnsThreeSecondsLater()
    {
        player.TakeDamage(25, 1, true);
        Engine.Run(1 / 60f);
        Assert.Equal(new Color(.5f, .5f, .5f, .8f), Overlay);
        Vector3 at = player.transform.position;
        Assert.Contains(gm.respawnPoints, p => p.position.Equals(at));
        Send("Move", new Vector2(0, 1));
        Engine.Run(2.9f);
        Assert.Equal(at, player.transform.position);
        Engine.Run(0.2f);
        Assert.Equal((20, new Color()), (player.health.Value, Overlay));
        remote.TakeDamage(20, 0, true);
        Engine.Run(1 / 60f);
        Assert.False(remote.rc.GetComponent<Animator>().enabled);
        remote.RestoreHealthServerRPC(20);
        Engine.Run(1 / 60f);
        Assert.True(remote.rc.GetComponent<Animator>().enabled);
    }

    [Fact]
    public void UtilityItemHealsAndGivesAmmoOncePerCooldown()
    {
        player.TakeDamage(15, 1, true);
        player.utilityItems.Add(player.utilityItems[0]);
        Send("WeaponSwap4");
        Assert.True(Played("heal") && player.health.Value == 15);
        Assert.Equal(new[] { 12, 30, 8, 2 }, player.ammo.Values);
        Send("WeaponSwap4");
        Assert.True(Played("cancel") && player.health.Value == 15);
    }

    [Fact]
    public void DeployPlacesTheDeployableInFront()
    {
        Send("Deploy");
        Assert.Equal(player.transform.forward, GameObject.all.Last().transform.position);
        int count = GameObject.all.Count;
        Send("Deploy");
        Assert.Equal(count, GameObject.all.Count);
    }

    [Fact]
    public void InteractPicksUpTheItemInReach()
    {
        Send("Interact");
        Send("Interact");
        Assert.Equal(new[] { Scene.knife, Scene.shotgun, Scene.launcher }, player.weapons);
        Assert.Same(Scene.knife, player.pwc.curGun);
    }

    [Fact]
    public void WeaponSwapShowsTheWeaponOnEveryClient()
    {
        Assert.Equal("rifle model", remote.pwc.gunHolder.children.Single().name);
        Send("WeaponSwap2");
        Assert.Equal((1, "shotgun model", 1f), (player.curGlobalWeaponIndex.Value, player.pwc.gunHolder.children.Single().name, player.leftHandIK.weight));
        player.weapons[2] = null;
        Send("WeaponSwap3");
        Assert.Same(Scene.shotgun, player.pwc.curGun);
    }

    [Fact]
    public void WeaponAssetHoldsItsDefaults()
    {
        WeaponScriptableObject weapon = ScriptableObject.CreateInstance<WeaponScriptableObject>();
        Assert.Equal((5f, 15f, "p1", true), (weapon.fireRate, weapon.magazineCount, weapon.shootSoundID, weapon.isOneHanded));
    }

    [Fact]
    public void AutomaticFireKeepsToTheFireRateUntilEmpty()
    {
        Scene.rifle.curMagazineCount = 3;
        Shoot("WeaponSwap1");
        Engine.Run(0.15f);
        Assert.True(Played("p1") && Scene.rifle.curMagazineCount == 1 && remote.health.Value < 20);
        Engine.Run(1);
        Assert.Equal(0, Scene.rifle.curMagazineCount);
    }

    [Fact]
    public void ShotgunWindsUpAndFiresItsPelletsOncePerPress()
    {
        Shoot("WeaponSwap2");
        Engine.Run(0.1f);
        Assert.Equal(15, Scene.shotgun.curMagazineCount);
        Engine.Run(1.5f);
        Assert.Equal((14, 8), (Scene.shotgun.curMagazineCount, remote.health.Value));
        Send("Fire", 0f);
        Send("Fire");
        Engine.Run(0.3f);
        Assert.Equal(13, Scene.shotgun.curMagazineCount);
    }

    [Fact]
    public void ShotsSpreadToTheMaxAndKickThenSettle()
    {
        Scene.rifle.fireRate = 1000;
        Shoot("WeaponSwap1");
        Engine.Run(0.1f);
        Transform gun = player.pwc.gunHolder.children[0];
        Assert.Equal(Scene.rifle.maxSpread, player.pwc.spread);
        Assert.True(gun.localPosition.z < 0 && player.cameraHolder.forward.y > 0);
        Send("Fire", 0f);
        Engine.Run(2);
        Assert.Equal((1, Vector3.zero), (player.pwc.spread, gun.localPosition));
        Assert.Empty(player.cameraForces);
    }

    [Fact]
    public void ScopeNarrowsViewAndSlowsLookOnScopedWeaponsOnly()
    {
        Send("Scope");
        Engine.Run(0.5f);
        Assert.Equal(60, player.cam.fieldOfView);
        Send("Look", new Vector2(1, 0));
        Engine.Run(0.1f);
        Assert.Equal(Math.Sin(30 * 60 / 110.0 * Math.PI / 180), player.transform.forward.x, 2);
        Send("Scope", 0f);
        Send("WeaponSwap2");
        Send("Scope");
        Assert.NotEqual(PlayerWeaponController.GunState.Scoped, player.pwc.gunState);
    }

    [Fact]
    public void ReloadTakesOnlyTheAmmoThereIs()
    {
        Scene.rifle.curMagazineCount = 20;
        Send("Reload");
        Assert.Equal(20, Scene.rifle.curMagazineCount);
        player.ammo[WeaponScriptableObject.WeaponType.Rifle] = 14;
        Send("Reload");
        Assert.Equal((30f, 4), (Scene.rifle.curMagazineCount, player.ammo[WeaponScriptableObject.WeaponType.Rifle]));
    }

    [Fact]
    public void MeleeHitsOnlyWithinRangeAndUsesNoRounds()
    {
        Send("Interact");
        Send("Fire");
        Engine.Run(0.3f);
        remote.transform.position = new Vector3(0, 0, 1.5f);
        Send("Fire", 0f);
        Send("Fire");
        Engine.Run(0.1f);
        Assert.Equal((10, 15), (remote.health.Value, Scene.knife.curMagazineCount));
    }

    [Fact]
    public void LauncherFiresAProjectileThatHitsTheFirstTarget()
    {
        Shoot("WeaponSwap3");
        Engine.Run(0.5f);
        Assert.Equal(10, remote.health.Value);
    }
}
