/*
 * Tests a scripted player scene. The constructor sends all console output to one StringWriter and
 * calls Build. Each test then feeds ';'-separated commands to Scene.Play through Shows and checks
 * the text printed since that call, along with fields on the local and remote players. xUnit makes
 * a new instance for every test, so each test starts with an empty writer and a freshly built
 * scene.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Scene;

public class PlayerTests
{
    /// <summary>
    /// Console.SetOut points here, so anything the scene writes to the console lands beside the
    /// returned Play strings.
    /// </summary>
    StringWriter output = new StringWriter();

    public PlayerTests()
    {
        Console.SetOut(output);
        Build();
    }
    //plays ;-separated lines, checks what was printed
    string Shows(string lines, params string[] parts)
    {
        // Records the length before playing, so the asserts only see output from this call and not
        // from earlier steps.
        int start = output.ToString().Length;
        foreach (string line in lines.Split(';'))
            output.WriteLine(Scene.Play(line));
        string printed = output.ToString().Substring(start);
        foreach (string part in parts)
            Assert.Contains(part, printed);
        // Returns the new text so callers can also check what is absent or count how often
        // something appears.
        return printed;
    }

    [Fact]
    public void SpawnReadiesOnlyTheLocalPlayer()
    {
        Assert.Same(local.cameraHolder, local.thirdPersonParent.parent);
        Assert.False(local.thirdPersonParent.GetComponentInChildren<Collider>().enabled || remote.cam.enabled);
    }

    [Fact]
    public void LookTurnsAndClampsPitch()
    {
        // A 1-unit look turns the view 30 degrees: sin 30 is 0.50 and cos 30 is 0.87.
        Shows("Look 1 0;wait 0.1", "view (0.50, 0.00, 0.87)");
        // A large downward look stops at straight down instead of passing it.
        Shows("Look 0 -10;wait 1", "view (0.00, -1.00, 0.00)");
    }

    [Fact]
    public void MoveWalksAndHalvesWhileShooting()
    {
        Shows("Move 0 1;wait 1", "(0.00, 0.00, 5.50)");
        Assert.Equal(1, local.thirdPersonParent.GetComponent<Animator>().GetFloat("Y"));
        local.pwc.gunState = 0;
        // After gunState is set to 0, the next second adds 3.00 to z, against 5.50 in the first
        // second.
        Shows("wait 1", "(0.00, 0.00, 8.50)");
    }

    [Fact]
    public void SprintDrainsStaminaAndWidensViewThenRefills()
    {
        Shows("Move 0 1;Sprint;wait 1", "Sprinting stamina 4.0", "fov 140");
        // Stamina climbs from 4.0 back to 5.0 within 1.6 seconds once sprint is released.
        Shows("Sprint 0;wait 1.6", "Walking stamina 5.0");
    }

    [Fact]
    public void JumpPaysStaminaOrCancelsWhenTired()
    {
        Shows("wait 0.1;Jump;wait 0.1", "(0.00, 0.94, 0.00)", "stamina 4.0");
        // The 2-second wait refills stamina first, so the cancel sound comes from the 5-second
        // sprint.
        Shows("wait 2;Move 0 1;Sprint;wait 5;Jump", "sound: cancel");
    }

    [Fact]
    public void DashRushesUntilJumpEndsIt()
    {
        Shows("Move 1 0;wait 0.5;Dash;wait 0.1", "sound: dash_whoosh", "(4.49, 0.00, 0.00)", "Dashing stamina 3.0");
        Shows("Jump;wait 0.1", "InAir");
    }

    [Fact]
    public void SlideFromSprintElseCrouchWalk()
    {
        Shows("Slide;Move 0 1;wait 1", "(0.00, 0.00, 2.75)", "Crouched");
        Assert.Equal(1, local.cameraHolder.localPosition.y);
        Shows("Slide 0;Sprint;wait 1;Slide;wait 0.1", "effect: slide", "Sliding");
        Shows("Slide 0;wait 0.5");
        Assert.False(local.slideEffect.isPlaying || local.cameraHolder.localPosition.y < 1.8f);
    }

    [Fact]
    public void PvpKillPaysOnlyTheKiller()
    {
        Shows("hit 5", "health 15", "RGBA(1.0, 0.0, 0.0, 0.1)");
        Assert.DoesNotContain("kill_player", Shows("hit 15;hit 15", "gold 10/20 score 0/1"));
        // This call runs outside Shows, so the kill's output is only caught by the next Shows or
        // by the full-output check below.
        remote.TakeDamage(20, 0, true);
        Shows("wait 0", "gold 30/20 score 1/1");
        // Searches the whole output rather than one Shows slice, because the sound and effect
        // follow the direct TakeDamage call.
        Assert.Contains("sound: kill_player\neffect: gold", output.ToString());
        Assert.Equal(Vector3.up * 1.8f, GameObject.all.Last().transform.position);
    }

    [Fact]
    public void DeathGreysTheViewAndRespawnsThreeSecondsLater()
    {
        Shows("hit 20;Move 0 1;wait 0.2", "RGBA(0.5, 0.5, 0.5, 0.8)");
        Assert.Contains(gameManager.respawnPoints, p => p.position.Equals(local.transform.position));
        // The expected text is built from the respawn position, which must still hold 2.9 seconds
        // after death.
        Shows("wait 2.7", local.transform.position + " view");
        Shows("wait 0.2", "health 20", "RGBA(0.0, 0.0, 0.0, 0.0)");
        remote.TakeDamage(20, 0, true);
        Shows("wait 0.02", "ragdoll True");
        remote.RestoreHealthServerRPC(20);
        Shows("wait 0.02", "ragdoll False");
    }

    [Fact]
    public void UtilityItemHealsAndGivesAmmoOncePerCooldown()
    {
        // Duplicates the first item so that a second one exists when WeaponSwap4 is repeated.
        local.utilityItems.Add(local.utilityItems[0]);
        Shows("hit 15;WeaponSwap4", "sound: heal", "health 15", "ammo 12/30/8/2");
        Shows("WeaponSwap4", "sound: cancel");
    }

    [Fact]
    public void DeployPlacesTheDeployableInFront()
    {
        Shows("Deploy;Deploy");
        Assert.Equal(Vector3.forward, GameObject.all.Single(g => g.name == "mine" && g.activeSelf).transform.position);
    }

    [Fact]
    public void InteractPicksUpTheItemInReach()
    {
        Assert.DoesNotContain("knife", Shows("Interact"));
        // Looking down brings the item into reach. Interact then changes the weapons to knife,
        // shotgun and launcher.
        Shows("Look 0 -1.5;wait 0.1;Look 0 0;Interact;Interact", "weapon knife");
        Assert.Equal(new[] { knife, shotgun, launcher }, local.weapons);
    }

    [Fact]
    public void WeaponSwapShowsTheWeaponOnEveryClient()
    {
        Assert.Equal("rifle model", remote.pwc.gunHolder.children.Single().name);
        // With slot 3 empty, WeaponSwap3 then WeaponSwap2 must end on the shotgun, global index 1.
        local.weapons[2] = null;
        Shows("WeaponSwap3;WeaponSwap2", "weapon shotgun");
        Assert.True(local.curGlobalWeaponIndex.Value == 1 && local.leftHandIK.weight == 1);
        Assert.Equal("shotgun model", local.pwc.gunHolder.children.Single().name);
    }

    [Fact]
    public void WeaponAssetHoldsItsDefaults()
    {
        Assert.Equal(15, ScriptableObject.CreateInstance<WeaponScriptableObject>().magazineCount);
    }

    [Fact]
    public void AutomaticFireKeepsToTheFireRateUntilEmpty()
    {
        Shows("Fire;wait 0.15", "sound: p1", "mag 28");
        Assert.True(remote.health.Value < 20);
        rifle.curMagazineCount = 1;
        // Splitting on the shot sound and skipping the first piece counts shots: exactly one fires
        // with a single round left.
        Assert.Single(Shows("wait 1", "mag 0").Split("sound: p1").Skip(1));
    }

    [Fact]
    public void ShotgunWindsUpAndFiresItsPelletsOncePerPress()
    {
        Shows("WeaponSwap2;Fire;wait 0.1", "mag 15");
        Shows("wait 1.5", "Shooting mag 14", "remote health 8");
        Shows("Fire 0;Fire;wait 0.3", "mag 13");
    }

    [Fact]
    public void ShotsSpreadToTheMaxAndKickThenSettle()
    {
        // The high fire rate lets six rounds, 30 down to 24, go out in 0.1 seconds, which is
        // enough to reach the 7.0 spread.
        rifle.fireRate = 1000;
        Shows("Fire;wait 0.1", "mag 24 spread 7.0");
        Transform gun = local.pwc.gunHolder.children[0];
        Assert.True(gun.localPosition.z < 0 && local.cameraHolder.forward.y > 0);
        Shows("Fire 0;wait 2", "Idle mag 24 spread 1.0");
        Assert.True(gun.localPosition.z == 0 && local.cameraForces.Count == 0);
    }

    [Fact]
    public void ScopeNarrowsViewAndSlowsLookOnScopedWeaponsOnly()
    {
        Shows("Scope;wait 0.5", "fov 60 weapon rifle Scoped");
        // Scoped, the same look only turns about 16 degrees (sin 0.28) instead of 30.
        Shows("Look 1 0;wait 0.1", "view (0.28, 0.00, 0.96)");
        Shows("Scope 0;WeaponSwap2;Scope", "shotgun Idle");
    }

    [Fact]
    public void ReloadTakesOnlyTheAmmoThereIs()
    {
        rifle.curMagazineCount = 20;
        Shows("Reload", "mag 20");
        // The reload fills 20 rounds to 30, so the rifle's reserve falls from 30 to 20.
        Shows("wait 0.1;WeaponSwap4;Reload", "mag 30 spread 1.0 ammo 12/20/8/2");
    }

    [Fact]
    public void MeleeHitsOnlyWithinRangeAndUsesNoRounds()
    {
        Shows("Look 0 -1.5;wait 0.1;Look 0 0;Interact;Fire;wait 0.3", "remote health 20");
        // Moves the target into melee reach, after the first swing from the start position left
        // its health at 20.
        remote.transform.position = new Vector3(0, 0, 1.5f);
        Shows("Fire 0;Fire;wait 0.1", "knife Shooting mag 15", "remote health 10");
    }

    [Fact]
    public void LauncherFiresAProjectileThatHitsTheFirstTarget()
    {
        Shows("WeaponSwap3;Fire;wait 0.5", "remote health 10");
    }
}
