using System;
using System.Globalization;
using UnityEngine;
using Xunit;

// The engine stand-in's state is shared by every level.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Tests of the game on the example's level and through its commands.</summary>
public class GameTests
{
    PlaygroundController game = Program.BuildLevel();
    string[] line;

    void Run(params string[] commands)
    {
        // Commands that print nothing leave line as it was, so after a step, line holds the status
        // of the latest one.
        foreach (string command in commands) line = Program.Run(game, command)?.Split(' ') ?? line;
    }

    // The value at the given place after the word, in the last line printed.
    float At(string word, int place = 1) => float.Parse(line[Array.IndexOf(line, word) + place], CultureInfo.InvariantCulture);

    [Fact]
    public void GasSpinsTheWheelsUpToTheirCapAndSpeedIsClamped()
    {
        Run("gas 1", "step 11");
        Assert.Equal(-10, At("spin"));
        Run("step 40");
        Assert.Equal(-40, At("spin"));
        Run("push -20 0", "step 1");
        Assert.Equal(-13, At("speed"));
        Run("push 12 9", "step 1");
        Assert.Equal(10.4f, At("speed"));
    }

    [Fact]
    public void TiltTurnsTheBodyBothWaysUpToItsCap()
    {
        Run("tilt 1", "step 1");
        Assert.Equal(-0.4f, At("tilt"));
        Run("step 10");
        Assert.Equal(-2, At("tilt"));
        Run("tilt -1", "step 20");
        Assert.Equal(2, At("tilt"));
    }

    [Fact]
    public void SpaceAndStopCarLockAndReleaseTheWheels()
    {
        Run("gas 1", "step 10", "brake", "step 2");
        Assert.Equal(0, At("spin"));
        Run("release", "step 2");
        Assert.Equal(-1, At("spin"));
        Run("stop 1", "step 1");
        Assert.Equal(0, At("spin"));
        Run("stop 0", "step 1");
        Assert.Equal(-1, At("spin"));
    }

    [Fact]
    public void SpringGrowsTheWheelsForATenthOfASecond()
    {
        // Four frames make 0.08 s, still inside the tenth of a second, and the fifth frame reaches
        // 0.1 s, when the radius is back to 0.62.
        Run("spring", "step 4");
        Assert.Equal(0.9f, At("r"));
        Run("step 1");
        Assert.Equal(0.62f, At("r"));
    }

    [Fact]
    public void InitSetsTheLimitsAndTheServiceObjectIsFoundOrMade()
    {
        // One frame runs Start, which calls the vehicle's Init.
        Run("step 1");
        Vehicle2D car = game.vehicle;
        Assert.Equal(-0.3f, car.physics.centerOfMass.y);
        Assert.Equal(2, car.physics.maxAngularVelocity);
        Assert.Equal(40, car.parts.wheels[1].physics.maxAngularVelocity);
        Assert.Same(car.COM.parent, car.serviceTransfrom);
        car.serviceOjectRenderer = false;
        Assert.False(car.serviceOjectRenderer);
        // With the Service object renamed, Init is expected to make a new one under the car
        // instead of reusing it.
        car.COM.parent.gameObject.name = "Other";
        car.Init();
        Assert.NotSame(car.COM.parent, car.serviceTransfrom);
        Assert.Same(car.transform, car.serviceTransfrom.parent);
    }

    [Fact]
    public void CameraFollowsTheCarAtAClampedScrolledDistance()
    {
        Run("step 1");
        Assert.Equal(new[] { 0, 3, -5f }, new[] { At("cam"), At("cam", 2), At("cam", 3) });
        Run("scroll -1", "step 3");
        Assert.Equal(-15, At("cam", 3));
        Run("scroll 1", "push 10 0", "step 5");
        Assert.Equal(At("car"), At("cam"));
        Assert.Equal(-5, At("cam", 3));
    }

    [Fact]
    public void CameraZoomsOutInAHighFlightAndBackToSixAfterLanding()
    {
        Run("push 0 4", "step 25");
        Assert.Equal(6, At("size"));
        Run("push 0 12", "step 25", "push 0 0", "step 50");
        Assert.InRange(At("size"), 7, 14);
        Run("push 0 -8", "step 50", "push 0 0", "step 150");
        Assert.Equal(1, At("car", 2));
        Assert.Equal(6, At("size"));
        // Landing's ease back must not pull the size down in the next flight.
        game.angarCamera.koef = 0.25f;
        Run("push 0 13", "step 10", "push 0 -13", "step 10", "push 0 13", "step 40", "push 0 0", "step 110");
        Assert.InRange(At("size"), 25, 30);
    }

    [Fact]
    public void OnlyAHardHitAfterSettlingExplodesTheBarrelsWhichInitRearms()
    {
        // Without the 150 settling frames first, even a fast push leaves both barrels standing.
        Run("push 20 0", "step 100");
        Assert.Equal(2, At("barrels"));
        // Assigning a new level to game also clears the old level from the shared scene.
        game = Program.BuildLevel();
        Run("step 150", "push 2 0", "step 450");
        Assert.Equal(2, At("barrels"));
        game = Program.BuildLevel();
        Run("step 150", "push 20 0", "step 85");
        Assert.Equal(new[] { 10f, 0, 0 }, new[] { At("points"), At("barrels"), At("box") });
        Assert.Equal("explosion", line[Array.IndexOf(line, "clip") + 1]);
        // Init on each barrel brings it back into play after the explosion.
        foreach (Barrel barrel in game.barrels) barrel.Init(barrel.transform.position);
        Run("step 1");
        Assert.Equal(2, At("barrels"));
    }

    [Fact]
    public void FuelBonusAddsHalfOnce()
    {
        // Sixty frames of 0.02 s at 10 units a second make 12 units, enough to pass the bonus at x
        // -10. The push back passes the bonus again without adding a second half.
        Run("push -10 0", "step 60");
        Assert.Equal(new[] { 0.5f, 0 }, new[] { At("fuel"), At("bonus") });
        Run("push 10 0", "step 60");
        Assert.Equal(0.5f, At("fuel"));
    }

    [Fact]
    public void LeftmostTileWrapsToTheRightOffScreen()
    {
        game.paralaxPlans[0].Offset = new(1, 0);
        // One hundred frames at 10 units a second are 20 units of travel, and the next step 100
        // doubles it.
        Run("push 10 0", "step 100");
        Assert.Equal(11, At("tiles"));
        Assert.True(At("tiles") < At("tiles", 2));
        Run("step 100");
        Assert.True(At("tiles") > At("tiles", 4));
    }
}
