/*
 * Drives an enemy vehicle through a per-frame state machine. Start picks a drop point near the
 * player and faces it, and GotoNear drives there. GotoTarget wanders for a random 1 to 4 seconds,
 * then Attack waits and runs the moveToShoot and shoot coroutines, which hand control back to
 * GotoTarget. The first attack unloads all carried soldiers, and later ones fire eight-shot bursts
 * through the gun object. Start adds the carried soldiers plus 5 to the shared SpawEnemy counters,
 * and ApplyDamage takes its share back off.
 */
using UnityEngine;
using System.Collections;

public class AIZipCar : MonoBehaviour {
    enum State {
        GotoNear,
        Attack,
        GotoTarget,
    };
    public GameObject target;
    public GameObject solider;
    public GameObject gun;
    private Vector3 direction;
    private State state = State.GotoNear;
    private float timeRandom = 1;
    private bool haveSolider = true;
    private int numSolider = 5;
    public GameObject effect;


    // Use this for initialization
    void Start () {
                
        state = State.GotoNear;
        
        target = GameObject.FindWithTag("Player");

        // Each axis is a multiple of 4 from -40 to 36, since the integer Random.Range excludes its
        // upper bound.
        targetPos = new Vector3(Random.Range(-10, 10) * 4, 0, Random.Range(-10, 10) * 4);
        Vector3 distance = (target.transform.position + targetPos) - transform.position;

        float angle = SignedAngleBetween(distance, targetPos, Vector3.up);

        int tries = 0;
        // Rerolls until the offset is at least 25 from the player and the approach path is more
        // than 12 degrees off the offset direction, giving up after 1000 tries and keeping the
        // last roll.
        while ((targetPos.magnitude < 25 || (angle > -12 && angle < 12)) && tries++ < 1000)
        {
            targetPos = new Vector3(Random.Range(-10, 10) * 4, 0, Random.Range(-10, 10) * 4);
            distance = (target.transform.position + targetPos) - transform.position;
            angle = SignedAngleBetween(distance, targetPos, Vector3.up);
        }       

        // Turns the offset into a fixed world point; the player's later movement does not change
        // it.
        targetPos = target.transform.position + targetPos;        
        direction = (targetPos - transform.position);
        direction.Normalize();
        transform.LookAt(transform.position + direction);        

        timeRandom = Random.Range(1f, 4f);
        

        // Arrival radius for gotoNear: once within 8 horizontal units of the drop point, the car
        // starts wandering.
        distanceAddSolider = 8;
             

        SpawEnemy.numEnemy += numSolider;
        SpawEnemy.numEnemy += 5;
        SpawEnemy.numEnemy0 += numSolider;
        SpawEnemy.numEnemy0 += 5;
    }

    /// <summary>
    /// Unsigned angle (0 to 180) signed by the side of the normal the cross product falls on; for a
    /// = forward, b = right and n = up the cross is up, so the result is +90. Parallel vectors come
    /// out positive because Mathf.Sign(0) is 1.
    /// </summary>
    float SignedAngleBetween(Vector3 a, Vector3 b, Vector3 n)
    {
        float angle = Vector3.Angle(a, b);
        float sign = Mathf.Sign(Vector3.Dot(n, Vector3.Cross(a, b)));

        float signed_angle = angle * sign;
        return (signed_angle);
    }

    private Vector3 targetPos;

    private IEnumerator moveToShoot()
    {
        // Aims the gun 1.5 units above the player's pivot, then waits a second before firing.
        gun.transform.LookAt(target.transform.position + new Vector3(0, 1.5f,0));
        
        yield return new WaitForSeconds(1f);

        StartCoroutine(shoot());        
    }
        
    private bool shooting;


    private IEnumerator shoot()
    {        
        // Soldiers are dropped only on the first shoot; every later call fires a burst instead.
        if (haveSolider)
        {
            while (numSolider > 0)
            {
                GameObject obj = (GameObject) Instantiate(solider, transform.position, transform.rotation);
                // Start state is 8 units behind the car plus -2 to 1 units of integer jitter on x
                // and z.
                obj.GetComponent<AISolider>().setStartState((-8) * transform.forward + new Vector3(Random.Range(-2, 2),0, Random.Range(-2,2)));
                numSolider --;
                yield return new WaitForSeconds(0.8f);
            }
            haveSolider = false;
        }
        else
        {
            numBulletShooting = 0;
            while (numBulletShooting < 8)
            {
                numBulletShooting++;
                gun.SendMessage("Shoot");
                yield return new WaitForSeconds(0.1f);
            }
        }

        // Clearing shooting lets attack() start a new shot the next time the state returns to
        // Attack.
        shooting = false;
        state = State.GotoTarget;
        timeRandom = Random.Range(1f, 4f);

        //qua xa trung tam thi quay ve chu dong tu sat vao                      
        Vector3 temp = transform.position - target.transform.position;
        temp.y = 0;
        if (temp.magnitude > 100)
        {
            // temp points from the player to the car, so this gives forward minus twice that,
            // turning the car back toward the player; the fixed 4 second wander gives it time to
            // close in.
            direction = (temp.normalized * 2 - transform.forward) * (-1);
            direction.Normalize();
            
            timeRandom = 4;
        }
    }

    private float angleTarget;
    private float angle;
    private float angle0;
    private float timeAngle;


    private int numBulletShooting;

    private void attack()
    {
        // Holds the state while a moveToShoot or shoot coroutine is running.
        if (shooting) return;

        // At 0.4 per second the first attack waits 2.5 s. timeAngle is only ever increased, so
        // later Attack states start shooting on their first frame.
        timeAngle += Time.deltaTime * 0.4f;
        if (timeAngle > 1)
        {
            shooting = true;

            StartCoroutine(moveToShoot());
        }
        else {
            angle =  angle0 + (angleTarget - angle0) * timeAngle;            
        }

    }

    


    private float timeMove;

    private int distanceAddSolider = 0;

    private void gotoTarget()
    {

        //go away all player
        Vector3 _distance = transform.position - target.transform.position;
        _distance.y = 0;
        // Within 10 units of the player, the heading is bent toward the car's right each frame,
        // steering it around the player.
        if (_distance.magnitude < 10)
        {
            direction = transform.right + direction;
            direction.Normalize();
        }
        timeMove += Time.deltaTime;
        if (timeMove > timeRandom) { 
            timeMove = 0;

            state = State.Attack;            
            return;            
        }
        Quaternion endRotation = Quaternion.LookRotation(direction);
        // Lerp by deltaTime turns gradually toward direction. Movement follows the current
        // flattened forward rather than direction itself, so the car drives in arcs.
        transform.rotation = Quaternion.Lerp(transform.rotation, endRotation, Time.deltaTime);
        Vector3 fwd = transform.forward;
        fwd.y = 0;
        transform.position += fwd * Time.deltaTime * 6;
    } 

    private void gotoNear()
    {
        Vector3 distance = transform.position - targetPos;
        distance.y = 0;


        if (distance.magnitude < distanceAddSolider)
        {
            state = State.GotoTarget;

            direction = new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f));
            direction.Normalize();
            return;
        }

        Quaternion endRotation = Quaternion.LookRotation(direction);
        transform.rotation = Quaternion.Lerp(transform.rotation, endRotation, Time.deltaTime);
        Vector3 fwd = transform.forward;
        fwd.y = 0;
        transform.position += fwd * Time.deltaTime * 8.5f;
    }

    // Update is called once per frame
    void Update () {
        
        // After Start, state changes only inside these handlers and the shoot coroutine.
        switch (state)
        {
            case State.GotoNear:
                gotoNear();
                break;

            case State.Attack:
                attack();
                break;

            case State.GotoTarget:
                gotoTarget();
                break;
        }
        

    }

    /// <summary>
    /// Any hit destroys the car regardless of damage; the explosion object is removed after 8
    /// seconds.
    /// </summary>
    void ApplyDamage(int damage)
    {
        GameObject effect2 = (GameObject)Instantiate(effect, transform.position, transform.rotation);
        Destroy(gameObject);
        Destroy(effect2, 8);

        // Removes the 5 added for the car and only the soldiers still aboard, then asks SpawEnemy
        // to re-evaluate win or lose.
        SpawEnemy.numEnemy -= numSolider;
        SpawEnemy.numEnemy -= 5;
        SpawEnemy.instance.checkWinLose();
    }
}
