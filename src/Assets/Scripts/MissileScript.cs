/*
 * Homing missile. Each fixed step it searches for the nearest object tagged "Plane" inside a
 * forward cone and range, points straight at a spot ahead of it, and releases the lock when the
 * target leaves the cone. Speed rises every step toward SpeedMax. It lives at most 6 seconds.
 * Hitting anything but particles and bullets plays a sound, spawns an effect, damages enemies and
 * planes, and pushes nearby AISolider objects. SpawEnemy.numMissileActive is raised on start and
 * lowered when the missile is removed.
 */
using UnityEngine;
using System.Collections;

public class MissileScript : MonoBehaviour {
    public int Damage = 20;
    public float Speed = 100;
    public float SpeedMax = 200;
    public float SpeedMult = 10;
    public float ExplosionRadius = 20;
    public float ExplosionForce = 1000;
    public AudioClip soundEffect;

    public GameObject effect;

    GameObject target;
    bool locked;

    public float damping = 3;
    public float distanceLock = 100;


    public float targetlockdirection = 0.6f;

    // Use this for initialization
    void Start () {
        target = null;
        SpawEnemy.numMissileActive ++;
        StartCoroutine(DestroyMissile(6));
    }

    IEnumerator DestroyMissile(float time)
    {        
        yield return new WaitForSeconds(time);
        if (gameObject != null)
        {
            SpawEnemy.numMissileActive--;
        }
        Destroy(gameObject);        
    }
	
	// Update is called once per frame
	void FixedUpdate () {
        if (target == null)
        {
            // Starts at int.MaxValue so the first candidate always becomes the nearest.
            float nearestDistance = int.MaxValue;
            GameObject[] plane = GameObject.FindGameObjectsWithTag("Plane");

            if (plane.Length > 0)
            {
                for (int i = 0; i < plane.Length; i++)
                {
                    Vector3 dir = plane[i].transform.position - transform.position;
                    float dotdirect = Vector3.Dot(dir.normalized, transform.forward);
                    // 0.6 is a cosine, giving about a 53 degree half-angle cone around the
                    // missile's nose.
                    if (dotdirect > targetlockdirection)
                    {
                        float distance = dir.magnitude;
                        if (distanceLock > distance)
                        {
                            if (nearestDistance > distance)
                            {
                                nearestDistance = distance;
                                target = plane[i];
                            }
                            locked = true;
                        }
                    }
                }
            }
        }

        if (target)
        {
            // Leads the target by 3.5 units along its forward.
            Vector3 targetDir = target.transform.position - transform.position + target.transform.forward * 3.5f;


            // Turns instantly each step rather than easing toward the target.
            transform.rotation = Quaternion.LookRotation(targetDir);

            //mat nguoi choi, bi an mat khoi tam nguoi choi thi dung lai
            Vector3 dir2 = (target.transform.position - transform.position).normalized;  
            float dotdirect2 = Vector3.Dot(dir2, transform.forward);            
            // Measured against the target itself rather than the lead point, so a lock can drop
            // and be picked up again on the next scan.
            if (dotdirect2 < targetlockdirection)
            {
                target = null;
            }            
        }



        if (Speed < SpeedMax)
        {
            // SpeedMult is added per fixed step, so starting from 100 with a step of 10 it reaches
            // 200 after 10 steps.
            Speed += SpeedMult;
        }

        // Velocity is scaled by deltaTime, so Speed 200 at a 0.02 s step gives 4 units per second.
        GetComponent<Rigidbody>().velocity = transform.forward * Speed * Time.deltaTime;
    }

    void ExplosionDamage()
    {
        // Only AISolider objects are pushed; other colliders in the radius are skipped.
        foreach (Collider hit in Physics.OverlapSphere(transform.position, ExplosionRadius))
        {
            if (!hit)
            {
                continue;
            }
            if (hit.gameObject.tag != "Particle" && hit.gameObject.tag != "Bullet"){
                if (hit.gameObject.GetComponent<AISolider>())
                    {
                        hit.gameObject.GetComponent<AISolider>().ApplyForceExplosion(ExplosionForce, transform.position, ExplosionRadius, 3f);
                    }
            }

        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag != "Particle" && collision.gameObject.tag != "Bullet")
        {
            AudioSource.PlayClipAtPoint(soundEffect, transform.position);
            Destroy(gameObject);

            SpawEnemy.numMissileActive--;

            GameObject effect2 = (GameObject)Instantiate(effect, transform.position, transform.rotation);
            Destroy(effect2, 4);
                   
            // SendMessage with DontRequireReceiver lets the missile hit targets that have no
            // ApplyDamage without error.
            if (collision.gameObject.tag == "Enemy" || collision.gameObject.tag == "Plane")
            {
                collision.gameObject.SendMessage("ApplyDamage", Damage, SendMessageOptions.DontRequireReceiver);
            }
            ExplosionDamage();
        }
        

    }
}
