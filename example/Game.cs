// The host's part that Unity plays for the game: the two scenes and the prefabs built in code (art is a blank
// placeholder), frames, and typed commands turned into button clicks, key presses and the player's trigger.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Game
{
    /// <summary>
    /// Filled anew by BuildPrefabs on each Start. Every entry has gone through Engine.Prefab, so it
    /// stays out of the scene and survives scene loads, and only its Instantiate copies run frames.
    /// </summary>
    static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

    /// <summary>
    /// Throws KeyNotFoundException for a name that BuildPrefabs has not registered.
    /// </summary>
    public static GameObject Prefab(string name) { return prefabs[name]; }

    // Builds the prefabs, registers the scenes and loads the menu, with PlayerPrefs kept in that file.
    public static void Start(string prefsFile)
    {
        PlayerPrefs.Open(prefsFile);
        Engine.quit = false;
        // Reset here because Engine.Frame scales each 0.02-second step by timeScale, and a value
        // left at 0 would stop game time.
        Time.timeScale = 1;
        // Must come before any scene is built, since BuildBattle and Missile read the prefabs
        // dictionary and Instantiate copies from it.
        BuildPrefabs();
        Engine.scenes["menu"] = BuildMenu;
        Engine.scenes["scene"] = BuildBattle;
        Engine.LoadScene("menu");
        // One frame before any command, so the menu's behaviours have had OnEnable and Start when
        // the first click arrives.
        Engine.Frame();
    }

    public static void Run(TextReader input)
    {
        string line;
        // Stops at end of input, on quit, or when Engine.quit is set during a frame. Quit is
        // tested before reading, so no line is consumed after the game has ended.
        while (!Engine.quit && (line = input.ReadLine()) != null && Execute(line)) { }
    }

    // Runs one command; false once the game is to end.
    public static bool Execute(string line)
    {
        // At most two parts, the command and the rest, so an argument may hold spaces. An empty or
        // blank line gives no words and does nothing.
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string argument = words.Length > 1 ? words[1].Trim() : "";
        switch (words.Length == 0 ? "" : words[0])
        {
            case "": break;
            case "click": Click(argument); break;
            // Enum.Parse is case-sensitive and throws on an unknown name, so "key Escape" works
            // and "key escape" throws. The key counts as down for that one frame only.
            case "key": Engine.Frame(Enum.Parse<KeyCode>(argument)); break;
            case "wait": Run(Seconds(argument), null); break;
            // Like wait, but Fire runs before every frame, so the gun is aimed and triggered once
            // per frame.
            case "fire": Run(Seconds(argument), Fire); break;
            case "missile": Missile(); break;
            case "state": Console.Write(State()); break;
            case "quit": return false;
            default: Console.WriteLine("commands: click NAME, key Escape, wait SECONDS, fire SECONDS, missile, state, quit"); break;
        }
        return !Engine.quit;
    }

    /// <summary>
    /// Invariant culture, so "0.5" parses the same whatever the system locale. Text that is not a
    /// number throws FormatException.
    /// </summary>
    static float Seconds(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

    static void Run(float seconds, Action beforeFrame)
    {
        // The 0.001 margin keeps float rounding in the running Time.time from adding one extra
        // frame when it lands just short of the end. A zero or negative time runs no frame.
        float end = Time.time + seconds - 0.001f;
        while (Time.time < end && !Engine.quit)
        {
            beforeFrame?.Invoke();
            Engine.Frame();
        }
    }

    // What a UI button does: calls the public method of that name on the behaviour in the scene that has it.
    static void Click(string name)
    {
        // Menu exists only in the menu scene and Spawner only in the battle. Find gives null for
        // the absent one, and Where(g => g) drops it.
        foreach (GameObject buttons in new[] { GameObject.Find("Menu"), GameObject.Find("Spawner") }.Where(g => g))
        {
            // The first behaviour on the object, which is MenuScript or SpawEnemy as BuildMenu and
            // BuildBattle add them.
            MonoBehaviour behaviour = buttons.GetComponent<MonoBehaviour>();
            // Exact, case-sensitive public name, static or instance. A name with several overloads
            // makes GetMethod throw AmbiguousMatchException.
            MethodInfo method = behaviour.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
            if (method == null) continue;
            // No arguments are passed, so a method that takes parameters throws
            // TargetParameterCountException.
            method.Invoke(method.IsStatic ? null : behaviour, null);
            return;
        }
        Console.WriteLine("no button " + name + " here");
    }

    static GameObject Nearest()
    {
        GameObject player = GameObject.FindWithTag("Player");
        // Ground units tagged Enemy and aircraft tagged Plane compete on straight-line distance to
        // the player. The result is null when none is active.
        return GameObject.FindGameObjectsWithTag("Enemy").Concat(GameObject.FindGameObjectsWithTag("Plane"))
            .OrderBy(e => Vector3.Distance(e.transform.position, player.transform.position)).FirstOrDefault();
    }

    /// <summary>
    /// Aims at the collider's centre, not the pivot, which Vehicle puts at the bottom of the box: a
    /// car of height 2 is aimed 1 unit above its pivot.
    /// </summary>
    static Vector3 Aim(GameObject enemy) { return enemy.transform.position + enemy.GetComponent<Collider>().center; }

    // The player's trigger: the gun turns to the nearest live enemy and shoots.
    static void Fire()
    {
        GameObject enemy = Nearest();
        GameObject gun = GameObject.Find("MiniGun");
        // There is no MiniGun outside the battle scene, so fire in the menu only runs frames.
        if (gun == null) return;
        // With no target, the gun keeps its last heading and still shoots.
        if (enemy) gun.transform.LookAt(Aim(enemy));
        // SendMessage without options requires a receiver, so the stub prints a line when none of
        // the gun's behaviours has Shoot.
        gun.SendMessage("Shoot");
    }

    static void Missile()
    {
        GameObject player = GameObject.FindWithTag("Player");
        if (player == null) return;
        // Launched 2 units above the player's pivot, pointed at the nearest target's box centre
        // or, with none, along the player's facing.
        Vector3 from = player.transform.position + new Vector3(0, 2, 0);
        GameObject enemy = Nearest();
        UnityEngine.Object.Instantiate(prefabs["missile"], from, Quaternion.LookRotation(enemy ? Aim(enemy) - from : player.transform.forward));
    }

    /// <summary>
    /// A plain-text report for the host: shown and hidden canvas groups, HUD texts and bar widths
    /// in the battle, SpawEnemy's static counters, then each enemy's position and state.
    /// </summary>
    public static string State()
    {
        var s = new StringWriter();
        s.WriteLine("scene: " + Engine.scene);
        GameObject canvas = GameObject.Find("Canvas");
        // Direct children of Canvas only, in order; Transform's enumerator walks a copy of its
        // child list.
        var groups = canvas.transform.Cast<Transform>().ToList();
        s.WriteLine("shown: " + string.Join(", ", groups.Where(g => g.gameObject.activeSelf).Select(g => g.name)));
        s.WriteLine("hidden: " + string.Join(", ", groups.Where(g => !g.gameObject.activeSelf).Select(g => g.name)));
        if (Engine.scene == "scene")
        {
            // Find skips inactive objects, so a deactivated CONTROLFREAK reads as hidden.
            s.WriteLine("CONTROLFREAK: " + (GameObject.Find("CONTROLFREAK") ? "shown" : "hidden"));
            foreach (string text in new[] { "Level", "Bullet", "Missile" })
                s.WriteLine(text + " text: " + canvas.transform.Find(text).Find("Text").GetComponent<Text>().text);
            // Widths are the x scale, given to two decimals in invariant culture: a scale of 0.754
            // prints 0.75.
            s.WriteLine("Shield/HP width: " + canvas.transform.Find("Shield").Find("HP").localScale.x.ToString("F2", CultureInfo.InvariantCulture));
            s.WriteLine("Enemy/Image width: " + canvas.transform.Find("Enemy").Find("Image").localScale.x.ToString("F2", CultureInfo.InvariantCulture));
        }
        s.WriteLine("level " + SpawEnemy.level + ", numEnemy " + SpawEnemy.numEnemy + ", numEnemy0 " + SpawEnemy.numEnemy0 + ", numBullet " + SpawEnemy.numBullet);
        foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("Enemy").Concat(GameObject.FindGameObjectsWithTag("Plane")))
        {
            MonoBehaviour script = enemy.GetComponent<MonoBehaviour>();
            // Looked up by reflection whatever its access, since each enemy type has its own. A
            // type without a state field prints nothing after "state".
            FieldInfo state = script.GetType().GetField("state", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            s.WriteLine("enemy " + enemy.name + " at " + enemy.transform.position + " state " + state?.GetValue(script));
        }
        return s.ToString();
    }

    static GameObject Child(GameObject parent, string name, Vector3 localPosition = default)
    {
        var go = new GameObject(name);
        // The constructor registers the object as a scene root; SetParent then moves it under
        // parent, and the offset is set afterwards as local to it.
        go.transform.SetParent(parent.transform);
        go.transform.localPosition = localPosition;
        return go;
    }

    static GameObject Hidden(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    static T Box<T>(GameObject go, Vector3 center, Vector3 size, string tag = "Untagged") where T : Component, new()
    {
        go.tag = tag;
        Collider box = go.AddComponent<Collider>();
        box.center = center;
        box.size = size;
        // Returns the T added after the box so the caller can configure it.
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Menu scene: a canvas whose panels all start hidden, and the Menu object whose behaviour's
    /// public methods are the clickable buttons.
    /// </summary>
    static void BuildMenu()
    {
        var canvas = new GameObject("Canvas");
        Child(Hidden(Child(canvas, "Loading")), "Image");
        Hidden(Child(canvas, "GroupQuestion"));
        Hidden(Child(canvas, "GroupQuitDialog"));
        Hidden(Child(canvas, "ImageHelp"));
        new GameObject("Menu").AddComponent<MenuScript>();
    }

    /// <summary>
    /// Battle scene: HUD groups that State reads by these names, the ground, the armed player, and
    /// the spawner holding every enemy prefab.
    /// </summary>
    static void BuildBattle()
    {
        var canvas = new GameObject("Canvas");
        foreach (string text in new[] { "Level", "Bullet", "Missile" })
            Child(Child(canvas, text), "Text").AddComponent<Text>();
        Child(Child(canvas, "Enemy"), "Image");
        Child(Child(canvas, "Shield"), "HP");
        Hidden(Child(canvas, "GroupGameWin"));
        Hidden(Child(canvas, "GroupGameOver"));
        new GameObject("CONTROLFREAK");
        // Ground top at y = 0: a centre of -1 with height 2 spans -2 to 0.
        Box<Collider>(new GameObject("Ground"), new Vector3(0, -1, 0), new Vector3(60000, 2, 60000));

        var player = new GameObject("Player");
        // EnemyDamage on the Player-tagged box receives hits; PlayerDamage calls its damage method
        // directly instead of sending ApplyDamage.
        EnemyDamage damage = Box<EnemyDamage>(player, new Vector3(0, 1, 0), new Vector3(3, 3, 3), "Player");
        GameObject cam = Child(player, "Main Camera", new Vector3(0, 2.5f, -2));
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        damage.cam = cam.transform;
        damage.effect = prefabs["explosion"];
        damage.sound = new AudioClip("explosion");
        // Named MiniGun so Fire finds it. Its fireRate of 0.1 is twice the 0.05 given to enemy
        // guns.
        Gun(player, new Vector3(0.5f, 1.5f, 0.5f), prefabs["bullet"], 0.1f).name = "MiniGun";

        var spawner = new GameObject("Spawner");
        spawner.transform.position = new Vector3(0, 0, 100);
        SpawEnemy spawn = spawner.AddComponent<SpawEnemy>();
        spawn.solider = prefabs["solider"];
        spawn.zipCar1 = prefabs["zipCar1"];
        spawn.zipCar2 = prefabs["zipCar2"];
        spawn.tank = prefabs["tank"];
        spawn.apache = prefabs["apache"];
        spawn.aircraft = prefabs["aircraft"];
        spawn.tu95 = prefabs["tu95"];
    }

    // A gun with MiniGunScript, its flash and its spinning barrel, fired by its owner.
    static GameObject Gun(GameObject owner, Vector3 localPosition, GameObject bullet, float fireRate)
    {
        GameObject gun = Child(owner, "Gun", localPosition);
        MiniGunScript script = gun.AddComponent<MiniGunScript>();
        // Owner is the object passed in; a caller whose gun hangs lower in the hierarchy resets
        // it, as the tank does.
        script.Owner = owner;
        script.missile = bullet;
        script.fireRate = fireRate;
        script.ForceShoot = 25000;
        script.noise = 1;
        script.SoundGun = new[] { new AudioClip("gun") };
        script.mainGunModel = Child(gun, "Barrel").transform;
        script.Flash = Child(gun, "Flash", new Vector3(0, 0, 1));
        script.Flash.AddComponent<Renderer>();
        return gun;
    }

    static GameObject Projectile(string name, int damage, float mass)
    {
        var go = new GameObject(name);
        // Tagged Bullet, so PlayerDamage on other projectiles ignores it. Damage is what a hit
        // deals, from 5 for a bullet to 100 for a bomb.
        Box<PlayerDamage>(go, Vector3.zero, new Vector3(0.2f, 0.2f, 0.2f), "Bullet").Damage = damage;
        go.AddComponent<Rigidbody>().mass = mass;
        // Taken out of the scene at once, so the template never falls under gravity or collides.
        return Engine.Prefab(go);
    }

    static GameObject Vehicle(string name, Vector3 size, string tag)
    {
        var go = new GameObject(name);
        // Putting the box centre at half the height puts its bottom on the pivot: size y 2 spans 0
        // to 2 above it.
        Box<Collider>(go, new Vector3(0, size.y / 2, 0), size, tag);
        return go;
    }

    static void BuildPrefabs()
    {
        // Cleared so a later Start rebuilds everything. The order matters, because later prefabs
        // take earlier ones: grenade into solider, solider into the cars, bullet and shell into
        // guns.
        prefabs.Clear();
        prefabs["explosion"] = Engine.Prefab(new GameObject("explosion"));
        prefabs["bullet"] = Projectile("bullet", 5, 1);
        prefabs["shell"] = Projectile("shell", 60, 1);
        prefabs["bomb"] = Projectile("bomb", 100, 10);
        prefabs["grenade"] = Projectile("grenade", 60, 0.4f);

        var dead = new GameObject("solider_dead");
        GameObject pelvis = Child(Child(dead, "Bip01"), "Bip01 Pelvis", new Vector3(0, 1, 0));
        Box<Rigidbody>(pelvis, Vector3.zero, new Vector3(0.5f, 0.5f, 0.5f));
        var solider = new GameObject("solider");
        AISolider ai = Box<AISolider>(solider, new Vector3(0, 1, 0), new Vector3(0.8f, 2, 0.8f), "Enemy");
        solider.AddComponent<Rigidbody>();
        Animation animation = solider.AddComponent<Animation>();
        foreach (string clip in new[] { "run", "idle", "shoot", "shoot_mp5", "crouch_shoot", "throw" }) animation.AddClip(clip);
        // Flash is inside the soldier, so each clone gets its own. Grenade and objDead are prefabs
        // outside it, so clones share them.
        ai.Flash = Child(solider, "Flash", new Vector3(0, 1.4f, 0.6f));
        ai.Flash.AddComponent<Renderer>();
        ai.grenade = prefabs["grenade"];
        ai.objDead = Engine.Prefab(dead);
        ai.sound = new AudioClip("shot");
        ai.soundDie = new AudioClip("die");
        prefabs["solider"] = Engine.Prefab(solider);

        GameObject zipCar1 = Vehicle("zipCar1", new Vector3(2, 2, 4), "Enemy");
        AIZipCar zip = zipCar1.AddComponent<AIZipCar>();
        zip.solider = prefabs["solider"];
        zip.effect = prefabs["explosion"];
        zip.gun = Gun(zipCar1, new Vector3(0, 1.5f, 0), prefabs["bullet"], 0.05f);
        prefabs["zipCar1"] = Engine.Prefab(zipCar1);

        GameObject zipCar2 = Vehicle("zipCar2", new Vector3(2, 2, 4), "Enemy");
        AICar car = zipCar2.AddComponent<AICar>();
        car.solider = prefabs["solider"];
        car.effect = prefabs["explosion"];
        zipCar2.AddComponent<AudioSource>().Play();
        prefabs["zipCar2"] = Engine.Prefab(zipCar2);

        var tankDead = new GameObject("tank_dead");
        Box<Rigidbody>(Child(tankDead, "Car_Body"), new Vector3(0, 0.75f, 0), new Vector3(3, 1.5f, 6)).mass = 500;
        Box<Rigidbody>(Child(tankDead, "Turret", new Vector3(0, 2.5f, 0)), Vector3.zero, new Vector3(2, 0.8f, 2)).mass = 500;
        GameObject tank = Vehicle("tank", new Vector3(3, 2.5f, 6), "Enemy");
        AITank tankAI = tank.AddComponent<AITank>();
        tankAI.turret = Child(tank, "Turret", new Vector3(0, 2, 0));
        tankAI.gunModel = Child(tankAI.turret, "GunModel", new Vector3(0, 0.3f, 1));
        tankAI.gun = Gun(tankAI.gunModel, new Vector3(0, 0, 2), prefabs["shell"], 0.05f);
        // Gun made gunModel its Owner, so it is reset to the tank root. Being inside the
        // hierarchy, it is remapped to each clone's own tank.
        tankAI.gun.GetComponent<MiniGunScript>().Owner = tank;
        tankAI.tank_dead = Engine.Prefab(tankDead);
        tank.AddComponent<AudioSource>().Play();
        prefabs["tank"] = Engine.Prefab(tank);

        var apache = new GameObject("apache");
        ApacheAI heli = Box<ApacheAI>(apache, Vector3.zero, new Vector3(8, 3, 8), "Plane");
        heli.model = Child(apache, "Model").transform;
        heli.mainRotor = Child(heli.model.gameObject, "MainRotor", new Vector3(0, 1.5f, 0)).transform;
        heli.tailRotor = Child(heli.model.gameObject, "TailRotor", new Vector3(0, 0.5f, -5)).transform;
        heli.gun = Gun(apache, new Vector3(0, 0, 3), prefabs["bullet"], 0.05f);
        heli.effectExplosion = prefabs["explosion"];
        prefabs["apache"] = Engine.Prefab(apache);

        prefabs["aircraft"] = Plane("aircraft", new Vector3(12, 3, 12));
        prefabs["tu95"] = Plane("tu95", new Vector3(40, 6, 40));

        var missile = new GameObject("missile");
        MissileScript rocket = Box<MissileScript>(missile, Vector3.zero, new Vector3(0.5f, 0.5f, 0.5f));
        missile.AddComponent<Rigidbody>().useGravity = false;
        rocket.Speed = 1500;
        rocket.SpeedMax = 4000;
        rocket.SpeedMult = 50;
        rocket.effect = prefabs["explosion"];
        rocket.soundEffect = new AudioClip("explosion");
        prefabs["missile"] = Engine.Prefab(missile);
    }

    static GameObject Plane(string name, Vector3 size)
    {
        var plane = new GameObject(name);
        AIFighterPlane ai = Box<AIFighterPlane>(plane, Vector3.zero, size, "Plane");
        ai.model = Child(plane, "Model").transform;
        // Gun at the bottom front of the box: for tu95, size (40, 6, 40), that is (0, -3, 20).
        ai.gun = Gun(plane, new Vector3(0, -size.y / 2, size.z / 2), prefabs["bullet"], 0.05f);
        ai.bomb = prefabs["bomb"];
        ai.effectExplosion = prefabs["explosion"];
        return Engine.Prefab(plane);
    }
}
