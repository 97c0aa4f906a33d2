using UnityEngine;

/// <summary>
/// The level's shared art.
/// </summary>
public class Tracks : MonoBehaviour
{
    public Sprite SpriteBarrel;
}
