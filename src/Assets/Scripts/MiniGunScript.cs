/*
 * Fires projectiles when a "Shoot" message arrives, at most once per fireRate seconds, drawing
 * from the ammo count shared through SpawEnemy and updating its text. Each shot adds random
 * spread, pushes the spawned missile forward with ForceShoot and tags it with Owner. It also
 * flashes a muzzle sprite and light and adds spin to the barrel model, which FixedUpdate winds
 * down.
 */
using UnityEngine;

public class MiniGunScript : MonoBehaviour {
    public GameObject missile;
    public float FlashSize = 0.5f;
    public int noise;
    public GameObject Owner;

    public GameObject Flash;
    private float nextFireTime = 0;
    private int timeFlash;
    public AudioClip[] SoundGun;
    public float fireRate = 0.1f;
    public int ForceShoot;

    public int NumBullet;


    private GameObject target;
    private bool locked;

    // Use this for initialization
    void OnEnable () {

        // textBullet may not exist yet when the gun is first enabled.
        if (SpawEnemy.textBullet != null)
            SpawEnemy.textBullet.text = "" + SpawEnemy.numBullet + "/" + SpawEnemy.numBullet0;        
    }

    public Transform mainGunModel = null;

    private float angleRotate;
    private float dangle;
    
    void FixedUpdate() {
        if (Flash)
        {
            // timeFlash is set to 1 per shot, so the flash stays on for that step and the next,
            // then is hidden.
            if (timeFlash > 0)
            {
                timeFlash--;
            }
            else
            {
                Flash.GetComponent<Renderer>().enabled = false;
                if (Flash.GetComponent<Light>())
                {
                    Flash.GetComponent<Light>().enabled = false;
                }
            }
        }
        if (dangle > 0)
        {
            // Spin decays by 1 per step; a single shot's 10 turns the barrel 9+8+...+0 = 45
            // degrees in all.
            dangle--;
            angleRotate += dangle;
            mainGunModel.localEulerAngles = new Vector3(0, 0, angleRotate);
        }
    }

   
    void Shoot()
    {
        // nextFireTime holds the last shot time, so shots need more than fireRate seconds between
        // them.
        if (Time.time > nextFireTime + fireRate)
        {
            // Every gun using this script shares SpawEnemy.numBullet.
            if (SpawEnemy.numBullet <= 0) return;

            SpawEnemy.numBullet--;
            SpawEnemy.textBullet.text = "" + SpawEnemy.numBullet + "/" + SpawEnemy.numBullet0;

            nextFireTime = Time.time;
            // Caps the added spin below 90 per step.
            if (dangle < 80) dangle += 10;

            if (SoundGun.Length > 0)
            {
                AudioSource.PlayClipAtPoint(SoundGun[Random.Range(0, SoundGun.Length)], transform.position);
            }

            // With noise 10, each axis gets -10 to 9 over 200, up to about 0.05 off straight
            // ahead, before conversion to world space.
            Vector3 fwd = new Vector3(Random.Range(-noise, noise), Random.Range(-noise, noise), Random.Range(-noise, noise)) / 200;
            Vector3 force = transform.TransformDirection(Vector3.forward + fwd);
            GameObject bullet = (GameObject)Instantiate(missile, transform.position, transform.rotation);

            if (bullet.GetComponent<PlayerDamage>())
            {
                bullet.GetComponent<PlayerDamage>().Owner = Owner;
            }
            if (bullet.GetComponent<Rigidbody>())
            {                
                bullet.GetComponent<Rigidbody>().AddForce(force * ForceShoot);
            }
            timeFlash = 1;
            if (Flash)
            {
                Flash.transform.LookAt(Camera.main.transform);
                Flash.GetComponent<Renderer>().enabled = true;
                if (Flash.GetComponent<Light>())
                {
                    Flash.GetComponent<Light>().enabled = true;
                }
                float scale = Random.Range(FlashSize / 2, FlashSize);
                Flash.transform.localScale = new Vector3(scale, scale, scale);
            }

        }
    }


}
