/*
 * Flies a fighter at constant ground speed, 48 units per second, that wanders around the player
 * and periodically makes strafing runs, sending Shoot to its gun and throwing bombs. FixedUpdate
 * calls gotoTarget every physics step. gotoTarget switches between wandering to points 200 units
 * from the player and an attack pass governed by attacking, flystraight and flag, which are reset
 * together. The model tilts by the yaw change between steps. ApplyDamage removes the plane's 20
 * enemy points once hp runs out.
 */
using UnityEngine;
using System.Collections;

public class AIFighterPlane : MonoBehaviour {

	public int hp = 20;

	enum State {
		Idle,
		Attack,
		GotoTarget,
	}
	State state;
	float time;
	
	GameObject target;
	public Transform model;
	public GameObject gun;
	public GameObject bomb;
	public GameObject effectExplosion;
	
	// Use this for initialization
	void Start () {
		target = GameObject.FindWithTag("Player");
		
		int a = Random.Range(0,360);
		
		targetPos = target.transform.position + new Vector3(20 * Mathf.Sin(a), 0, 20 * Mathf.Cos(a));
		
		dir = targetPos - transform.position;
		dir.y = 0;
		transform.LookAt(transform.position + dir);
		state = State.GotoTarget;
		// Starting at 6 means the first new wander point comes after 2 seconds, because gotoTarget
		// retargets when time passes 8.
		time = 6;
		
		SpawEnemy.numEnemy += 20;
		SpawEnemy.numEnemy0 += 20;
	}
	
	Vector3 dir;
	Vector3 targetPos;
	
	bool shooting = false;
	
	float angleTarget = 0;
	float angle = 0;
	float angle0 = 0;
	float timeAngle = 0;

	IEnumerator shoot() {
		shooting = true;
		for(int i = 0; i < 8 ; i++) {
			gun.SendMessage("Shoot");
			
			// Only i = 0 and i = 4 throw a bomb, so each burst is 8 Shoot messages 0.1 seconds
			// apart plus 2 bombs. The force scales with the raw offset to the player, so farther
			// targets get harder throws.
			if(i%4 == 0) {
				GameObject obj = (GameObject) Instantiate(bomb, transform.position, transform.rotation);
				obj.GetComponent<Rigidbody>().AddForce((target.transform.position - transform.position) * Random.Range(200,480));
			}
			
			yield return new WaitForSeconds(0.1f);
		}
		shooting = false;
	}
	
	void attack() {
		
		if(shooting)
			return;
		
		gun.transform.LookAt(target.transform.position);
		StartCoroutine(shoot());
		
	}
	
	bool flystraight = false;
	
	bool flag = false;
	float SignedAngleBetween (Vector3 a, Vector3 b, Vector3 n) 
    { 
        // angle in [0,180] 
        float angle = Vector3.Angle(a,b); 
        float sign = Mathf.Sign(Vector3.Dot(n,Vector3.Cross(a,b))); 
     
        // angle in [-179,180] 
        float signed_angle = angle * sign; 
     
        return signed_angle; 
    } 
	
	Vector3 lastForward;
	
	bool attacking = false;
	
	float angleRotor = 0;
	void gotoTarget() {
		
		if(attacking) {
			Vector3 d = target.transform.position - transform.position;
			d.y = 0;
			float m = d.magnitude;
			// The attack pass first turns toward the player until the heading is within 6 degrees,
			// then freezes dir and flies straight. It fires once inside 100 units and returns to
			// wandering beyond 160.
			if(!flystraight) {
				dir = target.transform.position - transform.position;
				dir.y = 0;
				
				Vector3 f = transform.forward;
				f.y = 0;
				
				float turnAngle = Vector2.Angle(new Vector2(dir.x, dir.z), new Vector2(f.x,f.z));
				
				if(turnAngle < 6)
					flystraight = true;
			}
			else {
				
				if(flag) {
					if(m > 160) {
						attacking = false;
						
						flystraight = false;
						flag = false;
					}
				}
				else {
					if(m < 100) {
						attack();
						flag = true;
					}
				}
			}
			
			transform.rotation = Quaternion.Lerp(transform.rotation,
																		Quaternion.LookRotation(dir),
																		Time.deltaTime * 2);
			
		}
		else {
			dir = targetPos - transform.position;
			dir.y = 0;
			
			time += Time.deltaTime;
			
			if(time > 8) {
				time = 0;
				timeAngle = 0;
				
				lastQuat = transform.rotation;

				int a = Random.Range(0,36) * 10;
				targetPos = target.transform.position + new Vector3(200 * Mathf.Sin(a), 0, 200 * Mathf.Cos(a));
				
				
				float d0 = Vector3.Distance(targetPos, transform.position);
				while(d0 < 80) {
					a = Random.Range(0,36) * 10;
					targetPos = target.transform.position + new Vector3(200 * Mathf.Sin(a), 0, 200 * Mathf.Cos(a));
					d0 = Vector3.Distance(targetPos, transform.position);
				}

				Vector3 d00 = target.transform.position - transform.position;
				d00.y = 0;
				
				// A pass starts only when the plane is more than 180 units out.
				if(d00.magnitude > 180) {
					attacking = true;	
				}
			}
			
			transform.rotation = Quaternion.Lerp(transform.rotation,
																		Quaternion.LookRotation(dir),
																		Time.deltaTime);
		}
					
		Vector3 vector = transform.forward;
		vector.y = 0;
		
		transform.position += vector * Time.deltaTime * 48;			
		

		// The yaw change since the previous step, in degrees, times 18 becomes the model's X
		// rotation. For example, a 0.5 degree turn in one step tilts it 9 degrees.
		float v = SignedAngleBetween(lastForward, transform.forward, Vector3.up) * 18;
		
		model.localEulerAngles = new Vector3(v, 90, 0);
		
		lastForward = transform.forward;
	}
	
	Quaternion lastQuat = Quaternion.identity;
	
	// Update is called once per frame
	void FixedUpdate () {
		gotoTarget();
	}
	
	void ApplyDamage(int damage) {
		// The guard keeps a dead plane from being counted twice. With hp 20, hits of 8 leave 12,
		// then 4, then -4, and only that third hit explodes it and subtracts 20.
		if(hp <= 0)
			return;
		
		hp -= damage;
		if(hp <= 0) {
			GameObject obj = (GameObject) Instantiate(effectExplosion,transform.position, transform.rotation);
			Destroy(gameObject);
			Destroy(obj, 8);
			
			SpawEnemy.numEnemy -= 20;
			SpawEnemy.instance.checkWinLose();
		}
	}
}
