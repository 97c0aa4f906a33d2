/*
 * Holds a vehicle's wheels, which the controller casts rays beneath.
 */
using UnityEngine;

public class Vehicle2DParts : MonoBehaviour
{
    public Wheel2D[] wheels;
}
