/*
 * Drives a tank to a random point near the player, then loops between two phases. It drives for a
 * random 1 to 4 seconds, then attacks: the turret slews toward the player, the gun elevates, and
 * it sends one Shoot message. Update dispatches by state. gotoTarget prepares angle0, angleTarget
 * and timeAngle, attack starts rotateGun, and rotateGun chains into shoot, which returns the tank
 * to GotoTarget. The shooting flag stays set from aiming until the shot ends. ApplyDamage ends the
 * tank on any hit and removes its 10 enemy points.
 */
using UnityEngine;
using System.Collections;

public class AITank : MonoBehaviour {

	public GameObject turret;
	public GameObject gunModel;
	
	GameObject target;

	public GameObject gun;
	
	Vector3 direction;
	
	enum State {
		Idle,
		Attack,
		GotoTarget,
		GotoNear
	}
	
	State state;
	
	public GameObject tank_dead;
	
	float timeRandom = 1;
	
	// Use this for initialization
	void Start () {
		
		state =  State.GotoNear;
		
		target = GameObject.FindWithTag("Player");
		
		targetPos = new Vector3(Random.Range(-20,20) * 4,0,Random.Range(-20,20) * 4); 
		
		Vector3 targetDir = target.transform.position + targetPos - transform.position;
		float d = Vector3.Dot(targetDir, targetPos);
		
		int tries = 0;
		// Offsets are multiples of 4 from -80 to 76 per axis. Any offset nearer than 68 to the
		// player, or with a positive dot product against the route from the tank, is redrawn, up
		// to 1000 tries.
		while( (targetPos.magnitude < 68 || d > 0) && tries++ < 1000) {
			targetPos = new Vector3(Random.Range(-20,20) * 4,0,Random.Range(-20,20) * 4); 
			targetDir = target.transform.position + targetPos - transform.position;
			d = Vector3.Dot(targetDir, targetPos);
		}
		
		targetPos = target.transform.position + targetPos ;
		
		direction = targetPos - transform.position;
		direction.Normalize();
		transform.LookAt(transform.position + direction);
		timeRandom = Random.Range(1f,4f);
		
		SpawEnemy.numEnemy += 10;
		SpawEnemy.numEnemy0 += 10;
	}
	
	float SignedAngleBetween (Vector3 a, Vector3 b, Vector3 n) 
    { 
        // angle in [0,180] 
        float angle = Vector3.Angle(a,b); 
        float sign = Mathf.Sign(Vector3.Dot(n,Vector3.Cross(a,b))); 
     
        // angle in [-179,180] 
        float signed_angle = angle * sign; 
     
        // angle in [0,360] 
        float angle360 =  (signed_angle + 180) % 360; 
     
        return angle360; 
    } 
	
	IEnumerator shoot() {
		gun.SendMessage("Shoot");
		
		yield return new WaitForSeconds(1);

		shooting = false;
		GetComponent<AudioSource>().Play();
		
		state = State.GotoTarget;
		
		timeRandom = Random.Range(1f,4f);
		
		Vector3 temp = (transform.position - target.transform.position);
		temp.y = 0;
		
		if( temp.magnitude > 100) {
			// If the tank faces straight away from the player, forward equals temp.normalized and
			// this yields -forward, so the tank turns around. In general it weights the direction
			// toward the player twice as much as the current heading.
			direction = ( 2 * temp.normalized - transform.forward) * -1f;
			direction.Normalize();
			timeRandom = 4;
		}
	}
	
	bool shooting = false;
	float angleTarget = 0;
	float angle = 0;
	float angle0 = 0;
	float timeAngle = 0;
	
	int numBulletShooting;
	
	IEnumerator rotateGun(float angleT) {
		float targetAngle = 0;
		float t = 0;
		while(t < 1f) {
			t += Time.deltaTime;
			targetAngle = angleT * t;
			gunModel.transform.localEulerAngles = new Vector3(targetAngle, 0,0); 
			yield return new WaitForSeconds(Time.deltaTime);
		}
		StartCoroutine(shoot());
	}
	
	void attack() {
		
		if(shooting)
			return;
		// At 0.4 per second the turret slew lasts 2.5 seconds, moving linearly from angle0 to
		// angleTarget.
		timeAngle += Time.deltaTime * 0.4f;
		
		if( timeAngle > 1f) {	
			shooting = true;
			Vector3 dt = target.transform.position - gunModel.transform.position + new Vector3(0,2,0);
			
			
			// The angle from straight down minus 90 is the elevation above horizontal. For
			// example, an aim point 45 degrees up gives 135 - 90 = 45. The added 2 units raise the
			// aim point.
			float targetAngle = Vector3.Angle(dt ,-Vector3.up) - 90 - gunModel.transform.eulerAngles.x;
			if(targetAngle < 0)
				targetAngle = 0;
			if(targetAngle > 65)
				targetAngle = 65;
			
			targetAngle = (targetAngle + 360)  % 360;
			StartCoroutine(rotateGun(targetAngle));
		}
		else
			angle = angle0 + (angleTarget - angle0) * timeAngle;
		
		turret.transform.localEulerAngles = new Vector3(0, angle , 0);
		
	}
	
	float timeMove = 0;
	
	void gotoTarget() {

		Vector3 d0 = transform.position - target.transform.position;
		d0.y = 0;
		
		if(d0.magnitude < 10) {
			direction = transform.right + direction;
			direction.Normalize();
			
		}
		
		timeMove += Time.deltaTime;
		if(timeMove > timeRandom) {
			timeMove = 0;
			
			numBulletShooting = 0;
			
			Vector3 newDir = target.transform.position - transform.position;
			newDir.y = 0;
			
			angle0 = turret.transform.localEulerAngles.y;
			timeAngle = 0;
			// Example: with the player due east (world yaw 90) and tank yaw 30, the turret target
			// is 60. With tank yaw 120 it is -30, wrapped to 330.
			angleTarget = SignedAngleBetween(Vector3.back, newDir, Vector3.up) - transform.rotation.eulerAngles.y;
			angleTarget = (angleTarget + 360) % 360;
			state = State.Attack;
			
			GetComponent<AudioSource>().Stop();
			
			return;
		}
		
		
		Quaternion quaternion = Quaternion.LookRotation(direction);
		
		transform.rotation = Quaternion.Lerp(transform.rotation, quaternion, Time.deltaTime);
		
		Vector3 vector = transform.forward;
		vector.y = 0;
		
		transform.position += vector * Time.deltaTime * 6.5f;
		
		// While driving, the turret and gun drift back to their rest rotation, so the next slew
		// starts near zero.
		turret.transform.localRotation = Quaternion.Lerp(turret.transform.localRotation,Quaternion.identity, 
														 Time.deltaTime);
		
		gunModel.transform.localRotation =  Quaternion.Lerp(gunModel.transform.localRotation,Quaternion.identity, 
															Time.deltaTime);
	}
	
	void gotoNear() {
				Vector3 d0 = transform.position - targetPos;
		d0.y = 0;
		
		if(d0.magnitude < 10) {
			state = State.GotoTarget;
			direction = new Vector3(Random.Range(-1f,1f),0,Random.Range(-1f,1f));
			direction.Normalize();
			return;
		}
		
		Quaternion quaternion = Quaternion.LookRotation(direction);
		
		transform.rotation = Quaternion.Lerp(transform.rotation, quaternion, Time.deltaTime);
		
		Vector3 vector = transform.forward;
		vector.y = 0;
		
		transform.position += vector * Time.deltaTime * 6.5f;		
		
	}
	
	Vector3 targetPos;
	
	// Update is called once per frame
	void Update () {
		
		switch(state) {
		case State.GotoNear : gotoNear(); break;
		case State.Attack : attack(); break;
		case State.GotoTarget : gotoTarget(); break;
		}
	}
	
	void ApplyDamage(int damage) {
		// The wreck spawns turned 180 degrees. Its body and turret parts, found by name, get
		// upward forces, and the turret also gets a random spin. The wreck is removed after 8
		// seconds.
		GameObject obj = (GameObject) Instantiate(tank_dead,transform.position, transform.rotation * Quaternion.Euler(new Vector3(0,180,0)));
		
		
		
		obj.transform.FindChild("Car_Body").GetComponent<Rigidbody>().AddForce(400000 * new Vector3(0,1,0.1f));
		
		obj.transform.FindChild("Turret").GetComponent<Rigidbody>().AddForce(400000 * new Vector3(0.5f ,1, 0.1f));
		obj.transform.FindChild("Turret").GetComponent<Rigidbody>().AddTorque(Random.Range(300000,400000) * new Vector3(1,1f,0.5f));
		
		Destroy(gameObject);
		Destroy(obj, 8);
		
		SpawEnemy.numEnemy -= 10;
		SpawEnemy.instance.checkWinLose();
	
	
	}
}
