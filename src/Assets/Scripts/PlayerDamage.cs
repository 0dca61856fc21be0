/*
 * A projectile's hit handler: touching its owner, another bullet or a particle does nothing. Any
 * other collision destroys the projectile and deals Damage, directly to an EnemyDamage or through
 * an optional ApplyDamage message.
 */
using UnityEngine;
using System.Collections;

public class PlayerDamage : MonoBehaviour {
    public int Damage = 5;
    public GameObject Owner;

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject == Owner || collision.gameObject.tag == "Bullet" || collision.gameObject.tag == "Particle")
        {
            return;
        }
        Destroy(gameObject);

        if (collision.gameObject.GetComponent<EnemyDamage>())
        {
            collision.gameObject.GetComponent<EnemyDamage>().damage(Damage);
        }
        else
        {
            collision.gameObject.SendMessage("ApplyDamage", Damage, SendMessageOptions.DontRequireReceiver);
        }
    }
}
