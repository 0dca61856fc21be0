/*
 * Holds the player's health and scales the HP bar under Canvas/Shield by the remaining fraction.
 * Heavy hits shake the camera. On death it plays a run of explosions before showing the game-over
 * panel and an ad. damage is the entry point, taking an amount.
 */
using UnityEngine;
using System.Collections;

public class EnemyDamage : MonoBehaviour {
    public int hpDefault = 1000;
    public GameObject effect;
    public AudioClip sound;

    private int hp;
    private bool isDead;

    private Transform hpUI;

    public Transform cam;
    private Vector3 pos0Cam;

    
    // Use this for initialization
    void Start () {
        hp = hpDefault;
        isDead = false;
        hpUI = GameObject.Find("Canvas").transform.FindChild("Shield").transform.FindChild("HP");
        pos0Cam = cam.localPosition;
    }

    private IEnumerator vibrateCam()
    {
        for (int v = 0; v < 4; v ++)
        {
            // Offsets up to 1 unit sideways and forward and only upward, for four frames, then
            // restores the stored local position.
            cam.localPosition = pos0Cam + new Vector3(Random.Range(-1f, 1f), Random.Range(0f, 1f), Random.Range(-1f, 1f));
            yield return new WaitForSeconds(Time.deltaTime);
        }
        cam.localPosition = pos0Cam;
    }



    private IEnumerator showGameOver()
    {
        Transform cam = GameObject.FindWithTag("MainCamera").transform;

        for (int v = 0; v < 6 ; v++)
        {
            // Explosions land 2 to 5 units ahead along the camera's facing and -3 to 2 units
            // sideways.
            Instantiate(effect, transform.position + cam.rotation * new Vector3(Random.Range(-3,3), 0, Random.Range(2,6)), transform.rotation);
            AudioSource.PlayClipAtPoint(sound, transform.position);
            yield return new WaitForSeconds(0.25f);
        }
        yield return new WaitForSeconds(0.5f);
        GameObject.Find("Canvas").transform.FindChild("GroupGameOver").gameObject.SetActive(true);
        GameObject.Find("CONTROLFREAK").SetActive(false);

        StartApp.StartAppWrapper.loadAd();
        StartApp.StartAppWrapper.showAd();
        StartApp.StartAppWrapper.loadAd();
    }
        
    public void damage(int value)
    {
        // The shake runs for any hit above 50, even after death.
        if (value > 50)
        {
            StartCoroutine(vibrateCam());
        }

        
        if (isDead) {
            return;
        }
        hp -= value;
        // Only a drop below zero kills; reaching exactly 0 leaves the player alive until the next
        // hit.
        if (hp < 0)
        {
            hp = 0;
            isDead = true;
            StartCoroutine(showGameOver());
        }
        // Bar width is hp / hpDefault, e.g. 750 / 1000 gives 0.75.
        hpUI.localScale = new Vector3((float)hp / hpDefault, 1, 1);
    }
    
}
