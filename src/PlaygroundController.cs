/*
 * Runs the level once its parts are assigned. Awake publishes this object through the static
 * Instance. Start initialises the vehicle, the camera, the parallax plans, the barrels and the
 * bonuses, in that order. Each Update lets every bonus test the car's position and tells the
 * camera whether any wheel has ground close beneath it. LateUpdate moves every parallax plan by
 * how far the camera went along x since the last frame. Fuel grows through AddFuel, and AudioPlay
 * switches the shared audio source to one of the clips and plays it.
 */
using UnityEngine;

/// <summary>
/// The game's start: holds the level's parts, as the scene sets them, starts each of them and
/// feeds them every frame.
/// </summary>
public class PlaygroundController : MonoBehaviour
{
    public static PlaygroundController Instance;

    public Tracks Tracks;
    public int Points;
    public float Fuel;

    public Vehicle2D vehicle;
    public AngarCamera angarCamera;
    public ParalaxPlan[] paralaxPlans;
    public Barrel[] barrels;
    public Bonus[] bonuses;
    public AudioClip[] clips;

    // How far below a wheel's centre the ground still counts as under it.
    const float groundDistance = 1f;

    private float lastCameraX;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        vehicle.Init();
        angarCamera.Init();
        Camera cam = angarCamera.GetComponent<Camera>();
        foreach (ParalaxPlan plan in paralaxPlans)
            plan.Init(cam.transform.position, cam.orthographicSize * cam.aspect);
        foreach (Barrel barrel in barrels)
            barrel.Init(barrel.transform.position);
        foreach (Bonus bonus in bonuses)
            bonus.Init();
        lastCameraX = cam.transform.position.x;
    }

    void Update()
    {
        foreach (Bonus bonus in bonuses)
            bonus.Process(vehicle.transform.position);

        bool ground = false;
        RaycastHit hit;
        foreach (Wheel2D wheel in vehicle.parts.wheels)
            ground |= Physics.Raycast(wheel.transform.position, Vector3.down, out hit, groundDistance);
        angarCamera.CarIsGround = ground;
    }

    void LateUpdate()
    {
        Camera cam = angarCamera.GetComponent<Camera>();
        Vector3 camPos = cam.transform.position;
        float maxParalax = 0;
        foreach (ParalaxPlan plan in paralaxPlans)
            if (plan.secondPlanParalax > maxParalax) maxParalax = plan.secondPlanParalax;
        foreach (ParalaxPlan plan in paralaxPlans)
            plan.MoveBackground(new Vector2(camPos.x - lastCameraX, 6f / cam.orthographicSize), camPos, maxParalax);
        lastCameraX = camPos.x;
    }

    public void AddFuel(float value)
    {
        Fuel += value;
    }

    public void AudioPlay(int i)
    {
        AudioSource source = GetComponent<AudioSource>();
        source.clip = clips[i];
        source.Play();
    }
}
