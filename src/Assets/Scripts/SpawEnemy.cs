/*
 * Runs one battle level. When the scene starts, it reads the static level number and finds the
 * level label, enemy-health bar, bullet and missile elements under the Canvas object. It then
 * starts the calllevel coroutine, which sets that level's ammunition quotas and spawns its enemy
 * prefabs in timed waves at random offsets from this spawner. Shared state lives in static fields,
 * so other scripts can reach the ammo counts, UI texts, player target and this instance without
 * holding a reference. The public checkWinLose method redraws the enemy health bar and, once the
 * enemy count is zero or below, shows the win panel after a delay. nextLevel raises and stores the
 * level and reloads the scene, so the next Start reads the new number.
 */
using UnityEngine;
using System.Collections;
using ControlFreak2;
using UnityEngine.UI;

/// <summary>
/// Meant to exist once per scene: Start overwrites the static instance field, so if several copies
/// start, the last one is the one others reach.
/// </summary>
public class SpawEnemy : MonoBehaviour {
    public GameObject solider;
    /// <summary>
    /// zipCar1, zipCar2 and tank are placed on the ground found by a downward raycast; apache,
    /// aircraft and tu95 are placed directly at heights from 14 to 35 above the spawner, with no
    /// raycast.
    /// </summary>
    public GameObject zipCar1;
    public GameObject zipCar2;
    public GameObject tank;
    public GameObject apache;
    public GameObject aircraft;
    public GameObject tu95;
    /// <summary>
    /// Current level, starting at 1. It is static, so it keeps its value across the scene reload in
    /// nextLevel. Levels 1 to 18 have their own waves in calllevel; any other value, including 0,
    /// negatives and 19 or more, runs the default case.
    /// </summary>
    public static int level = 1;

    /// <summary>
    /// Per-level quotas that calllevel writes before its first yield. These initial values are only
    /// seen if Start copies them before any level has set them.
    /// </summary>
    public static int numMissile0 = 1, numMortar0 = 1, numBullet0 = 100;
    /// <summary>
    /// Live counts for the current level. Start resets them to the quotas, so whatever was left
    /// from the previous level is discarded.
    /// </summary>
    public static int numMissile = 1, numMortar = 1, numBullet = 100;

    /// <summary>
    /// numEnemy is the number of enemies remaining and numEnemy0 the total, used as the denominator
    /// of the health bar in checkWinLose. Start sets both to zero, and nothing in this class raises
    /// them afterwards.
    /// </summary>
    public static int numEnemy, numEnemy0, numMissileActive;
    /// <summary>
    /// UI references that Start finds under Canvas and shares statically.
    /// </summary>
    public static GameObject bulletBar;
    public static Text textBullet;
    public static Text textMissile;

    public static SpawEnemy instance;
    /// <summary>
    /// Image of the enemy health bar; checkWinLose sets its x scale to the fraction of enemies
    /// left.
    /// </summary>
    private Transform enemyHP;
    /// <summary>
    /// First object tagged Player found when Start runs, or null if there is none.
    /// </summary>
    public static GameObject target;

    /// <summary>
    /// Level script. Every case sets the three quotas before its first yield, so by the time
    /// StartCoroutine returns inside Start, the quotas already hold this level's values. The waits
    /// use scaled game time. Cases 4, 5, 8 and 9 spawn some units before any wait, during Start
    /// itself; case 4 has no wait at all and spawns its whole wave in that first step.
    /// </summary>
    IEnumerator calllevel()
    {
        // Levels 11, 12 and 13 share one case; any level without its own case falls through to
        // default.
        switch (level)
        {
            case 1:
				numMissile0 = 8;
				numMortar0 = 5;
				numBullet0 = 400;
                yield return new WaitForSeconds(1);
                for (int i = 0; i < 3; i++)
                {
                    // Random.Range with ints excludes the upper bound, so X is a whole number from
                    // -10 to 9 times 6, giving -60 to 54 in steps of 6, and Z is -10 to 9. For
                    // example, draws of 3 and -2 put the point at (18, 0, -2) from the spawner.
                    Vector3 pos = transform.position + new Vector3(Random.Range(-10, 10) * 6, 0, Random.Range(-10, 10));
                    RaycastHit hit;
                    // The ray starts at the spawner's height and points straight down, so the
                    // vehicle is placed at the first collider below the offset point. The ground
                    // therefore has to lie beneath the spawner.
                    Physics.Raycast(pos, Vector3.up * -1, out hit);
                    Instantiate(zipCar1, hit.point, transform.rotation);
                }
                yield return new WaitForSeconds(2);
                for (int i = 0; i < 2; i++)
                {
                    // Air units skip the raycast and are placed 14 units above the spawner's own
                    // height.
                    Instantiate(apache, transform.position + new Vector3(Random.Range(-10, 10) * 6, 14, Random.Range(-10, 10)), transform.rotation);
                }
                break;
            case 2:
                numMissile0 = 8;
                numMortar0 = 5;
                numBullet0 = 400;
                yield return new WaitForSeconds(1);
                for (int i = 0; i < 3; i++)
                {
                    Vector3 pos = transform.position + new Vector3(Random.Range(-10, 10) * 6, 0, Random.Range(-10, 10));
                    RaycastHit hit;
                    Physics.Raycast(pos, Vector3.up * -1, out hit);
                    Instantiate(zipCar1, hit.point, transform.rotation);
                }
                for (int i = 0; i < 1; i++)
                {
                    Vector3 pos = transform.position + new Vector3(Random.Range(-10, 10) * 6, 0, Random.Range(-10, 10));
                    RaycastHit hit;
                    Physics.Raycast(pos, Vector3.up * -1, out hit);
                    Instantiate(zipCar2, hit.point, transform.rotation);
                }
                // One tu95 with no random offset: 100 units ahead in Z and 35 up.
                Instantiate(tu95, transform.position + new Vector3(0, 35, 100), transform.rotation);
                break;
            case 3:
                numMissile0 = 8;
                numMortar0 = 8;
                numBullet0 = 400;
                yield return new WaitForSeconds(1);
                for (int i = 0; i < 2; i++)
                {
                    Vector3 pos = transform.position + new Vector3(Random.Range(-10, 10) * 6, 0, Random.Range(-10, 10));
                    RaycastHit hit;
                    Physics.Raycast(pos, Vector3.up * -1, out hit);
                    Instantiate(zipCar2, hit.point, transform.rotation);
                }
                for (int i = 0; i < 2; i++)
                {
                    Vector3 pos = transform.position + new Vector3(Random.Range(-10, 10) * 6, 0, Random.Range(-10, 10));
                    RaycastHit hit;
                    Physics.Raycast(pos, Vector3.up * -1, out hit);
                    Instantiate(zipCar2, hit.point, transform.rotation);
                }
                for (int i = 0; i < 2; i++)
                {
                    // Tanks use a factor of 8 instead of 6, so X ranges from -80 to 72 and they
                    // spread wider than the cars.
                    Vector3 pos = transform.position + new Vector3(Random.Range(-10, 10) * 8, 0, Random.Range(-10, 10));
                    RaycastHit hit;
                    Physics.Raycast(pos, Vector3.up * -1, out hit);
                    Instantiate(tank, hit.point, transform.rotation);
                }

                yield return new WaitForSeconds(1);
                // A Z offset from 100 to 109 places this apache far ahead of the ground vehicles,
                // which stay within 10 units of the spawner in Z.
                Instantiate(apache, transform.position + new Vector3(Random.Range(-10, 10) * 6, 14, Random.Range(100, 110)), transform.rotation);
                break;
            case 4:
                numMissile0 = 8;
                numMortar0 = 10;
                numBullet0 = 400;
                for (int i = 0; i < 2; i++)
                {
                    Vector3 pos = transform.position + new Vector3(Random.Range(-10, 10) * 6, 0, Random.Range(-10, 10));
                    RaycastHit hit;
                    Physics.Raycast(pos, Vector3.up * -1, out hit);
                    Instantiate(zipCar2, hit.point, transform.rotation);
                }
                for (int i = 0; i < 4; i++)
                {
                    Vector3 pos = transform.position + new Vector3(Random.Range(-10, 10) * 6, 0, Random.Range(-10, 10));
                    RaycastHit hit;
                    Physics.Raycast(pos, Vector3.up * -1, out hit);
                    Instantiate(zipCar2, hit.point, transform.rotation);
                }
                for (int i = 0; i < 2; i++)
                {
                    Vector3 pos = transform.position + new Vector3(Random.Range(-10, 10) * 8, 0, Random.Range(-10, 10));
                    RaycastHit hit;
                    Physics.Raycast(pos, Vector3.up * -1, out hit);
                    Instantiate(tank, hit.point, transform.rotation);
                }

                break;
            case 5:
                numMissile0 = 8;
                numMortar0 = 10;
                numBullet0 = 400;
                for (int i = 0; i < 5; i++)
                {
                    // These aircraft appear immediately, 30 up and 100 to 179 ahead, before the
                    // one-second wait.
                    Instantiate(aircraft, transform.position + new Vector3(Random.Range(-10, 10) * 6, 30, Random.Range(100, 180)), transform.rotation);
                }
                yield return new WaitForSeconds(1);
                for (int i = 0; i < 3; i++)
                {
                    Vector3 pos = transform.position + new Vector3(Random.Range(-10, 10) * 8, 0, Random.Range(-10, 10));
                    RaycastHit hit;
                    Physics.Raycast(pos, Vector3.up * -1, out hit);
                    Instantiate(zipCar1, hit.point, transform.rotation);
                }
                break;
            case 6:
                numMissile0 = 3;
                numMortar0 = 5;
                numBullet0 = 400;
                yield return new WaitForSeconds(1);
                for (int i = 0; i < 4; i++)
                {
                    Instantiate(apache, transform.position + new Vector3(Random.Range(-10, 10) * 6, 20, Random.Range(100, 150)), transform.rotation);
                }
                yield return new WaitForSeconds(2);
                for (int i = 0; i < 4; i++)
                {
                    // This wave, and many ground waves in later levels, starts 100 to 109 units
                    // ahead rather than around the spawner. The raycast still drops each vehicle
                    // onto the ground below that point.
                    Vector3 pos = transform.position + new Vector3(Random.Range(-10, 10) * 8, 0, Random.Range(100, 110));
                    RaycastHit hit;
                    Physics.Raycast(pos, Vector3.up * -1, out hit);
                    Instantiate(zipCar1, hit.point, transform.rotation);
                }
                for (int i = 0; i < 2; i++)
                {
                    Vector3 pos = transform.position + new Vector3(Random.Range(-10, 10) * 6, 0, Random.Range(-10, 10));
                    RaycastHit hit;
                    Physics.Raycast(pos, Vector3.up * -1, out hit);
                    Instantiate(zipCar2, hit.point, transform.rotation);
                }
                break;
            case 7:
                numMissile0 = 8;
                numMortar0 = 10;
                numBullet0 = 400;
                yield return new WaitForSeconds(1);
                for (int i = 0; i < 4; i++)
                {
                    Instantiate(aircraft, transform.position + new Vector3(Random.Range(-10, 10) * 6, 25, Random.Range(100, 110)), transform.rotation);
                }
                for (int i = 0; i < 3; i++)
                {
                    Instantiate(apache, transform.position + new Vector3(Random.Range(-10, 10) * 6, 20, Random.Range(100, 110)), transform.rotation);
                }
                // A half-second gap separates the air wave from the tanks.
                yield return new WaitForSeconds(0.5f);
                for (int i = 0; i < 4; i++)
                {
                    Vector3 pos = transform.position + new Vector3(Random.Range(-10, 10) * 8, 0, Random.Range(100, 110));
                    RaycastHit hit;
                    Physics.Raycast(pos, Vector3.up * -1, out hit);
                    Instantiate(tank, hit.point, transform.rotation);
                }

                break;
            case 8:
                numMissile0 = 8;
                numMortar0 = 10;
                numBullet0 = 400;
                for (int i = 0; i < 3; i++)
                {
                    Instantiate(apache, transform.position + new Vector3(Random.Range(-10, 10) * 6, 20, Random.Range(100, 110)), transform.rotation);
                }
                yield return new WaitForSeconds(2);
                for (int i = 0; i < 3; i++)
                {
                    // tu95 units spread wider and further out: X from -100 to 90 in steps of 10, Z
                    // from 160 to 179, height 35.
                    Instantiate(tu95, transform.position + new Vector3(Random.Range(-10, 10) * 10, 35, Random.Range(160, 180)), transform.rotation);
                }
                break;
            case 9:
                numMissile0 = 6;
                numMortar0 = 10;
                numBullet0 = 400;
                for (int i = 0; i < 3; i++)
                {
                    Instantiate(apache, transform.position + new Vector3(Random.Range(-10, 10) * 6, 20, Random.Range(100, 110)), transform.rotation);
                }
                yield return new WaitForSeconds(2);
                for (int i = 0; i < 4; i++)
                {
                    Instantiate(tu95, transform.position + new Vector3(Random.Range(-10, 10) * 10, 35, Random.Range(160, 180)), transform.rotation);
                }
                break;
            // Level 10 opens with a single apache, then waits 4 seconds before sending the main
            // mixed wave of air and ground units.
            case 10:
                numMissile0 = 8;
                numMortar0 = 20;
                numBullet0 = 400;
                yield return new WaitForSeconds(2);

                Instantiate(apache, transform.position + new Vector3(Random.Range(-10, 10) * 6, 20, Random.Range(100, 110)), transform.rotation);
                yield return new WaitForSeconds(4);
                for (int i = 0; i < 3; i++)
                {
                    Instantiate(apache, transform.position + new Vector3(Random.Range(-10, 10) * 6, 20, Random.Range(100, 150)), transform.rotation);
                }
                for (int i = 0; i < 6; i++)
                {
                    Vector3 pos = transform.position + new Vector3(Random.Range(-10, 10) * 8, 0, Random.Range(100, 110));
                    RaycastHit hit;
                    Physics.Raycast(pos, Vector3.up * -1, out hit);
                    Instantiate(tank, hit.point, transform.rotation);
                }
                yield return new WaitForSeconds(1);
                for (int i = 0; i < 4; i++)
                {
                    Vector3 pos = transform.position + new Vector3(Random.Range(-10, 10) * 8, 0, Random.Range(100, 110));
                    RaycastHit hit;
                    Physics.Raycast(pos, Vector3.up * -1, out hit);
                    Instantiate(zipCar1, hit.point, transform.rotation);
                }
                yield return new WaitForSeconds(1);
                for (int i = 0; i < 4; i++)
                {
                    Vector3 pos = transform.position + new Vector3(Random.Range(-10, 10) * 6, 0, Random.Range(-10, 10));
                    RaycastHit hit;
                    Physics.Raycast(pos, Vector3.up * -1, out hit);
                    Instantiate(zipCar2, hit.point, transform.rotation);
                }
                break;
            case 11:
            // All three levels run the identical wave below, with only the random offsets
            // differing.
            case 12:
            case 13:
                numMissile0 = 6;
                numMortar0 = 8;
                numBullet0 = 400;
                yield return new WaitForSeconds(2);
                for (int i = 0; i < 8; i++)
                {
                    // X is a value from -5 to 4 times 20, giving -100 to 80 in steps of 20. Z from
                    // 160 to 279 spreads the eight units over 120 units of depth.
                    Instantiate(tu95, transform.position + new Vector3(Random.Range(-5, 5) * 20, 35, Random.Range(160, 280)), transform.rotation);
                }
                yield return new WaitForSeconds(2);
                Instantiate(apache, transform.position + new Vector3(Random.Range(-10, 10) * 6, 20, Random.Range(100, 110)), transform.rotation);
                yield return new WaitForSeconds(4);
                for (int i = 0; i < 3; i++)
                {
                    // The height is 20 or 22: Random.Range(0, 2) returns 0 or 1, which is then
                    // doubled.
                    Instantiate(apache, transform.position + new Vector3(Random.Range(-10, 10) * 6, 20 + (Random.Range(0, 2) * 2), Random.Range(100, 150)), transform.rotation);
                }
                for (int i = 0; i < 4; i++)
                {
                    Vector3 pos = transform.position + new Vector3(Random.Range(-10, 10) * 8, 0, Random.Range(100, 110));
                    RaycastHit hit;
                    Physics.Raycast(pos, Vector3.up * -1, out hit);
                    Instantiate(tank, hit.point, transform.rotation);
                }
                break;
            case 14:
                numMissile0 = 6;
                numMortar0 = 8;
                numBullet0 = 400;
                yield return new WaitForSeconds(2);
                for (int i = 0; i < 10; i++)
                {
                    Instantiate(tu95, transform.position + new Vector3(Random.Range(-5, 5) * 20, 35, Random.Range(160, 280)), transform.rotation);
                }
                yield return new WaitForSeconds(2);
                Instantiate(apache, transform.position + new Vector3(Random.Range(-10, 10) * 6, 20, Random.Range(100, 110)), transform.rotation);
                yield return new WaitForSeconds(4);
                for (int i = 0; i < 5; i++)
                {
                    Instantiate(apache, transform.position + new Vector3(Random.Range(-10, 10) * 6, 20, Random.Range(100, 150)), transform.rotation);
                }
                break;
            case 15:
                numMissile0 = 8;
                numMortar0 = 4;
                numBullet0 = 400;
                // A four-second lead-in, longer than the opening wait of any other level.
                yield return new WaitForSeconds(4);
                for (int i = 0; i < 5; i++)
                {
                    Instantiate(apache, transform.position + new Vector3(Random.Range(-10, 10) * 6, 20, Random.Range(100, 110)), transform.rotation);
                }
                yield return new WaitForSeconds(1);
                for (int i = 0; i < 3; i++)
                {
                    Vector3 pos = transform.position + new Vector3(Random.Range(-10, 10) * 8, 0, Random.Range(100, 110));
                    RaycastHit hit;
                    Physics.Raycast(pos, Vector3.up * -1, out hit);
                    Instantiate(zipCar1, hit.point, transform.rotation);
                }
                yield return new WaitForSeconds(1);
                for (int i = 0; i < 2; i++)
                {
                    Vector3 pos = transform.position + new Vector3(Random.Range(-10, 10) * 6, 0, Random.Range(-10, 10));
                    RaycastHit hit;
                    Physics.Raycast(pos, Vector3.up * -1, out hit);
                    Instantiate(zipCar2, hit.point, transform.rotation);
                }
                // After another four seconds, a closing air wave of aircraft arrives.
                yield return new WaitForSeconds(4);
                for (int i = 0; i < 4; i++)
                {
                    Instantiate(aircraft, transform.position + new Vector3(Random.Range(-10, 10) * 6, 25, Random.Range(100, 110)), transform.rotation);
                }
                break;
            case 16:
                numMissile0 = 8;
                numMortar0 = 4;
                numBullet0 = 400;
                yield return new WaitForSeconds(1);
                for (int i = 0; i < 6; i++)
                {
                    Instantiate(apache, transform.position + new Vector3(Random.Range(-10, 10) * 6, 20, Random.Range(100, 110)), transform.rotation);
                }
                yield return new WaitForSeconds(4);
                for (int i = 0; i < 3; i++)
                {
                    Vector3 pos = transform.position + new Vector3(Random.Range(-10, 10) * 8, 0, Random.Range(100, 110));
                    RaycastHit hit;
                    Physics.Raycast(pos, Vector3.up * -1, out hit);
                    Instantiate(tank, hit.point, transform.rotation);
                }
                yield return new WaitForSeconds(2);
                for (int i = 0; i < 4; i++)
                {
                    Instantiate(aircraft, transform.position + new Vector3(Random.Range(-10, 10) * 6, 25, Random.Range(100, 110)), transform.rotation);
                }
                yield return new WaitForSeconds(1);
                for (int i = 0; i < 6; i++)
                {
                    Vector3 pos = transform.position + new Vector3(Random.Range(-10, 10) * 8, 0, Random.Range(100, 110));
                    RaycastHit hit;
                    Physics.Raycast(pos, Vector3.up * -1, out hit);
                    Instantiate(zipCar1, hit.point, transform.rotation);
                }
                break;
            case 17:
                numMissile0 = 8;
                numMortar0 = 20;
                numBullet0 = 400;
                yield return new WaitForSeconds(1);
                for (int i = 0; i < 5; i++)
                {
                    Instantiate(apache, transform.position + new Vector3(Random.Range(-10, 10) * 6, 20, Random.Range(100, 110)), transform.rotation);
                }
                yield return new WaitForSeconds(4);
                for (int i = 0; i < 6; i++)
                {
                    Vector3 pos = transform.position + new Vector3(Random.Range(-10, 10) * 8, 0, Random.Range(100, 110));
                    RaycastHit hit;
                    Physics.Raycast(pos, Vector3.up * -1, out hit);
                    Instantiate(tank, hit.point, transform.rotation);
                }
                yield return new WaitForSeconds(1);
                for (int i = 0; i < 2; i++)
                {
                    Vector3 pos = transform.position + new Vector3(Random.Range(-10, 10) * 8, 0, Random.Range(100, 110));
                    RaycastHit hit;
                    Physics.Raycast(pos, Vector3.up * -1, out hit);
                    Instantiate(zipCar1, hit.point, transform.rotation);
                }
                for (int i = 0; i < 3; i++)
                {
                    Vector3 pos = transform.position + new Vector3(Random.Range(-10, 10) * 8, 0, Random.Range(100, 110));
                    RaycastHit hit;
                    Physics.Raycast(pos, Vector3.up * -1, out hit);
                    Instantiate(zipCar2, hit.point, transform.rotation);
                }
                break;
            case 18:
                numMissile0 = 8;
                numMortar0 = 10;
                numBullet0 = 400;
                // Opens with eight tu95 units, then apaches, tanks and both car types follow at
                // four-, four- and one-second gaps.
                yield return new WaitForSeconds(1);
                for (int i = 0; i < 8; i++)
                {
                    Instantiate(tu95, transform.position + new Vector3(Random.Range(-5, 5) * 20, 35, Random.Range(160, 280)), transform.rotation);
                }
                yield return new WaitForSeconds(4);
                for (int i = 0; i < 2; i++)
                {
                    Instantiate(apache, transform.position + new Vector3(Random.Range(-10, 10) * 6, 20, Random.Range(100, 110)), transform.rotation);
                }
                yield return new WaitForSeconds(4);
                for (int i = 0; i < 2; i++)
                {
                    Vector3 pos = transform.position + new Vector3(Random.Range(-10, 10) * 8, 0, Random.Range(100, 110));
                    RaycastHit hit;
                    Physics.Raycast(pos, Vector3.up * -1, out hit);
                    Instantiate(tank, hit.point, transform.rotation);
                }
                yield return new WaitForSeconds(1);
                for (int i = 0; i < 2; i++)
                {
                    Vector3 pos = transform.position + new Vector3(Random.Range(-10, 10) * 8, 0, Random.Range(100, 110));
                    RaycastHit hit;
                    Physics.Raycast(pos, Vector3.up * -1, out hit);
                    Instantiate(zipCar1, hit.point, transform.rotation);
                }
                for (int i = 0; i < 3; i++)
                {
                    Vector3 pos = transform.position + new Vector3(Random.Range(-10, 10) * 8, 0, Random.Range(100, 110));
                    RaycastHit hit;
                    Physics.Raycast(pos, Vector3.up * -1, out hit);
                    Instantiate(zipCar2, hit.point, transform.rotation);
                }
                break;
            // Repeats case 10's waves with lower quotas (6 missiles and 10 mortars instead of 8
            // and 20). The three later apaches also stay 100 to 109 ahead rather than 100 to 149.
            default:
                numMissile0 = 6;
                numMortar0 = 10;
                numBullet0 = 400;
                yield return new WaitForSeconds(2);
                for (int i = 0; i < 1; i++)
                {
                    Instantiate(apache, transform.position + new Vector3(Random.Range(-10, 10) * 6, 20, Random.Range(100, 110)), transform.rotation);
                }
                yield return new WaitForSeconds(4);
                for (int i = 0; i < 3; i++)
                {
                    Instantiate(apache, transform.position + new Vector3(Random.Range(-10, 10) * 6, 20, Random.Range(100, 110)), transform.rotation);
                }
                for (int i = 0; i < 6; i++)
                {
                    Vector3 pos = transform.position + new Vector3(Random.Range(-10, 10) * 8, 0, Random.Range(100, 110));
                    RaycastHit hit;
                    Physics.Raycast(pos, Vector3.up * -1, out hit);
                    Instantiate(tank, hit.point, transform.rotation);
                }
                yield return new WaitForSeconds(1);
                for (int i = 0; i < 4; i++)
                {
                    Vector3 pos = transform.position + new Vector3(Random.Range(-10, 10) * 8, 0, Random.Range(100, 110));
                    RaycastHit hit;
                    Physics.Raycast(pos, Vector3.up * -1, out hit);
                    Instantiate(zipCar1, hit.point, transform.rotation);
                }
                yield return new WaitForSeconds(1);
                for (int i = 0; i < 4; i++)
                {
                    Vector3 pos = transform.position + new Vector3(Random.Range(-10, 10) * 6, 0, Random.Range(-10, 10));
                    RaycastHit hit;
                    Physics.Raycast(pos, Vector3.up * -1, out hit);
                    Instantiate(zipCar2, hit.point, transform.rotation);
                }
                break;
        }

        // A final yield reached after whichever case ran; the coroutine finishes after it.
        yield return new WaitForSeconds(0);
    }
    /// <summary>
    /// Requires an object named Canvas with children Level, Enemy, Bullet and Missile, each holding
    /// the child looked up below. FindChild returns null for a missing name, so the chained call
    /// after it would throw. Start also requires an object named CONTROLFREAK for showGameWin
    /// later.
    /// </summary>
    void Start()
    {
        instance = this;
        // For level 3, for example, the label reads "Level 3".
        GameObject.Find("Canvas").transform.FindChild("Level").FindChild("Text").GetComponent<Text>().text = "Level " + level;
        enemyHP = GameObject.Find("Canvas").transform.FindChild("Enemy").FindChild("Image");
        bulletBar = GameObject.Find("Canvas").transform.FindChild("Bullet").gameObject;
        textBullet = bulletBar.transform.FindChild("Text").GetComponent<Text>();
        textMissile = GameObject.Find("Canvas").transform.FindChild("Missile").FindChild("Text").GetComponent<Text>();
        target = GameObject.FindWithTag("Player");
        // Both counts are reset before the coroutine starts, because some cases create enemies
        // during the StartCoroutine call itself.
        numEnemy = 0; numEnemy0 = 0;
        // Runs synchronously up to its first yield, which sets the quotas that the next three
        // lines copy. If those copies were moved above this call, they would pick up the previous
        // level's quotas, or 1, 1 and 100 before any level has run.
        StartCoroutine(calllevel());
        numMissile = numMissile0;
        numMortar = numMortar0;
        numBullet = numBullet0;
    }
    /// <summary>
    /// Waits four seconds of game time before showing the win panel, so the last kill can play out
    /// first.
    /// </summary>
    IEnumerator showGameWin()
    {
        yield return new WaitForSeconds(4);
        GameObject.Find("Canvas").transform.FindChild("GroupGameWin").gameObject.SetActive(true);
        // Deactivates the object named CONTROLFREAK, which stops all of its components while the
        // win panel is open.
        GameObject.Find("CONTROLFREAK").gameObject.SetActive(false);
        // Loads an ad through StartApp.StartAppWrapper and shows it. The second loadAd after
        // showAd requests another ad once the first is shown.
        StartApp.StartAppWrapper.loadAd();
        StartApp.StartAppWrapper.showAd();
        StartApp.StartAppWrapper.loadAd();
    }
    /// <summary>
    /// Public entry point for updating the win state. Each call made while numEnemy is zero or
    /// below starts its own showGameWin coroutine.
    /// </summary>
    public void checkWinLose()
    {
        // The comparison uses <= rather than ==, so a count that drops below zero still triggers
        // the win.
        if (numEnemy <= 0)
        {
            StartCoroutine(showGameWin());
        }
        // Float division: with 3 of 4 enemies left the bar's x scale is 0.75, and at 0 left it
        // collapses to nothing. The y and z scales stay at 1.
        enemyHP.localScale = new Vector3((float)numEnemy / numEnemy0, 1, 1);
    }
    /// <summary>
    /// Static, so callers need no instance. It raises level, saves it under the key levelcurrent,
    /// and reloads the scene named "scene". Because level is static it survives the reload, and the
    /// new Start spawns the next level's waves.
    /// </summary>
    public static void nextLevel()
    {
        level++;
        PlayerPrefs.SetInt("levelcurrent", level);
        // PlayerPrefs.Save writes the stored level out immediately instead of waiting for the
        // application to quit.
        PlayerPrefs.Save();
        Application.LoadLevel("scene");
    }
}
