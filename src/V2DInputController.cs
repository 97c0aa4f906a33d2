/*
 * Passes input to the Vehicle2D on the same GameObject. Gas and RotationCar store values from
 * outside callers. Update turns the stored gas into torque every frame and brakes while Space is
 * held. FixedUpdate applies the stored rotation as tilt.
 */
using UnityEngine;
using DG.Tweening;

public class V2DInputController : MonoBehaviour {

    float h = 0;

    float gas = 0;
    float rotation = 0;
    private Vehicle2D _vehicle;

    public SphereCollider wheelF;
    public SphereCollider wheelB;

	public WheelEfects wheelEf_F;
	public WheelEfects wheelEf_B;


    public void Gas(float value)
    {
        gas = value;
    }

    public float Gasss{    
        get{
            return gas;
        }
    }

    public void RotationCar(float value)
    {
        rotation = value;
    }

    /// <summary>
    /// Briefly enlarges both wheel colliders to radius 0.9, then sets them to 0.62 after a
    /// 0.1-second DOTween delay.
    /// </summary>
    public void Spring(){
        wheelB.radius = 0.9f;
        wheelF.radius = 0.9f;
        DOVirtual.DelayedCall(0.1f, () => {
              wheelB.radius = 0.62f;
              wheelF.radius = 0.62f;
        });

    }

    void Update()
    {
        h = Input.GetAxis("Horizontal");
        vehicle.SetTorque(gas);

		if (Input.GetKeyDown (KeyCode.Space)) {
			vehicle.StepOnBrake();
		}

		if (Input.GetKeyUp (KeyCode.Space)) {
			vehicle.ReleaseWheels();
		}

    }

    public void StopCar(bool value){
        if(value) vehicle.StepOnBrake();
        else vehicle.ReleaseWheels();
    }

    void FixedUpdate()
    {
        vehicle.SetTilt(rotation);
    }

    public Vehicle2D vehicle
    {
        get
        {
            // Fetched on first use and then cached.
            if (_vehicle == null) _vehicle = GetComponent<Vehicle2D>();
            return _vehicle;
        }
    }
}
