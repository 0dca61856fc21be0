using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine is one static world: the tests play one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the game through the example host as a player types commands, and reads the screen.
public class Play : IDisposable
{
    readonly StringWriter output = new StringWriter();
    /// <summary>
    /// This is kept so that Dispose gives later tests their console back.
    /// </summary>
    readonly TextWriter console = Console.Out;
    /// <summary>
    /// Each Play has its own prefs file, deleted in Dispose.
    /// </summary>
    public readonly string prefs = Path.GetTempFileName();

    // Starts the game into its menu, with these lines in playerprefs.
    public Play(params string[] savedPrefs)
    {
        // A single empty string writes one blank line, so the file is never missing.
        File.WriteAllLines(prefs, savedPrefs);
        // Output is redirected before the start so that the menu's start-up lines (ads, plugin)
        // are captured.
        Console.SetOut(output);
        Game.Start(prefs);
    }

    // Starts the battle at that level, as Continue does with that level saved.
    public static Play Level(int level)
    {
        var play = new Play("levelcurrent=" + level);
        // Battle tests begin 0.2 s after Continue.
        play.Do("click continueGame", "wait 0.2");
        return play;
    }

    public string Output { get { return output.ToString(); } }

    /// <summary>
    /// All stops at the first command that gives false, so later commands do not run.
    /// </summary>
    public bool Do(params string[] commands) { return commands.All(Game.Execute); }

    // Runs frames until the condition holds, failing after that many seconds.
    public void Until(Func<bool> condition, float seconds)
    {
        // The condition is checked before each frame, so no frame runs if it already holds. Each
        // frame counts as 0.02 s, and the failure shows Game.State().
        for (float t = 0; !condition(); t += 0.02f)
        {
            Assert.True(t < seconds, "still waiting after " + seconds + " s:\n" + Game.State());
            Engine.Frame();
        }
    }

    public static Transform Canvas(string path)
    {
        // A name not found gives a null transform, and the next step or the caller then throws.
        return path.Split('/').Aggregate(GameObject.Find("Canvas").transform, (t, name) => t.Find(name));
    }

    public static bool Shown(string path) { return Canvas(path).gameObject.activeSelf; }
    public static string Text(string path) { return Canvas(path + "/Text").GetComponent<Text>().text; }
    public static GameObject[] Enemies(string name) { return GameObject.FindGameObjectsWithTag("Enemy").Concat(GameObject.FindGameObjectsWithTag("Plane")).Where(e => e.name == name + "(Clone)").ToArray(); }
    /// <summary>
    /// Only Bullet and Untagged objects are searched.
    /// </summary>
    public static GameObject[] Clones(string name) { return GameObject.FindGameObjectsWithTag("Bullet").Concat(GameObject.FindGameObjectsWithTag("Untagged")).Where(e => e.name == name + "(Clone)").ToArray(); }

    // Leaves only these enemies on the field: the spawner stops and the others go.
    public void Alone(params GameObject[] keep)
    {
        // The spawner is stopped first so that no new enemy arrives. The frame after the destroys
        // lets them take effect.
        GameObject.Find("Spawner").SetActive(false);
        foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("Enemy").Concat(GameObject.FindGameObjectsWithTag("Plane")).Except(keep))
            UnityEngine.Object.Destroy(enemy);
        Engine.Frame();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        File.Delete(prefs);
    }
}
