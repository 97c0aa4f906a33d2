/*
 * Drives a rigidbody vehicle by giving its wheels torque, capping its body speeds and exposing its
 * physics settings. Init must run before physics updates: it gathers the non-kinematic child
 * rigidbodies and applies the limits. SetTorque stores a scaled power, which FixedUpdate passes to
 * every wheel on each physics step before clamping speeds and recording the x velocity. Braking
 * and releasing are passed on to the wheels. Most accessors fetch or create their object on first
 * use and cache it.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

[System.Serializable]
[RequireComponent (typeof (Rigidbody))]

public class Vehicle2D : MonoBehaviour
{
    public Transform COM;

	private Rigidbody _physics;
    public float tiltPower;

    public float torque;
    protected float _currentTorgue;

    private float _speed;

    public float maxSpeed = 13;
    public float maxWheelsRotationSpeed = 40;
    public float maxAngularVelocity = 2;

    protected Vehicle2DParts _parts;
    protected Rigidbody[] rigidbodys;

    private Transform _serviceTransfrom;

    private Vehicle2DModelStats _modelStats;
    
    public virtual void Awake()
    {
    }

    public void Init()
    {
        // Clearing the caches makes the accessors fetch fresh components after Init.
        _modelStats = null;
        _serviceTransfrom = null;
        _parts = null;
        _physics = null;

        List<Rigidbody> _rigidbodys = new List<Rigidbody>();

        rigidbodys = GetComponentsInChildren <Rigidbody>();

        foreach (Rigidbody item in rigidbodys)
        {
            // Kinematic bodies are left out, so speed clamping only touches bodies moved by
            // physics.
            if(!item.isKinematic)
            {
                _rigidbodys.Add(item);
            }
        }

        rigidbodys = _rigidbodys.ToArray();

        ApplayLimitations();
    }

    public virtual void Start()
    {
    }

    public virtual void FixedUpdate()
    {

        foreach (Wheel2D item in parts.wheels)
        {
            item.SetTorgue( _currentTorgue );
        }

        CalmSpeed();

		// Speed is only the horizontal velocity component, read after clamping.
		_speed = rigidbody.velocity.x;
    }

    public void SetTorque(float power)
    {
        // A power of 0.5 with a torque of 200 stores 100.
        _currentTorgue = power*torque;
    }

    public void SetTilt(float power)
    {
        // Vector3.back is (0,0,-1), so a positive power gives a torque about the negative z axis.
        rigidbody.AddTorque(Vector3.back * tiltPower * power);
    }

    public void CalmSpeed()
    {
        foreach (Rigidbody item in rigidbodys)
        {
            // ClampMagnitude keeps the direction and caps the total speed. With a cap of 13,
            // velocity (12,9), which has magnitude 15, becomes (10.4,7.8).
            if(!item.isKinematic) item.velocity = Vector3.ClampMagnitude(item.velocity, maxSpeed);
        }
    }

    public void StepOnBrake()
    {
        foreach (Wheel2D item in parts.wheels)
        {
            item.Lock();
        }
    }

    public void ReleaseWheels()
    {
        foreach (Wheel2D item in parts.wheels)
        {
            item.Release();
        }
    }

    public Rigidbody physics
    {
        get
        {
        if (_physics == null) _physics = gameObject.GetComponent<Rigidbody>();
                return _physics;
        }
    }

    public Vehicle2DModelStats modelStats{
        get{
            if(_modelStats == null )
             {
              // Created once and tied to this vehicle.
              _modelStats = new Vehicle2DModelStats(this);
             };
             return _modelStats;
        }

    }

	public float mass{
		get {
			return physics.mass;
		}
		set {
			physics.mass = value;
		}
	}
	
	public float drag{
		get {
			return physics.drag;
		}
		set {
			physics.drag = value;
		}
	}
	
	public float angularDrag{
		get {
			return physics.angularDrag;
		}
		set {
			physics.angularDrag = value;
		}
	}
	
	public Vector2 centerOfMass{
		get {
			// The z coordinate is dropped; the setter below keeps the existing z.
			return new Vector2(COM.transform.localPosition.x ,COM.transform.localPosition.y);
		}
		set {
			Vector3 pos = COM.transform.localPosition;
			pos.x  = value.x;
			pos.y  = value.y;
			COM.transform.localPosition = pos; 
		}
	}



    public Vehicle2DParts parts
    {
        get{ 
            if (_parts == null) _parts = GetComponent<Vehicle2DParts>();
                return _parts;
        }
    }

    public Transform serviceTransfrom
    { 
        get
        {
            if (_serviceTransfrom == null)
            {
                // Looks for a child named "Service" and otherwise creates one at the local origin
                // with unit scale.
                _serviceTransfrom = transform.FindChild("Service");
                if (_serviceTransfrom == null)
                {
                    _serviceTransfrom = new GameObject("Service").GetComponent<Transform>();
                    _serviceTransfrom.parent = gameObject.transform;
                    _serviceTransfrom.localScale = Vector3.one;
                    _serviceTransfrom.localPosition = Vector3.zero;
                }
            }
            return _serviceTransfrom;
        }
    }

    public bool serviceOjectRenderer
    {
        // The getter reads only the COM object's renderer, while the setter toggles every renderer
        // under the service child.
        get { return COM.renderer.enabled; }
        set
        {
            Renderer[] r = serviceTransfrom.GetComponentsInChildren<Renderer>();
            foreach (var item in r)
            {
                item.enabled = value;
            }
        }
    }


    protected virtual void ApplayLimitations()
    {
        // The rigidbody's center of mass is copied from COM only here, so later changes through
        // centerOfMass move only the transform until this runs again.
        physics.centerOfMass = COM.localPosition;

        physics.maxAngularVelocity = maxAngularVelocity;

        foreach (Wheel2D item in parts.wheels)
        {
            // Each wheel's own rigidbody gets the separate spin limit.
            item.physics.maxAngularVelocity = maxWheelsRotationSpeed;
        }
    }

    public float currentTorgue
    {
        get
        {
            return _currentTorgue;
        }
    }

    public float speed
    {
        get
        {
            return _speed;
        }
    }
}
