/*
 * Makes a physics barrel that blows up on a hard enough hit, pushing nearby bodies, setting off
 * tagged barrels and boxes, and adding points. Init re-arms a reused barrel, OnCollisionEnter
 * checks impact speed, and Explosion runs the blast. The shared explosion flag stops collisions
 * retriggering it until Init clears it.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class Barrel : MonoBehaviour
{
    public float radius = 5.0f;
    public float power = 10.0f;
    public bool explosion;
    public GameObject efs;
    static Dictionary<string, int> ar;
    /// <summary>
    /// Impact speed needed to detonate: 100 for 3 unscaled seconds after spawn, then 3, so a
    /// speed-5 hit is ignored at first and detonates later.
    /// </summary>
    private int valueCrash = 10;

    public void Init(Vector2 pos)
    {
        GetComponent<SpriteRenderer>().sprite = PlaygroundController.Instance.Tracks.SpriteBarrel;
        valueCrash = 100;
        DOVirtual.DelayedCall(3, () => { valueCrash = 3; }, true);

        gameObject.transform.position = pos;
        gameObject.transform.rotation = Quaternion.Euler(0,0, 0);

        // An exploded barrel lost its collider and sprite, so they are restored.
        if (explosion)
        {
            explosion = false;
            GetComponent<BoxCollider>().enabled = true;
            GetComponent<SpriteRenderer>().enabled = true;
            gameObject.SetActive(true);
        }

        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
    }

    void Start()
    {
        valueCrash = 10;
        DOVirtual.DelayedCall(3, () => { valueCrash = 3; }, true);
    }
    public void Explosion()
    {
        // Set here too, so that a barrel set off by a neighbour is re-armed by Init.
        explosion = true;
        // Its collider is disabled before the overlap query, so the blast does not find this
        // barrel.
        DOVirtual.DelayedCall(0.1f, () => {

            PlaygroundController.Instance.AudioPlay(2);
            GetComponent<BoxCollider>().enabled = false;

            GameObject ob = Instantiate(efs, gameObject.transform.position, Quaternion.identity) as GameObject;
            PlaygroundController.Instance.Points += 5;

            // Each body in radius is pushed, and tagged neighbours detonate in turn.
            Collider[] colliders = Physics.OverlapSphere(transform.position,radius);
                                foreach (Collider col in colliders)
                                {
                                    Rigidbody rb = col.rigidbody;
                                    gameObject.SetActive(false);
                    switch (col.gameObject.tag)
                    {
                        case "ObBarrel": col.gameObject.GetComponent<Barrel>().Explosion(); break;
                        case "ObBox": col.gameObject.GetComponent<BoxCrush>().Crash(); break;
                    }
            
                                    if (rb != null)
                                    {
                                        rb.AddExplosionForce(power, transform.position, radius, 3.0f);
                                    }
                                }
                
            // Removes the effect after 2 s and hides the sprite 0.1 s later.
            DOVirtual.DelayedCall(2, () => { Destroy(ob); }, true);
            DOVirtual.DelayedCall(0.1f, () => { GetComponent<SpriteRenderer>().enabled = false; }, true);

        },true);
    }

    void OnCollisionEnter(Collision col)
    {
        if (col.relativeVelocity.magnitude > valueCrash && !explosion)
        {
            explosion = true;
            this.Explosion();
        }
    }
}
