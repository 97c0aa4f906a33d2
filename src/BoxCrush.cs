using UnityEngine;

public class BoxCrush : MonoBehaviour
{
    /// <summary>
    /// An explosion reached the box: it is taken out of play.
    /// </summary>
    public void Crash()
    {
        gameObject.SetActive(false);
    }
}
