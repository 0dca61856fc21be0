/*
 * Drives a troop carrier from its spawn point to a random spot near the player and unloads
 * soldiers there, keeping the shared enemy counters in step with the soldiers still on board.
 * Start picks and checks the drop point. Update steers toward it through gotoNear while soldiers
 * remain. Reaching the point starts the shoot coroutine, which spawns each soldier and then sets
 * haveSolider false, so Update stops driving. ApplyDamage takes off SpawEnemy.numEnemy only the
 * soldiers not yet spawned, because each spawned AISolider subtracts itself when it dies.
 */
using UnityEngine;
using System.Collections;

public class AICar : MonoBehaviour {

	public GameObject target;
	
	public GameObject solider;
	
	Vector3 direction;
	
	enum State {
		GotoNear,
		Attack,
		GotoTarget
	}
	
	
	State state;
	
	public GameObject effect;
	
	float SignedAngleBetween (Vector3 a, Vector3 b, Vector3 n) 
    { 
        // angle in [0,180] 
        float angle = Vector3.Angle(a,b); 
        // The sign of the cross product's part along n gives the turn side. With n = up, a =
        // forward and b = right give +90. Mathf.Sign(0) yields 1, so parallel vectors count as
        // positive.
        float sign = Mathf.Sign(Vector3.Dot(n,Vector3.Cross(a,b))); 
     
        // angle in [-179,180] 
        float signed_angle = angle * sign; 
     
        return signed_angle; 
    } 
	
	// Use this for initialization
	void Start () {
		state =  State.GotoNear;	
		target = GameObject.FindWithTag("Player");
		
		// Int Random.Range excludes its upper bound, so each axis is a multiple of 4 from -40 to
		// 36 around the player.
		targetPos = new Vector3(Random.Range(-10,10) * 4,0,Random.Range(-10,10) * 4); 
		
		Vector3 targetDir = target.transform.position + targetPos - transform.position;
		float angle = SignedAngleBetween(targetDir, targetPos,Vector3.up);
		
		int tries = 0;
		// Redraws offsets nearer than 25 to the player, or whose direction lies within 12 degrees
		// of the car's line to the drop point. After 1000 retries the last draw is kept.
		while( (targetPos.magnitude < 25 || ( angle > -12 && angle < 12)) && tries++ < 1000) {
			targetPos = new Vector3(Random.Range(-10,10) * 4,0,Random.Range(-10,10) * 4); 
			targetDir = target.transform.position + targetPos - transform.position;
			angle = SignedAngleBetween(targetDir, targetPos,Vector3.up);
		}
		
		targetPos = target.transform.position + targetPos ;
		
		direction = targetPos - transform.position;
		direction.Normalize();
		transform.LookAt(transform.position + direction);
		timeRandom = Random.Range(1f,4f);
		
		distanceAddSolider = 8;
		
		SpawEnemy.numEnemy += numSolider;
		SpawEnemy.numEnemy0 += numSolider;	
	}
	
	bool haveSolider = true;
	
	int numSolider = 5;
	
	IEnumerator shoot() {
		
		if(haveSolider) {
			while(numSolider > 0) {
				GameObject obj = (GameObject) Instantiate(solider, transform.position, transform.rotation);
				// Each soldier first walks to a point 8 units behind the car, with up to 2 units
				// of jitter per axis. setStartState runs before the soldier's own Start, so it
				// begins in its exit state.
				obj.GetComponent<AISolider>().setStartState(-8 * transform.forward + new Vector3(Random.Range(-2,2),0,Random.Range(-2,2)));
				numSolider--;
				yield return new WaitForSeconds(0.8f);
			}
			haveSolider = false;
			GetComponent<AudioSource>().Stop();	
		}
		
		shooting = false;
		state = State.GotoTarget;
		timeRandom = Random.Range(1f,4f);
		
		Vector3 temp = (transform.position - target.transform.position);
		temp.y = 0;
		
		if( temp.magnitude > 100) {
			direction = ( 2 * temp.normalized - transform.forward) * -1f;
			direction.Normalize();
			timeRandom = 4;
		}
	}
	
	bool shooting = false;
	float timeRandom = 1;
	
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
			state = State.Attack;
			return;
		}
		
		Quaternion quaternion = Quaternion.LookRotation(direction);
		
		transform.rotation = Quaternion.Lerp(transform.rotation, quaternion, Time.deltaTime);
		
		Vector3 vector = transform.forward;
		vector.y = 0;
		
		transform.position += vector * Time.deltaTime * 6f;			
	}
	
	void gotoNear() {
		Vector3 d0 = transform.position - targetPos;
		d0.y = 0;
		
		if(d0.magnitude < distanceAddSolider) {
			state = State.GotoTarget;
			direction = new Vector3(Random.Range(-1f,1f),0,Random.Range(-1f,1f));
			direction.Normalize();
			StartCoroutine(shoot());
			return;	
		}
		
		Quaternion quaternion = Quaternion.LookRotation(direction);
		
		transform.rotation = Quaternion.Lerp(transform.rotation, quaternion, Time.deltaTime);
		
		Vector3 vector = transform.forward;
		vector.y = 0;
		
		transform.position += vector * Time.deltaTime * 8.5f;			
	}
	
	float timeMove = 0;
	
	Vector3 targetPos;
	int distanceAddSolider;
	
	// Update is called once per frame
	void Update () {
		if(!haveSolider)
			return;
		
		switch(state) {
		case State.GotoNear : gotoNear(); break;
		case State.GotoTarget : break;
		}
		

	}
	
	void ApplyDamage(int damage) {
		// Any call destroys the car whatever the damage value, and the effect object lives 8
		// seconds. While haveSolider is true, numSolider equals exactly the soldiers never
		// spawned.
		GameObject obj = (GameObject) Instantiate(effect,transform.position, transform.rotation);
		Destroy(gameObject);
		Destroy(obj, 8);
		
		if(haveSolider) {
			SpawEnemy.numEnemy -= numSolider;
			SpawEnemy.instance.checkWinLose();
		}
	}
}
