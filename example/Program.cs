// The start. It does the engine's part only: lays out the level that the engine would load from
// its scene (blank placeholder art and sound), then runs frames as typed commands say.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Set by each BuildLevel to that level's crate, so that Status can report whether it is still
    /// active; a later build replaces it.
    /// </summary>
    static BoxCrush box;

    public static void Main()
    {
        PlaygroundController game = BuildLevel();
        // Reads until the input ends, when ReadLine gives null; blank lines and commands that
        // return null print nothing.
        for (string line; (line = Console.ReadLine()) != null;)
            if (Run(game, line) is string output) Console.WriteLine(output);
    }

    /// <summary>
    /// Carries out one command: gas V, tilt V, spring, brake, release, stop 1|0, scroll V,
    /// push VX VY, step N. Returns the line that step prints, or what was wrong.
    /// </summary>
    public static string Run(PlaygroundController game, string command)
    {
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return null;
        // Arguments parse with the invariant culture, so 0.5 is read and 0,5 is not. A word that
        // does not parse becomes NaN rather than being dropped, so the count still matches the
        // command's form.
        float[] v = words.Skip(1).Select(w => float.TryParse(w, CultureInfo.InvariantCulture, out float f) ? f : float.NaN).ToArray();
        V2DInputController input = game.vehicle.GetComponent<V2DInputController>();
        // The case key joins the command word with its argument count, so gas 1 matches gas1,
        // while gas alone gives gas0 and falls to unknown command.
        switch (words[0] + v.Length)
        {
            case "gas1": input.Gas(v[0]); break;
            case "tilt1": input.RotationCar(v[0]); break;
            case "spring0": input.Spring(); break;
            // Brake and release only queue the key change; the next frame's Update sees it, and
            // the change is cleared at that frame's end.
            case "brake0": Input.SetKey(KeyCode.Space, true); break;
            case "release0": Input.SetKey(KeyCode.Space, false); break;
            // Any nonzero argument stops the car, and 0 lets it go.
            case "stop1": input.StopCar(v[0] != 0); break;
            // The scroll value stays set and is read again every frame until another scroll
            // command changes it, for example scroll 0.
            case "scroll1": Input.SetAxis("Mouse ScrollWheel", v[0]); break;
            // There is no road and no gravity here: this moves the car as they would.
            case "push2": game.vehicle.physics.velocity = new Vector3(v[0], v[1], 0); break;
            case "step1":
                // The count is compared as a float, so step 2.5 runs three frames and a NaN count
                // runs none; a status line is still returned either way.
                for (int i = 0; i < v[0]; i++) PlayerLoop.Frame();
                return Status(game);
            default: return "unknown command: " + command;
        }
        return null;
    }

    /// <summary>
    /// Builds one space-separated line of labels, each followed by its values. The tests find a
    /// value by its label's position, so the labels and their order must stay as they are. spin and
    /// r both come from the front wheel.
    /// </summary>
    static string Status(PlaygroundController game)
    {
        Vehicle2D car = game.vehicle;
        Camera cam = game.angarCamera.GetComponent<Camera>();
        Vector3 p = car.transform.position, c = cam.transform.position;
        return $"car {R(p.x)} {R(p.y)} speed {R(car.speed)} tilt {R(car.physics.angularVelocity.z)} " +
            $"spin {R(car.parts.wheels[0].physics.angularVelocity.z)} r {R(car.GetComponent<V2DInputController>().wheelF.radius)} " +
            $"cam {R(c.x)} {R(c.y)} {R(c.z)} size {R(cam.orthographicSize)} points {game.Points} fuel {R(game.Fuel)} " +
            $"barrels {game.barrels.Count(b => b.gameObject.activeSelf)} box {(box.gameObject.activeSelf ? 1 : 0)} " +
            $"bonus {game.bonuses.Count(b => b.gameObject.activeSelf)} clip {game.GetComponent<AudioSource>().clip?.name ?? "-"} " +
            "tiles " + string.Join(" ", game.paralaxPlans[0].BacksT.Select(t => R(t.position.x)));
    }

    /// <summary>
    /// Rounds to two decimals in the invariant culture, so -0.396 prints as -0.4 with a dot as the
    /// separator.
    /// </summary>
    static string R(float value) => MathF.Round(value, 2).ToString(CultureInfo.InvariantCulture);

    /// <summary>
    /// The level: ground, the car on it, two barrels and a box ahead, a fuel bonus behind, the
    /// camera with one parallax plan, and the controller that joins them.
    /// </summary>
    public static PlaygroundController BuildLevel()
    {
        PlayerLoop.Clear();
        Sprite blank = new() { name = "blank", bounds = new() { size = new(10, 10, 0) } };
        // The ground box is 400 wide and centred at x 100, so it spans x -100 to 300, with its top
        // at y 0.
        Make("Ground", 100, -0.5f).AddComponent<BoxCollider>().size = new(400, 1, 1);

        GameObject car = Make("Car", 0, 1);
        car.AddComponent<Rigidbody>();
        car.AddComponent<BoxCollider>().size = new(4, 1, 1);
        Vehicle2D vehicle = car.AddComponent<Vehicle2D>();
        vehicle.torque = 50;
        vehicle.tiltPower = 20;
        // The Service object sits at the car's origin and COM 0.3 below it. Make sets local
        // positions, so COM ends at world y 0.7.
        vehicle.COM = Make("COM", 0, -0.3f, Make("Service", 0, 0, car.transform).transform).transform;
        vehicle.COM.gameObject.AddComponent<SpriteRenderer>().sprite = blank;
        // Each wheel centre is 0.38 below the car at y 1, which puts it at y 0.62. With radius
        // 0.62, the wheel's bottom meets the ground's top at y 0.
        SphereCollider front = Wheel(car, 1.2f), back = Wheel(car, -1.2f);
        // The front wheel comes first, and Status reports wheels[0].
        car.AddComponent<Vehicle2DParts>().wheels = new[] { front.GetComponent<Wheel2D>(), back.GetComponent<Wheel2D>() };
        V2DInputController input = car.AddComponent<V2DInputController>();
        input.wheelF = front;
        input.wheelB = back;
        // Layer 2, Ignore Raycast: the camera's ray and the rays down under the wheels pass the car.
        car.layer = 2;

        GameObject camera = Make("Camera", 0, 3);
        camera.AddComponent<Camera>();
        AngarCamera angar = camera.AddComponent<AngarCamera>();
        angar.target = car.transform;
        angar.offSetCamera = new(0, 2, 0);

        ParalaxPlan plan = Make("Background", 0, 0).AddComponent<ParalaxPlan>();
        plan.secondPlanParalax = 0.5f;
        plan.Sprites = new[] { blank, new() { name = "blank 2", bounds = blank.bounds } };
        plan.BackgroundGroup = Make("BackgroundGroup", 0, 0, camera.transform).transform;
        // All four tiles start at the group's origin. The group is a child of the camera, so the
        // tiles' world positions move with it.
        plan.BacksSR = Enumerable.Range(0, 4).Select(i => Make("Tile", 0, 0, plan.BackgroundGroup).AddComponent<SpriteRenderer>()).ToArray();
        plan.BacksT = plan.BacksSR.Select(tile => tile.transform).ToArray();
        foreach (SpriteRenderer tile in plan.BacksSR) tile.sprite = blank;

        // Serves only as the barrels' explosion effect and has no components.
        GameObject effect = new("Explosion");
        // The barrels at x 20 and 23, and the crate at 25, lie ahead of the car at x 0. Each rests
        // on the ground with its centre half a unit up, at y 0.5.
        Barrel[] barrels = new[] { 20, 23 }.Select(x =>
        {
            GameObject barrel = Make("Barrel", x, 0.5f);
            barrel.tag = "ObBarrel";
            barrel.AddComponent<Rigidbody>();
            barrel.AddComponent<BoxCollider>();
            barrel.AddComponent<SpriteRenderer>();
            Barrel made = barrel.AddComponent<Barrel>();
            made.efs = effect;
            return made;
        }).ToArray();
        GameObject crate = Make("Box", 25, 0.5f);
        crate.tag = "ObBox";
        crate.AddComponent<BoxCollider>();
        box = crate.AddComponent<BoxCrush>();

        GameObject main = new("Playground");
        // The controller is added after every part exists. Its Awake runs here, but its Start
        // waits for the first frame, by which time the fields below are set.
        PlaygroundController game = main.AddComponent<PlaygroundController>();
        game.Tracks = main.AddComponent<Tracks>();
        game.Tracks.SpriteBarrel = blank;
        main.AddComponent<AudioSource>();
        // The order fixes the indexes that AudioPlay takes: 0 engine, 1 fuel, 2 explosion.
        game.clips = new[] { "engine", "fuel", "explosion" }.Select(n => new AudioClip { name = n }).ToArray();
        game.vehicle = vehicle;
        game.angarCamera = angar;
        game.paralaxPlans = new[] { plan };
        game.barrels = barrels;
        game.bonuses = new[] { Make("Fuel", -10, 1).AddComponent<Bonus>() };
        return game;
    }

    /// <summary>
    /// The parent is set before the position, so x and y are local to the parent, or world
    /// coordinates when there is none.
    /// </summary>
    static GameObject Make(string name, float x, float y, Transform parent = null)
    {
        GameObject made = new(name);
        made.transform.parent = parent;
        made.transform.localPosition = new(x, y, 0);
        return made;
    }

    static SphereCollider Wheel(GameObject car, float x)
    {
        GameObject wheel = Make("Wheel", x, -0.38f, car.transform);
        // The wheels are on Ignore Raycast too, so the controller's rays down from each wheel
        // centre do not hit the wheel itself.
        wheel.layer = 2;
        wheel.AddComponent<Rigidbody>();
        wheel.AddComponent<Wheel2D>();
        SphereCollider collider = wheel.AddComponent<SphereCollider>();
        collider.radius = 0.62f;
        return collider;
    }
}
