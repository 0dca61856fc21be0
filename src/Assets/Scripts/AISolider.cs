/*
 * Moves one soldier through a state machine that FixedUpdate dispatches each physics step. The
 * states cover leaving a carrier, running at the player, sidestepping to a random point, and timed
 * shooting or a grenade throw. The shared time field drives both the 3-second re-decision in
 * runToTarget and the 8-second attack window. The shooting flag, held for 3 seconds by each action
 * coroutine, keeps actions from overlapping. Both death paths replace the soldier with a posed
 * ragdoll and decrement SpawEnemy.numEnemy once, guarded by isDead.
 */
using UnityEngine;
using System.Collections;

public class AISolider : MonoBehaviour {
	
	GameObject target;

	enum State {
		Start,
		Run,
		RunToTarget,
		GotoTargetRandom,
		Attack,
		Crouch_Shoot,
		Shoot_mp5,
		ThrowGrenade
	}
	
	State state;
	bool shooting;
	float time = 0;
	
	public Vector3 posRandom;
	
	Vector3 direction;
	bool isDead = false;
	bool fromCar = false;
	
	public AudioClip sound;
	public AudioClip soundDie;
	
	public GameObject Flash;
	
	public GameObject objDead;
	
	public GameObject grenade;
	
	int timeFlash = 0;
	
	void Start () {
		GetComponent<Rigidbody>().freezeRotation = true;
		GetComponent<Animation>()["run"].wrapMode = WrapMode.Loop;
		GetComponent<Animation>()["run"].speed = 2;
		
		GetComponent<Animation>()["shoot"].wrapMode = WrapMode.Once;
		
		GetComponent<Animation>()["shoot_mp5"].wrapMode = WrapMode.Once;
		GetComponent<Animation>()["crouch_shoot"].wrapMode = WrapMode.Once;
		
		target = GameObject.FindWithTag("Player");
		GetComponent<Animation>().Play("run");
		
		// AICar calls setStartState right after Instantiate, before this Start runs, so fromCar
		// stops the Start state from being overwritten with Run.
		if(!fromCar)
			state = State.Run;
	}
	
	public void setStartState(Vector3 dir) {
		posRandom = transform.position + dir;
		state = State.Start;
		fromCar = true;
	}
	
	void gotoTarget() {
		direction = target.transform.position - transform.position;
		direction.y = 0;
		if(direction.magnitude < 25) {
			state = State.GotoTargetRandom;
			int d = Random.Range(-200,200);
			if(d == 0)
				d = 1;
			// The sidestep point is perpendicular to the line to the player. With the player 20
			// units away and d = 100, the offset is 20 x 100 x 0.005 = 10 units. Zero d is
			// replaced by 1 so the offset is never zero.
			posRandom = transform.position + Vector3.Cross(direction, Vector3.up) * d * 0.005f;
			GetComponent<Animation>().Play("run");
		}
		transform.position += direction.normalized * Time.deltaTime * 2;
		transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(direction), Time.deltaTime);
	}
	
	void runToTarget() {
		direction = target.transform.position - transform.position;
		direction.y = 0;
		
		// Within 6 units the soldier stops and throws a grenade. Otherwise, every 3 seconds r from
		// 0 to 3 picks Attack for 1, Crouch_Shoot for 2, and Shoot_mp5 for 0 or 3.
		if(direction.magnitude < 6) {
			state = State.ThrowGrenade;
		}
		else {
			time += Time.deltaTime;
			if(time > 3) {
				time = 0;
				int r = Random.Range(0,4);
				switch(r) {
				case 1: state = State.Attack; break;
				case 2: state = State.Crouch_Shoot ; break;
				  default: state = State.Shoot_mp5; break;
				}
			}	
			
			transform.position += direction.normalized * Time.deltaTime * 2;
			transform.rotation = Quaternion.LookRotation(direction);
		}
	}
	
	void gotoTargetRandom() {
		Vector3 d = posRandom - transform.position;
		d.y = 0 ;
		
		if(d.magnitude < 1) {
			// Attack is the default when r below comes out 0, since that switch has no case for 0.
			// r above 50 covers 49 of the 100 values.
			state = State.Attack;
			direction = target.transform.position - transform.position;
			direction.y = 0;
			int r = Random.Range(0,100);
			if(r > 50) {
				time = 0;
				state = State.RunToTarget;	
				GetComponent<Animation>().Play("run");
			}
			else {
				r = Random.Range(0,4);
				switch(r) {
				case 1: state = State.Attack; break;
				case 2: state = State.Crouch_Shoot ; break;
				case 3: state = State.Shoot_mp5; break;
				}
				GetComponent<Animation>().Play("idle");
			}
		}
		else {
			transform.position += d.normalized * Time.deltaTime * 2;
			transform.rotation = Quaternion.LookRotation(d);
		}
	}
	
	void goOutTheZipCar() {
		Vector3 d = posRandom - transform.position;
		d.y = 0;
		
		if(d.magnitude < 1) {
			state = State.Run;
		}
		
		transform.position += d.normalized * Time.deltaTime * 2;
		transform.rotation = Quaternion.LookRotation(d);
		
	}
	
	IEnumerator shoot() {
		
		shooting = true;
		
		GetComponent<Animation>().Play("shoot");
		yield return new WaitForSeconds(3);
		
		shooting = false;
	}
	
	IEnumerator crouch_shoot() {
		shooting = true;
		GetComponent<Animation>().Play("crouch_shoot");
		yield return new WaitForSeconds(3);
		
		shooting = false;
	}
	
	IEnumerator shoot_mp5() {
		shooting = true;
		GetComponent<Animation>().Play("shoot_mp5");
		yield return new WaitForSeconds(3);
		
		shooting = false;
	}
	
	
	IEnumerator throwGrenade() {
		shooting = true;
		GetComponent<Animation>().Play("throw");
		
		GameObject obj = (GameObject) Instantiate(grenade, transform.position + new Vector3(0,1,0), transform.rotation);
		// new Vector3(0,1,0).normalized is just up, so the throw goes along forward plus up, about
		// 45 degrees upward when forward is level.
		obj.GetComponent<Rigidbody>().AddForce((transform.forward + new Vector3(0,1,0).normalized) * 100);
		Destroy(obj, 6);
		
		yield return new WaitForSeconds(3);
		
		shooting = false;
	}
	
	void attack() {
		
		time += Time.deltaTime;
		
		// After 8 seconds in an attack state, the soldier either heads to a fresh sidestep point
		// built from the stored direction or runs straight at the player.
		if(time > 8) {
			time = 0;
			GetComponent<Animation>().Play("run");
			int r = Random.Range(0,100);
			if(r > 50) {
				state = State.GotoTargetRandom;
				
				int d = Random.Range(-200,200);
				if(d == 0)
					d = 1;
				posRandom = transform.position + Vector3.Cross(direction, Vector3.up) * d * 0.005f;
				
			
			}
			else {
				state = State.RunToTarget;	
			}
		}
		transform.rotation = Quaternion.LookRotation(direction);
		
		if(shooting)
			return;
		
		// The same FixedUpdate decrements timeFlash from 1 to 0, so the flash is hidden on the
		// next step unless another shot renews it.
		timeFlash = 1;
		
		if(Flash) {
			Flash.GetComponent<Renderer>().enabled  = true;
			Flash.transform.LookAt(Camera.main.transform);
		}
		
		switch(state) {
		case State.Attack : StartCoroutine(shoot()); break;
		case State.Crouch_Shoot : StartCoroutine(crouch_shoot()); break;
		case State.Shoot_mp5 : StartCoroutine(shoot_mp5()); break;
		// The grenade case returns before the shot sound and the 2 damage, so only gun states hurt
		// the player, once per 3-second coroutine.
		case State.ThrowGrenade : StartCoroutine(throwGrenade()); return;
		}
		
		AudioSource.PlayClipAtPoint(sound, transform.position);
		target.GetComponent<EnemyDamage>().damage(2);
	}
	

	
	void FixedUpdate () {
		switch(state) {
		case State.Start : goOutTheZipCar(); break;
		case State.Run : gotoTarget(); break;
		case State.RunToTarget : runToTarget(); break;
		case State.GotoTargetRandom : gotoTargetRandom(); break;
		case State.Attack : 
		case State.Crouch_Shoot : 
		case State.Shoot_mp5 :
		case State.ThrowGrenade :
			attack();
			break;
		}
		
		if(Flash) {
		if(timeFlash > 0) {
			timeFlash--;
			
		}
		else {
			Flash.GetComponent<Renderer>().enabled  = false;
		}
		}
	}
	
	public void ApplyForceExplosion(float force, Vector3 pos, float radius, float upwardModifier) {
		if(isDead)
			return;
		isDead = true;
		
		GameObject obj = (GameObject) Instantiate(objDead, transform.position,transform.rotation);
		CopyTransformsRecurse(transform, obj.transform);
		Destroy(gameObject);
		Destroy(obj, 8);
		
		obj.transform.FindChild("Bip01").FindChild("Bip01 Pelvis").GetComponent<Rigidbody>().AddExplosionForce(force,pos,radius, upwardModifier);
		
		AudioSource.PlayClipAtPoint(soundDie, transform.position);
		
		SpawEnemy.numEnemy --;
		SpawEnemy.instance.checkWinLose();
		
		
	}
	
	void ApplyDamage(int damage) {
		if(isDead)
			return;
		isDead = true;
		
		GameObject obj = (GameObject) Instantiate(objDead, transform.position,transform.rotation);
		CopyTransformsRecurse(transform, obj.transform);
		Destroy(gameObject);
		Destroy(obj, 8);
		
		AudioSource.PlayClipAtPoint(soundDie, transform.position);
		
		SpawEnemy.numEnemy --;
		SpawEnemy.instance.checkWinLose();
	}
	
    static void CopyTransformsRecurse (Transform src, Transform dst)
    {
        dst.position = src.position;
        dst.rotation = src.rotation;
		
        // For looping, iterate over all children as well
        foreach (Transform child in dst)
        {
            // Children are matched by name one level at a time. A dst child with no same-named src
            // child keeps its pose, and its subtree is skipped.
            Transform curSrc = src.Find(child.name);
            if (curSrc)
                CopyTransformsRecurse(curSrc, child);
        }
    }
}
