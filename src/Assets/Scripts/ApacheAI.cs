/*
 * Flies a helicopter enemy in two alternating states driven from FixedUpdate. GotoTarget flies to
 * a point on a circle around the player. Attack then closes in while turning toward the player for
 * 6 seconds and starts the shoot coroutine, which aims, fires eight shots and picks a new, wider
 * waypoint. Both movement states bank the model by the yaw change since the previous step, kept in
 * lastForward. ApplyDamage counts down hp and removes the 15 that Start added to SpawEnemy's
 * counters.
 */
using UnityEngine;
using System.Collections;

public class ApacheAI : MonoBehaviour {
    public int hp = 20;

    public Transform model;
    public Transform mainRotor;
    public Transform tailRotor;
    public GameObject gun;
    enum State {
        Idle,
        Attack,
        GotoTarget,
    };

    private State state;
    private float time = 0;
    private GameObject target;
    private Vector3 dir;
    private Vector3 targetPos;
    private bool shooting = false;
    private float angleTarget;
    private float angle;
    private float angle0;
    private float timeAngle;
    private Vector3 lastForward;

    public GameObject effectExplosion;

    Quaternion lastQuat = Quaternion.identity;
    // Use this for initialization
    void Start () {
        target = GameObject.FindWithTag("Player");

        int randAngle = Random.Range(0, 360);
        // The first waypoint lies 20 units from the player, in a direction set by randAngle fed to
        // Sin and Cos.
        targetPos = target.transform.position + new Vector3(20*Mathf.Sin(randAngle), 0, 20*Mathf.Cos(randAngle));

        dir = targetPos - transform.position;
        dir.y = 0;
        transform.LookAt(transform.position + dir);

        lastForward = transform.forward;

        state = State.GotoTarget;

        SpawEnemy.numEnemy += 15;
        SpawEnemy.numEnemy0 += 15;
    }

    private IEnumerator shoot()
    {
        float time = 0;
        while (time < 2)
        {
            // For 2 seconds the whole body turns toward the player, including pitch, while the
            // model's bank is held level.
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(target.transform.position - transform.position), Time.deltaTime * 2);
            time += Time.deltaTime;
            model.localEulerAngles = new Vector3(0, 0, 0);
            yield return new WaitForSeconds(Time.deltaTime);
        }

        for (int v = 0; v < 8; v++)
        {
            gun.SendMessage("Shoot");
            yield return new WaitForSeconds(0.1f);
        }

        // The next waypoint is 80 units out, so the helicopter moves away before coming back to
        // attack.
        int randAngle = Random.Range(0, 360);
        targetPos = target.transform.position + new Vector3(80 * Mathf.Sin(randAngle), 0, 80 * Mathf.Cos(randAngle));

        state = State.GotoTarget;
        // shooting is cleared last so attack() cannot start a second coroutine while this one
        // runs.
        shooting = false;
    }

    private void attack()
    {
        if (shooting)
        {
            return;
        }
                
        timeAngle += Time.deltaTime;

        // gotoTarget resets timeAngle to 0 on entering Attack, so each attack run lasts 6 seconds
        // of fixed steps.
        if (timeAngle > 6)
        {
            shooting = true;            
            StartCoroutine(shoot());
        } else {
            Vector3 fwd = transform.forward;
            fwd.y = 0;
            transform.position += fwd * Time.deltaTime * 18;

            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(target.transform.position - transform.position), Time.deltaTime * 0.5f);

            
            // Bank is -20 times the yaw change this step; turning 0.5 degrees right gives a roll
            // of -10 degrees.
            angle = SignedAngleBetween(lastForward, transform.forward, Vector3.up) * -20;
            model.localEulerAngles = new Vector3(0, 0, angle);
            lastForward = transform.forward;                        
        }

    }

    private void gotoTarget()
    {
        dir = targetPos - transform.position;
        dir.y = 0;
        float distance = dir.magnitude;

        // Arrival is measured on the horizontal plane only.
        if (distance < 10)
        {
            timeAngle = 0;
            lastQuat = transform.rotation;
            

            state = State.Attack;
            return;
        }
                
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(dir), Time.deltaTime);
        Vector3 fwd = transform.forward;
        fwd.y = 0;
        transform.position += fwd * Time.deltaTime * 25;

        
        angle = SignedAngleBetween(lastForward, transform.forward, Vector3.up) * -20;
        model.localEulerAngles = new Vector3(0, 0, angle);
        lastForward = transform.forward;
        
    }

    float SignedAngleBetween(Vector3 a, Vector3 b, Vector3 n)
    {
        float angle = Vector3.Angle(a, b);
        float sign = Mathf.Sign(Vector3.Dot(n, Vector3.Cross(a, b)));

        float signed_angle = angle * sign;
        return (signed_angle);
    }

    private float angleRotor = 0;

    // Update is called once per frame
    void FixedUpdate () {
        // Rotors turn 200 degrees per fixed step in every state.
        angleRotor += 200;
        mainRotor.localEulerAngles = new Vector3(0, 0, angleRotor);
        tailRotor.localEulerAngles = new Vector3(0, 270, angleRotor);

        // Idle has no case here.
        switch (state)
        {
            case State.Attack:
                attack();
            break;
            case State.GotoTarget:
                gotoTarget();
            break;
        }
    }

    void ApplyDamage(int damage)
    {
        // The guard keeps a hit after death from spawning another explosion or subtracting the
        // count twice.
        if (hp <= 0) return;

        hp -= damage;
        if (hp <= 0)
        {
            GameObject effect2 = (GameObject)Instantiate(effectExplosion, transform.position, transform.rotation);
            Destroy(gameObject);
            Destroy(effect2, 8);

            SpawEnemy.numEnemy -= 15;
            SpawEnemy.instance.checkWinLose();
        }
    }
}
