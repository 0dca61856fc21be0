/*
 * Plays whole levels and checks how a battle starts and ends. It checks each listed level's
 * ammunition, the enemy kinds its waves spawn and the numEnemy0 weight they add up to. It checks
 * that killing every enemy wins and moves to the next level, and that running the shield down
 * loses. Each test starts through Play.Level, which opens the menu and presses Continue with that
 * level saved. It then advances the static engine with wait commands or Engine.Frame and reads
 * SpawEnemy's static counters and the canvas.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests
{
    // Each level's ammunition (missiles, mortars, bullets) and the enemies its waves bring.
    [Theory]
    [InlineData(1, 8, 5, "zipCar1:3 apache:2")]
    [InlineData(2, 8, 5, "zipCar1:3 zipCar2:1 tu95:1")]
    [InlineData(5, 8, 10, "aircraft:5 zipCar1:3")]
    [InlineData(12, 6, 8, "tu95:8 apache:4 tank:4")]
    [InlineData(19, 6, 10, "apache:4 tank:6 zipCar1:4 zipCar2:4")]
    public void ALevelStartsWithItsAmmunitionAndSpawnsItsWaves(int level, int missiles, int mortars, string waves)
    {
        // These are the weights each enemy kind adds to numEnemy0; the test expects their sum over
        // what spawned, so level 1's zipCar1:3 apache:2 gives 3 x 10 + 2 x 15 = 60.
        var weights = new Dictionary<string, int> { ["zipCar1"] = 10, ["zipCar2"] = 5, ["tank"] = 10, ["apache"] = 15, ["aircraft"] = 20, ["tu95"] = 20 };
        using var play = Play.Level(level);
        Assert.Equal("Level " + level, Play.Text("Level"));
        // Expects the missiles and mortars from the table and 400 bullets at every listed level.
        Assert.Equal((missiles, mortars, 400), (SpawEnemy.numMissile, SpawEnemy.numMortar, SpawEnemy.numBullet));
        var seen = new HashSet<GameObject>();
        // The set keeps every enemy met in the 500 frames, even ones destroyed later, and counts
        // each one once.
        for (int frame = 0; frame < 500; frame++)
        {
            // Soldiers are left out because they come from the cars, not the waves, and the weight
            // lookup below has no entry for them.
            seen.UnionWith(GameObject.FindGameObjectsWithTag("Enemy").Concat(GameObject.FindGameObjectsWithTag("Plane")).Where(e => e.name != "solider(Clone)"));
            Engine.Frame();
        }
        // Counts each kind by its name without the (Clone) suffix; for example, level 1 expects
        // three zipCar1 and two apache.
        string spawned = string.Join(" ", seen.GroupBy(e => e.name.Replace("(Clone)", "")).Select(g => g.Key + ":" + g.Count()));
        Assert.Equal(waves, spawned);
        Assert.Equal(seen.Sum(e => weights[e.name.Replace("(Clone)", "")]), SpawEnemy.numEnemy0);
        // Ground enemies (tag Enemy) must sit at y 0 to three decimals, and planes at 14 or
        // higher.
        foreach (GameObject enemy in seen.Where(e => e.tag == "Enemy"))
            Assert.Equal(0, enemy.transform.position.y, 3);
        Assert.All(seen.Where(e => e.tag == "Plane"), plane => Assert.True(plane.transform.position.y >= 14));
    }

    [Fact]
    public void KillingTheLastEnemyWinsAndNextLevelStartsTheLevelAfter()
    {
        using var play = Play.Level(1);
        // The 3 s wait lets both of level 1's apaches arrive, so the loop reaches every enemy of
        // the level.
        play.Do("wait 3");
        foreach (GameObject enemy in Play.Enemies("zipCar1").Concat(Play.Enemies("apache")))
        {
            Assert.False(Play.Shown("GroupGameWin"));
            // Damage of 20 kills each of these in one hit. The enemy bar's width must follow
            // numEnemy / numEnemy0, cast to float so the division is not an integer one.
            enemy.SendMessage("ApplyDamage", 20, SendMessageOptions.RequireReceiver);
            Assert.Equal((float)SpawEnemy.numEnemy / SpawEnemy.numEnemy0, Play.Canvas("Enemy/Image").localScale.x);
        }
        // Once numEnemy reaches 0, the win group must appear between 3.9 s and 4.1 s later.
        Assert.Equal(0, SpawEnemy.numEnemy);
        play.Do("wait 3.9");
        Assert.False(Play.Shown("GroupGameWin"));
        play.Do("wait 0.2");
        Assert.True(Play.Shown("GroupGameWin"));
        // Winning removes the touch-controls object and asks for an interstitial: load, show, then
        // load the next.
        Assert.Null(GameObject.Find("CONTROLFREAK"));
        Assert.EndsWith("ad: loadAd()\nad: showAd()\nad: loadAd()\n", play.Output.Replace("\r", ""));

        // nextLevel saves levelcurrent=2 and starts level 2, whose numEnemy0 is 3 x 10 + 5 + 20 =
        // 55 by its waves' weights.
        play.Do("click nextLevel", "wait 0.1");
        Assert.Equal("levelcurrent=2", File.ReadAllText(play.prefs).Trim());
        Assert.Equal("Level 2", Play.Text("Level"));
        Assert.False(Play.Shown("GroupGameWin"));
        play.Do("wait 2");
        Assert.Equal(3, Play.Enemies("zipCar1").Length);
        Assert.Equal(55, SpawEnemy.numEnemy0);
    }

    [Fact]
    public void HitsLowerTheShieldShakeTheCameraAndEndTheGame()
    {
        using var play = Play.Level(1);
        var player = GameObject.FindWithTag("Player").GetComponent<EnemyDamage>();
        Vector3 camera = player.cam.localPosition;
        // In these numbers the shield bar reads 1 - damage / 1000: 30 gives 0.97, 130 in all gives
        // 0.87, and anything past 1000 stays at 0.
        player.damage(30);
        Assert.Equal(0.97f, Play.Canvas("Shield/HP").localScale.x, 3);
        // A hit of 30 leaves the camera where it was, while a hit of 100 shakes it for less than
        // 0.12 s.
        play.Do("wait 0.02");
        Assert.Equal(camera, player.cam.localPosition);
        player.damage(100);
        Assert.Equal(0.87f, Play.Canvas("Shield/HP").localScale.x, 3);
        play.Do("wait 0.02");
        Assert.NotEqual(camera, player.cam.localPosition);
        play.Do("wait 0.1");
        Assert.Equal(camera, player.cam.localPosition);

        player.damage(900);
        Assert.Equal(0, Play.Canvas("Shield/HP").localScale.x);
        // After death, six explosions must be out at 1.9 s and the game-over group must appear by
        // 2.1 s.
        play.Do("wait 1.9");
        Assert.Equal(6, Play.Clones("explosion").Length);
        Assert.False(Play.Shown("GroupGameOver"));
        play.Do("wait 0.2");
        Assert.True(Play.Shown("GroupGameOver"));
        Assert.Null(GameObject.Find("CONTROLFREAK"));
        Assert.EndsWith("ad: loadAd()\nad: showAd()\nad: loadAd()\n", play.Output.Replace("\r", ""));
        // Damage after death must not push the bar below 0.
        player.damage(10);
        Assert.Equal(0, Play.Canvas("Shield/HP").localScale.x);
    }
}
