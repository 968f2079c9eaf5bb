/*
 * Plays level 1 through the host's commands and checks that pedals, keys and the steering wheel
 * set torques, brakes, steering and gear. It also checks stunt scoring on landing, the HUD, the
 * camera views, trails and slip marks. The commands stand in for physics by setting rpm, grounded
 * wheels, velocity and spin directly.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;
using static Program;

public class DrivingTests : GameTest
{
    [Fact]
    public void ControlsAndKeysSetTorquesBrakesSteeringAndGears()
    {
        PlayLevel1();
        WheelCollider wheel = Vehicle.FrontLeftWheel;
        // At rest with no pedal, the wheels hold a brake torque of 30.
        Assert.Equal(30f, wheel.brakeTorque);
        Run("press Accelerator", "wait 0.1");
        Assert.True(wheel.motorTorque > 0f);
        Assert.Equal(0f, wheel.brakeTorque);
        Run("release Accelerator", "press Brake", "wait 0.1");
        // Braking from a standstill drops into gear 1, reverse, and drives the wheels backwards.
        Assert.Equal(1, Game.currentGear);
        Assert.True(wheel.motorTorque < 0f);
        Run("release Brake", "key w", "key a", "wait 0.3");
        // The w key returns to gear 0, and a steers left, to a negative angle.
        Assert.Equal(0, Game.currentGear);
        Assert.True(wheel.steerAngle < 0f);
        Run("keyup a", "keyup w", "press SteerRight", "wait 0.3");
        Assert.True(wheel.steerAngle > 0f);
        Run("release SteerRight", "click ShiftReverse");
        Assert.Equal(1, Game.currentGear);
        // Auto-accelerate keeps accelerating well past the fifth of a second after which a
        // released pedal lets go.
        Run("click ShiftForward", "click AutoAccelerate", "wait 1");
        Assert.True(Game.accelerating);
        Assert.Equal(0, Game.currentGear);
    }

    [Fact]
    public void TheAcceleratorLetsGoAfterAFifthOfASecond()
    {
        PlayLevel1();
        // At 0.15 s after release the pedal still counts as held, and by 0.25 s it has let go.
        Run("press Accelerator", "release Accelerator", "wait 0.15");
        Assert.True(Game.accelerating);
        Run("wait 0.1");
        Assert.False(Game.accelerating);
    }

    [Fact]
    public void TheGearboxShiftsOnReleaseOnly()
    {
        PlayLevel1();
        // Pressing alone leaves gear 0; the shift and the swap of the Reverse and Forward markers
        // come on release.
        Run("press ButtonShiftBox");
        Assert.Equal(0, Game.currentGear);
        Run("release ButtonShiftBox");
        Assert.Equal(1, Game.currentGear);
        Assert.NotNull(Find("Reverse"));
        Assert.Null(Find("Forward"));
    }

    [Fact]
    public void AStuckVehicleRespawnsAtItsCheckpoint()
    {
        PlayLevel1();
        Vehicle.transform.position = new Vector3(3f, 0f, 40f);
        Run("press Accelerator", "wait 5");
        Assert.Equal(Vector3.zero, Vehicle.transform.position);
    }

    [Fact]
    public void DraggingTheWheelSteersAndItSpringsBack()
    {
        PlayLevel1();
        // A 200 unit drag turns the wheel by 50 degrees, a quarter of the distance, and steers
        // left.
        Run("drag SteeringWheel 200 0", "wait 0.1");
        Assert.Equal(50f, Game.acumWheelRotation);
        Assert.True(Vehicle.FrontLeftWheel.steerAngle < -1f);
        // Halfway back the wheel shows the angle it steers by, turning the short way in either direction.
        Run("release SteeringWheel", "wait 0.25");
        Assert.Equal(Game.acumWheelRotation, Find("SteeringWheel").transform.localEulerAngles.z, 1);
        Run("wait 0.75");
        Assert.Equal(0f, Game.acumWheelRotation);
        Assert.Equal(0f, Vehicle.FrontLeftWheel.steerAngle, 3);
        Run("wait 5", "drag SteeringWheel 10 0", "wait 1");
        Assert.DoesNotContain("Drag the wheel to steer", Labels());
        // localEulerAngles stay within 0 to 360, so a turn of -25 shows as 335.
        Run("drag SteeringWheel -200 0", "release SteeringWheel", "wait 0.25");
        Assert.Equal(360f + Game.acumWheelRotation, Find("SteeringWheel").transform.localEulerAngles.z, 1);
    }

    [Fact]
    public void AWheelMoveThatWouldReach360IsDropped()
    {
        PlayLevel1();
        // At a quarter, 1400 turns to 350, and the next 100 would add 25 for 375, past 360, so
        // that move is dropped.
        Run("drag SteeringWheel 1400 0", "drag SteeringWheel 100 0");
        Assert.Equal(350f, Game.acumWheelRotation);
    }

    [Fact]
    public void AWheelieOfHalfASecondScoresAndStartsTheRecharge()
    {
        PlayLevel1();
        // A wheelie of only 0.3 s with space held is too short to score, so no recharge starts.
        Run("key space", "wheels 0 0 1 1", "velocity 0 0 5", "wait 0.3", "wheels 1 1 1 1", "wait 0.1");
        Assert.Equal(0f, Game.wheelieRecharge);
        Run("wheels 0 0 1 1", "wait 1", "keyup space", "wheels 1 1 1 1", "wait 0.1");
        Assert.True(Game.wheelieRecharge > 4.8f);
        Assert.Contains(Labels(), l => l.StartsWith("WHEELIE "));
        Assert.Contains("5", Labels());
    }

    [Fact]
    public void NoWheelieWhileRecharging()
    {
        PlayLevel1();
        // With 2 s of recharge left, holding space does nothing until it runs out.
        Game.wheelieRecharge = 2f;
        Run("key space", "wait 0.1");
        Assert.False(Game.wheelie);
        Run("wait 2");
        Assert.True(Game.wheelie);
    }

    [Fact]
    public void StuntsScoreOnLandingOnceTheirTextsHaveFaded()
    {
        PlayLevel1();
        // Roll spins at 6 rad/s for 2 s, 12 radians or about 688 degrees, which counts as two
        // rolls.
        Roll();
        Assert.Contains("ROLL X2 (1400p)", Labels());
        Assert.Contains(Labels(), l => l.StartsWith("AIR "));
        // Nothing scores while the texts show; the 1440 that follows is 40 more than the roll's
        // 1400.
        Assert.Equal(0, Game.score);
        Run("wait 3");
        Assert.Equal(1440, Game.score);
        Assert.DoesNotContain(Labels(), l => l.StartsWith("ROLL") || l.StartsWith("AIR"));
    }

    [Fact]
    public void ASpinScoresAndNoPopupsComeOnceTheRequirementIsMet()
    {
        PlayLevel1();
        // The spin about the vertical axis is 5 rad/s for 1.6 s, 8 radians or about 458 degrees.
        Run("press Accelerator", "velocity 0 0 10", "wheels 0 0 0 0", "spin 0 5 0", "wait 1.6", "spin 0 0 0", "wheels 1 1 1 1", "wait 0.1");
        Assert.Contains("SPIN (200p)", Labels());
        Run("wait 3");
        int score = Game.score;
        Assert.True(score >= 200);
        // With the score past the requirement of 100, a further roll brings no popup and adds
        // nothing.
        Roll();
        Assert.DoesNotContain(Engine.Live(), g => g.name == "ScoreText(Clone)");
        Run("wait 3");
        Assert.Equal(score, Game.score);
    }

    [Fact]
    public void TheHudShowsTimeScoreCarsAndFadingHints()
    {
        PlayLevel1();
        Run("wait 1");
        UILabel score = Find("ScoreShow").GetComponent<UILabel>();
        // Below the requirement, the score is red and its arrow shows.
        Assert.Equal("SCORE: 0 / 100", score.text);
        Assert.Equal(Color.red, score.color);
        Assert.Equal(1f, Find("ScoreArrow").GetComponent<UISprite>().alpha);
        UILabel cars = Find("CarsLabel").GetComponent<UILabel>();
        Assert.Equal("0/0", cars.text);
        Assert.False(cars.enabled);

        Run("press Brake", "wait 5");
        Assert.DoesNotContain("Hold the brake to reverse", Labels());
        Assert.DoesNotContain("Hold the pedal to drive", Labels());
        Assert.Contains("Drag the wheel to steer", Labels());

        Run("release Brake");
        Roll();
        Run("wait 3");
        Assert.Equal(Color.green, score.color);
        Assert.Equal(0f, Find("ScoreArrow").GetComponent<UISprite>().alpha);
        // Waits until the clock reads 59.6; the label shows 00:59, so seconds are cut down, not
        // rounded up to a minute.
        Run("wait " + (59.6f - Game.GetCurrentTime()).ToString(CultureInfo.InvariantCulture));
        Assert.Contains("TIME 00:59", Labels());
    }

    [Fact]
    public void TheCameraCyclesItsViewsAndReversingSwapsTheChaseTarget()
    {
        PlayLevel1();
        SmoothFollow follow = Camera.main.GetComponent<SmoothFollow>();
        Run("click ButtonSwitchCamera");
        Assert.Equal(1, Game.GetCurrentCameraIndex());
        Assert.Null(follow.target);
        Assert.Equal(Find("DriverMount").transform.position, follow.transform.position);
        Run("click ButtonSwitchCamera");
        Assert.Equal(2, Game.GetCurrentCameraIndex());
        // Retrying reloads the level, so the camera is fetched again, and view 2 on the hood mount
        // carries over.
        Run("enter Goal1", "click ButtonRetry", "wait 4");
        follow = Camera.main.GetComponent<SmoothFollow>();
        Assert.Null(follow.target);
        Assert.Equal(Find("HoodMount").transform.position, follow.transform.position);
        Run("click ButtonSwitchCamera");
        Assert.Equal(0, Game.GetCurrentCameraIndex());
        Assert.Equal("CameraTarget", follow.target.name);

        // Braking with negative rpm moves the chase view 0 to reverse view 3 with its reverse
        // target.
        Run("press Brake", "rpm -10", "wait 0.1");
        Assert.Equal(3, Game.GetCurrentCameraIndex());
        Assert.Equal("CameraTargetReverse", follow.target.name);
        Run("release Brake", "rpm 10", "press Accelerator", "wait 0.1");
        Assert.Equal(0, Game.GetCurrentCameraIndex());
    }

    [Fact]
    public void SwitchingFromReverseViews3And4GoesOnToViews1And2()
    {
        PlayLevel1();
        Run("press Brake", "rpm -10", "wait 0.1", "release Brake", "wait 0.3");
        Assert.Equal(3, Game.GetCurrentCameraIndex());
        Run("click ButtonSwitchCamera");
        Assert.Equal(1, Game.GetCurrentCameraIndex());
        // rpm is still -10 from before, so braking here turns view 1 into view 4.
        Run("press Brake", "wait 0.1", "release Brake", "wait 0.3");
        Assert.Equal(4, Game.GetCurrentCameraIndex());
        Run("click ButtonSwitchCamera");
        Assert.Equal(2, Game.GetCurrentCameraIndex());
    }

    [Fact]
    public void DrivingSpawnsTimedTrailsAndTheWheelsTurnAndLeaveSlipMarks()
    {
        PlayLevel1();
        Transform holder = Find("TrailHolderRight").transform;
        Run("press Accelerator", "wait 0.1");
        Assert.Equal(new[] { "FxTrail" }, holder.Cast<Transform>().Select(t => t.name));
        WheelAlignScript wheel = Find("FrontLeftMesh").GetComponent<WheelAlignScript>();
        float turned = wheel.RotationValue;
        // GetGroundHit reports the velocity across the wheel as sideways slip, so the sideways 3
        // brings slip marks, while host-set rpm turns the wheel mesh.
        Run("rpm 100", "velocity 3 0 10", "wait 1.1");
        Assert.Empty(holder.Cast<Transform>());
        Assert.True(wheel.RotationValue > turned);
        Assert.Contains(Engine.Live(), g => g.name == "SlipMark(Clone)");
    }
}
