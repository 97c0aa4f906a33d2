/*
 * A fuel pickup: when a checked position comes within 2 units, it adds 0.5 fuel once and hides
 * until Init.
 */
using DG.Tweening;
using UnityEngine;

public class Bonus : MonoBehaviour
{
    private bool bonusIsactive;
    public void Init()
    {
        bonusIsactive = true;
        gameObject.SetActive(true);
    }

    public void Process(Vector2 pos)
    {
        if (Vector2.Distance(pos, transform.position) <= 2 && bonusIsactive)
        {
            bonusIsactive = false;
            PlaygroundController.Instance.AddFuel(0.5f);
            gameObject.SetActive(false);
        }
    }
}
