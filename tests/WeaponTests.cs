/*
 * Fires the player's minigun and missiles through Play commands and checks the ammunition counters
 * and the bullet HUD. It checks that shots damage enemies but never the player. It also checks
 * missile lock-on and chase, the six-second life of a missile with no target, and the blast around
 * a missile's hit.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class WeaponTests
{
    static float Shield() { return Play.Canvas("Shield/HP").localScale.x; }

    [Fact]
    public void MinigunFiresAtItsRateWhileBulletsLastAndHitsEnemiesNeverThePlayer()
    {
        using var play = Play.Level(1);
        play.Until(() => Play.Enemies("zipCar1").Length == 3, 2);
        // One second of fire is expected to spend 8 to 10 bullets, and the HUD shows what is left
        // out of 400, such as "391/400".
        play.Do("fire 1");
        Assert.InRange(400 - SpawEnemy.numBullet, 8, 10);
        Assert.Equal(SpawEnemy.numBullet + "/400", Play.Text("Bullet"));

        play.Until(() => Play.Enemies("apache").Length == 2, 3);
        ApacheAI apache = Play.Enemies("apache")[0].GetComponent<ApacheAI>();
        var hp = new List<int>();
        // Fires in steps of 0.02 s, up to 750 of them (15 s), and stops once the apache is
        // destroyed. Because hp is noted only when it changes, 20, 15, 10, 5 means 5 per hit and
        // death on the fourth hit.
        for (int i = 0; i < 750 && apache; i++)
        {
            if (hp.LastOrDefault() != apache.hp) hp.Add(apache.hp);
            play.Do("fire 0.02");
        }
        Assert.Equal(new[] { 20, 15, 10, 5 }, hp);
        Assert.False(apache);
        // By then the zipCars must be dead too, and the player's own bullets must have left the
        // shield full.
        Assert.Empty(Play.Enemies("zipCar1"));
        Assert.Equal(1, Shield());

        // With no bullets, firing must add no bullet clones, with those already in flight left
        // out, and the counter must stay 0.
        SpawEnemy.numBullet = 0;
        var flying = Play.Clones("bullet");
        play.Do("fire 1");
        Assert.Equal(0, SpawEnemy.numBullet);
        Assert.Empty(Play.Clones("bullet").Except(flying));
    }

    [Fact]
    public void MissileLocksOnAPlaneChasesItAndDestroysIt()
    {
        using var play = Play.Level(1);
        play.Until(() => Play.Enemies("apache").Length == 2, 4);
        // Only the two apaches stay, so the missile has planes to lock on to.
        play.Alone(Play.Enemies("apache"));
        play.Do("missile", "wait 0.1");
        MissileScript missile = Play.Clones("missile").Single().GetComponent<MissileScript>();
        Assert.Equal(1, SpawEnemy.numMissileActive);
        // The private target field stays null until the missile locks on.
        var target = typeof(MissileScript).GetField("target", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        play.Until(() => target.GetValue(missile) as GameObject, 3);
        var locked = (GameObject)target.GetValue(missile);
        // Once locked, the missile must fly faster than 1500.
        Assert.True(missile.Speed > 1500);
        play.Until(() => !locked, 4);
        // 45 is level 1's 60 less the apache's weight of 15.
        Assert.Equal(45, SpawEnemy.numEnemy);
        play.Do("wait 0.02");
        // One frame after the kill, the missile must be gone and numMissileActive back to 0.
        Assert.Empty(Play.Clones("missile"));
        Assert.Equal(0, SpawEnemy.numMissileActive);
    }

    [Fact]
    public void MissileWithNothingToLockOnFliesStraightAndIsGoneAfterSixSeconds()
    {
        using var play = Play.Level(1);
        play.Alone();
        play.Do("missile", "wait 0.1");
        Transform missile = Play.Clones("missile").Single().transform;
        Vector3 heading = missile.forward;
        // The heading must not change, and the missile must outlive 5.9 s after launch but be gone
        // by 6.1 s.
        play.Do("wait 5.8");
        Assert.Equal(heading, missile.forward);
        Assert.Equal(1, SpawEnemy.numMissileActive);
        play.Do("wait 0.2");
        Assert.Empty(Play.Clones("missile"));
        Assert.Equal(0, SpawEnemy.numMissileActive);
    }

    [Fact]
    public void MissileBlastKillsTheSoldiersAroundAndThrowsThem()
    {
        using var play = Play.Level(1);
        play.Alone();
        // Places three soldiers around (0, 0, 30), the farthest about 4.2 units from it.
        foreach (var at in new[] { new Vector3(0, 0, 30), new Vector3(3, 0, 33), new Vector3(-3, 0, 32) })
            Object.Instantiate(Game.Prefab("solider"), at, Quaternion.identity);
        int numEnemy = SpawEnemy.numEnemy;
        // One frame runs first so the soldiers exist before the missile is fired.
        play.Do("wait 0.02", "missile");
        play.Until(() => Play.Enemies("solider").Length == 0, 3);
        Assert.Equal(numEnemy - 3, SpawEnemy.numEnemy);
        GameObject[] dead = Play.Clones("solider_dead");
        Assert.Equal(3, dead.Length);
        // Exactly two of the three bodies must be thrown, with their pelvis rigidbodies moving
        // faster than 1.
        Assert.Equal(2, dead.Count(d => d.transform.Find("Bip01").Find("Bip01 Pelvis").GetComponent<Rigidbody>().velocity.magnitude > 1));
    }
}
