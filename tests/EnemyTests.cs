/*
 * Puts each enemy kind alone on the field and follows its AI: the states it passes through, read
 * by reflection from its state field, how it moves and aims, how many shots it fires, and what its
 * death takes off numEnemy and leaves behind. Play.Alone stops the spawner and removes every other
 * enemy. Watch runs frames and notes each change of state, while Shots and Fired gather the
 * bullets an enemy owns. Dies kills the enemy with 20 damage and checks the aftermath one frame
 * later.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class EnemyTests
{
    /// <summary>
    /// Reads a field by name, public or not, through reflection; a wrong name makes GetField return
    /// null, and the test fails with a NullReferenceException.
    /// </summary>
    static object Field(object script, string name) { return script.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(script); }
    /// <summary>
    /// Gives the enemy's AI state as a string, such as "GotoNear", read from the state field of its
    /// MonoBehaviour.
    /// </summary>
    static string State(GameObject enemy) { return Field(enemy.GetComponent<MonoBehaviour>(), "state").ToString(); }
    /// <summary>
    /// Gives the shield left as the scale of the HP bar, which is 1 when full.
    /// </summary>
    static float Shield() { return Play.Canvas("Shield/HP").localScale.x; }

    // Runs frames for that long (or until the first shot), and gives the shots of that prefab that the owner fired.
    static HashSet<GameObject> Shots(string prefab, GameObject owner, float seconds, bool untilFirst = false)
    {
        var shots = new HashSet<GameObject>();
        // Each pass is one frame, counted as 0.02 s. With untilFirst, the loop ends on the first
        // frame that finds a shot, so the aim can be checked while the burst is still going.
        for (float t = 0; t < seconds && !(untilFirst && shots.Count > 0); t += 0.02f)
        {
            Engine.Frame();
            // The union over frames keeps shots that are already gone and counts each bullet only
            // once.
            shots.UnionWith(Fired(prefab, owner));
        }
        return shots;
    }

    /// <summary>
    /// Keeps only shots whose PlayerDamage.Owner is this enemy, so fire from other enemies never
    /// counts.
    /// </summary>
    static IEnumerable<GameObject> Fired(string prefab, GameObject owner) { return Play.Clones(prefab).Where(b => b.GetComponent<PlayerDamage>().Owner == owner); }

    // Runs frames until the condition holds, noting each state the enemy goes through.
    static List<string> Watch(Play play, GameObject enemy, System.Func<bool> condition, float seconds)
    {
        // The list starts with the state before any frame and adds a state only when it changes,
        // giving the order of states without repeats.
        var states = new List<string> { State(enemy) };
        play.Until(() =>
        {
            if (State(enemy) != states.Last()) states.Add(State(enemy));
            return condition();
        }, seconds);
        return states;
    }

    static void Dies(GameObject enemy, int weight, string remains)
    {
        int before = SpawEnemy.numEnemy;
        int remainsBefore = Play.Clones(remains).Length;
        // Damage of 20 must kill in one hit. One frame later the enemy must be destroyed, numEnemy
        // must be down by the weight passed here and one more remains clone must exist. For cars,
        // this weight is smaller than their wave weight in BattleTests.
        enemy.SendMessage("ApplyDamage", 20, SendMessageOptions.RequireReceiver);
        Engine.Frame();
        Assert.False(enemy);
        Assert.Equal(before - weight, SpawEnemy.numEnemy);
        Assert.Equal(remainsBefore + 1, Play.Clones(remains).Length);
    }

    [Fact]
    public void ZipCarDropsItsSoldiersThenFiresBurstsAndDiesInOneHit()
    {
        using var play = Play.Level(1);
        // After 1.1 s, the first zipCar1 of level 1 is expected to be on the field.
        play.Do("wait 1.1");
        GameObject zip = Play.Enemies("zipCar1")[0];
        play.Alone(zip);
        Vector3 start = zip.transform.position;
        // Runs until the car has dropped every soldier, for up to 40 s, expecting it to approach,
        // drive to its target and attack, covering more than 10 units.
        var states = Watch(play, zip, () => (int)Field(zip.GetComponent<AIZipCar>(), "numSolider") == 0, 40);
        Assert.Equal(new[] { "GotoNear", "GotoTarget", "Attack" }, states);
        Assert.True(Vector3.Distance(start, zip.transform.position) > 10);
        Assert.True(Play.Enemies("solider").Length >= 5);
        Transform player = GameObject.FindWithTag("Player").transform, gun = zip.GetComponent<AIZipCar>().gun.transform;
        // Moving the player off the origin makes the aim check below measure the gun turning to a
        // new position.
        player.position = new Vector3(10, 0, 0);
        play.Do("wait 0.1");
        Assert.Equal("Start", State(Play.Enemies("solider").Last()));
        // Stops at the first bullet and expects the gun within 1 degree of a point 1.5 above the
        // player. The rest of the burst over 1.5 s must bring the total to 8 bullets.
        var burst = Shots("bullet", zip, 30, true);
        Assert.NotEmpty(burst);
        Assert.True(Vector3.Angle(gun.forward, player.position + new Vector3(0, 1.5f, 0) - gun.position) < 1);
        burst.UnionWith(Shots("bullet", zip, 1.5f));
        Assert.Equal(8, burst.Count);
        // A zipCar1 kill takes 5 off numEnemy and leaves an explosion.
        Dies(zip, 5, "explosion");
    }

    // Start must end wherever the enemy comes in, even beside the player, and the enemy sets off facing its point.
    [Theory]
    [InlineData("tank", 0, 0, 30)]
    [InlineData("zipCar1", 3, 0, 0)]
    [InlineData("zipCar2", 0, 0, 3)]
    [InlineData("apache", 40, 14, 100)]
    [InlineData("aircraft", 40, 30, 120)]
    public async Task EnemySetsOffTowardItsPointWhereverItComesIn(string prefab, float x, float y, float z)
    {
        using var play = Play.Level(1);
        play.Alone();
        // Places each kind where it might enter, including zipCar1 right beside the player at the
        // origin.
        var enemy = (GameObject)Object.Instantiate(Game.Prefab(prefab), new Vector3(x, y, z), Quaternion.identity);
        // The first frame runs on another task so that a Start that never ends fails after 10 s
        // instead of hanging the run. WhenAny returns whichever task ends first.
        Task frame = Task.Run(() => play.Do("wait 0.02"));
        Assert.Same(frame, await Task.WhenAny(frame, Task.Delay(10000)));
        Vector3 toPoint = (Vector3)Field(enemy.GetComponent<MonoBehaviour>(), "targetPos") - enemy.transform.position, forward = enemy.transform.forward;
        // Heights are zeroed so only the horizontal heading is compared with the way to targetPos,
        // within 1 degree.
        toPoint.y = forward.y = 0;
        Assert.True(Vector3.Angle(forward, toPoint) < 1);
    }

    [Fact]
    public void CarDropsItsSoldiersAndStopsItsEngine()
    {
        using var play = Play.Level(3);
        play.Do("wait 1");
        GameObject[] cars = Play.Enemies("zipCar2");
        // Keeps two zipCar2 from level 3. The second is killed once it has three soldiers left to
        // drop, and the first is watched until it has none.
        play.Alone(cars[0], cars[1]);
        AICar car = cars[0].GetComponent<AICar>(), other = cars[1].GetComponent<AICar>();
        bool killed = false;
        var states = Watch(play, cars[0], () =>
        {
            if (!killed && (int)Field(other, "numSolider") == 3)
            {
                Dies(cars[1], 3, "explosion");
                killed = true;
            }
            return killed && !(bool)Field(car, "haveSolider");
        }, 40);
        // After dropping its soldiers, the first car must not reach Attack, its AudioSource must
        // stop and it must stand still for a second.
        Assert.Equal(new[] { "GotoNear", "GotoTarget" }, states);
        Assert.False(car.GetComponent<AudioSource>().isPlaying);
        Vector3 stop = car.transform.position;
        play.Do("wait 1");
        Assert.Equal(stop, car.transform.position);
    }

    [Fact]
    public void SoldierRunsInShootsAndThrowsAGrenadeWhenClose()
    {
        using var play = Play.Level(1);
        play.Alone();
        // Spawned 40 units ahead with no other enemy, the soldier's states must begin Run,
        // GotoTargetRandom, and it must be in a shooting state when the shield first drops.
        var soldier = (GameObject)Object.Instantiate(Game.Prefab("solider"), new Vector3(3, 0, 40), Quaternion.identity);
        play.Do("wait 0.02");
        var states = Watch(play, soldier, () => Shield() < 1, 60);
        Assert.Equal(new[] { "Run", "GotoTargetRandom" }, states.Take(2));
        Assert.Contains(states.Last(), new[] { "Attack", "Crouch_Shoot", "Shoot_mp5" });
        // One hit takes 0.002 off the bar, which is 2 points on the 1000 implied by damage(30)
        // giving 0.97.
        Assert.Equal(0.998f, Shield(), 4);
        Dies(soldier, 1, "solider_dead");

        // A second soldier starts 7 units out and must throw a grenade from within 6 units of the
        // origin.
        soldier = (GameObject)Object.Instantiate(Game.Prefab("solider"), new Vector3(2, 0, 7), Quaternion.identity);
        Watch(play, soldier, () => Play.Clones("grenade").Length > 0, 300);
        Assert.Equal("ThrowGrenade", State(soldier));
        Assert.True(Vector3.Distance(soldier.transform.position, Vector3.zero) < 6);
    }

    [Fact]
    public void TankFlanksTurnsItsTurretAndFires()
    {
        using var play = Play.Level(3);
        play.Do("wait 1");
        GameObject tank = Play.Enemies("tank")[0];
        play.Alone(tank);
        var shells = new HashSet<GameObject>();
        // Collects the tank's shells every frame; watching stops once it has fired and gone back
        // to GotoTarget.
        var states = Watch(play, tank, () =>
        {
            shells.UnionWith(Fired("shell", tank));
            return shells.Count > 0 && State(tank) == "GotoTarget";
        }, 60);
        Assert.Equal(new[] { "GotoNear", "GotoTarget", "Attack", "GotoTarget" }, states);
        AITank ai = tank.GetComponent<AITank>();
        // This is the flattened direction to the player at the origin, used to check that the
        // turret points within 10 degrees of it.
        Vector3 toPlayer = -tank.transform.position;
        toPlayer.y = 0;
        Assert.True(Vector3.Angle(ai.turret.transform.forward, toPlayer) < 10);
        Assert.True(ai.GetComponent<AudioSource>().isPlaying);

        // A tank kill takes 10 off numEnemy and leaves tank_dead, whose body and turret must be
        // above 1 and 3 within 0.2 s.
        Dies(tank, 10, "tank_dead");
        play.Do("wait 0.2");
        Transform wreck = Play.Clones("tank_dead")[0].transform;
        Assert.True(wreck.Find("Car_Body").position.y > 1 && wreck.Find("Turret").position.y > 3);
    }

    [Fact]
    public void ApacheCirclesInFiresEightShotsAtThePlayerAndFliesOn()
    {
        using var play = Play.Level(1);
        play.Do("wait 3");
        GameObject apache = Play.Enemies("apache")[0];
        play.Alone(apache);
        ApacheAI ai = apache.GetComponent<ApacheAI>();
        // The main rotor's rotation must change within one frame.
        Quaternion rotor = ai.mainRotor.localRotation;
        play.Do("wait 0.02");
        Assert.NotEqual(rotor, ai.mainRotor.localRotation);
        var shots = new HashSet<GameObject>();
        bool banked = false;
        float shield = 0;
        var states = Watch(play, apache, () =>
        {
            // The shield is sampled each frame until the first shot, which gives the value to
            // compare with half a second after the attack.
            if (shots.Count == 0) shield = Shield();
            shots.UnionWith(Fired("bullet", apache));
            // Any nonzero roll of the model during the run counts as banking.
            banked |= ai.model.localEulerAngles.z != 0;
            return shots.Count > 0 && State(apache) == "GotoTarget";
        }, 60);
        Assert.True(banked);
        Assert.Equal(new[] { "GotoTarget", "Attack", "GotoTarget" }, states);
        Assert.Equal(8, shots.Count);
        // After the attack, the next point must lie 80 from the origin, to one decimal.
        Assert.Equal(80, ((Vector3)Field(ai, "targetPos")).magnitude, 1);
        play.Do("wait 0.5");
        Assert.True(Shield() < shield);
        // The apache keeps its 20 hp, and 10 damage must leave it alive before Dies finishes it,
        // taking 15 off numEnemy.
        Assert.Equal(20, ai.hp);

        apache.SendMessage("ApplyDamage", 10, SendMessageOptions.RequireReceiver);
        play.Do("wait 0.02");
        Assert.True(apache);
        Dies(apache, 15, "explosion");
    }

    [Fact]
    public void FighterPlaneFliesCircuitsAndMakesAnAttackRunWithGunAndBombs()
    {
        using var play = Play.Level(5);
        // Level 5 sends aircraft; the test waits up to 2 s for the first one.
        play.Until(() => Play.Enemies("aircraft").Length > 0, 2);
        GameObject plane = Play.Enemies("aircraft")[0];
        play.Alone(plane);
        AIFighterPlane ai = plane.GetComponent<AIFighterPlane>();
        var shots = new HashSet<GameObject>();
        var bombs = new HashSet<GameObject>();
        bool banked = false;
        float shield = 0, distance = 0;
        play.Until(() =>
        {
            if (shots.Count == 0) shield = Shield();
            shots.UnionWith(Fired("bullet", plane));
            // Bombs seen within 3 units of the plane are taken as its drops, and the run must drop
            // exactly two.
            bombs.UnionWith(Play.Clones("bomb").Where(b => Vector3.Distance(b.transform.position, plane.transform.position) < 3));
            banked |= ai.model.localEulerAngles.x != 0;
            // Records the horizontal distance from the origin at the first shot, which must be
            // under 100.
            if (shots.Count == 1) distance = new Vector3(plane.transform.position.x, 0, plane.transform.position.z).magnitude;
            // The run ends once eight bullets are out and the private attacking flag is false
            // again.
            return shots.Count == 8 && !(bool)Field(ai, "attacking");
        }, 60);
        Assert.True(banked);
        Assert.Equal(2, bombs.Count);
        Assert.True(distance < 100);
        Assert.True(Shield() < shield);

        // A fighter kill takes 20 off numEnemy.
        Dies(plane, 20, "explosion");
    }
}
