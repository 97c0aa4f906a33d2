using UnityEngine;

[RequireComponent (typeof (Rigidbody))]
public class Wheel2D : MonoBehaviour
{
    private Rigidbody _physics;

    public Rigidbody physics
    {
        get
        {
            if (_physics == null) _physics = GetComponent<Rigidbody>();
            return _physics;
        }
    }

    /// <summary>
    /// Torque about Vector3.back, so a positive value spins the wheel clockwise.
    /// </summary>
    public void SetTorgue(float value)
    {
        physics.AddTorque(Vector3.back * value);
    }

    public void Lock()
    {
        physics.freezeRotation = true;
    }

    public void Release()
    {
        physics.freezeRotation = false;
    }
}
