/*
 * Tests for the bird's flight, run frame by frame through the Play helper. Each test loads a scene
 * with Play.LoadFlying or Play.Load, drives it with Play.Frames, and reads the bird's Flight
 * state, its rig, camera holder, particle systems and animator. Play.Frames takes a frame count
 * and then either input values or held buttons such as "mouse0" and "mouse1". Several assertions
 * only hold at 60 frames a second: 30 frames remove 0.5 from a timer that counts seconds. Tests
 * share no state beyond what each load rebuilds.
 */
using System.Linq;
using FMODUnity;
using UnityEngine;
using Xunit;

public class FlightTests
{
    /// <summary>
    /// Gives one frame of vertical input dy, then 70 quiet frames so the speed can settle on the
    /// target for the band that dy lands in. It returns that settled speed.
    /// </summary>
    static float SpeedAfterPitch(Flight flight, float dy)
    {
        Play.Frames(1, 0, dy);
        Play.Frames(70);
        return flight.currentSpeed;
    }

    [Fact]
    public void MouseSteersTheRigBirdAndCameraHolderWhileTheBirdFliesAtCurrentSpeed()
    {
        // At 10 units of z in 60 frames, the bird starts at 10 units a second with no input.
        Flight flight = Play.LoadFlying();
        Play.Frames(1);
        Vector3 start = flight.transform.position;
        Play.Frames(60);
        Assert.Equal(10f, flight.transform.position.z - start.z, 2);
        // Sixty frames of input 10, 10 hold the turn at its limit: turnPercent reaches 1 and the
        // rig is pushed up to its ceiling of 5.
        Play.Frames(60, 10, 10);
        Vector3 heading = flight.transform.forward;
        Play.Frames(1, 10, 10);
        Assert.Equal(1f, flight.turnPercent, 3);
        Assert.Equal(5f, flight.rig.transform.localPosition.y, 3);
        // One more frame of the same input turns the heading by 15 degrees. A positive cross
        // product y means the new forward gained +x: for (0,0,1) and (sin θ,0,cos θ) the y
        // component is sin θ.
        Assert.Equal(15f, Vector3.Angle(heading, flight.transform.forward), 1);
        Assert.True(Vector3.Cross(heading, flight.transform.forward).y > 0);
        Vector3 holder = flight.cameraHolder.transform.localEulerAngles;
        // An x of 315 is a pitch of -45 degrees wrapped into the 0 to 360 range that
        // localEulerAngles returns.
        Assert.Equal(315f, holder.x, 1);
        Assert.Equal(60f, holder.y, 1);
    }

    [Fact]
    public void FlappingBoostsSpeedAndBurstsFeathersAndFastFlightTurnsOnDrafts()
    {
        Flight flight = Play.LoadFlying();
        Play.Frames(1);
        Assert.False(flight.featherburst.isPlaying);
        // Holding the left button for 70 frames flaps. The speed settles at 15, up from 10, and
        // that is not yet fast enough to show draft1.
        Play.Frames(70, "mouse0");
        Assert.True(flight.featherburst.isPlaying);
        Assert.Equal(15f, flight.currentSpeed, 3);
        Assert.False(flight.draft1.activeSelf);
        Play.Frames(1);
        Assert.False(flight.feathertrail.isPlaying);
        // A steep dive of -100 settles at 40 according to PitchBandsSetTheTargetSpeed. At that
        // speed both drafts show and the hyperspeed particles play.
        SpeedAfterPitch(flight, -100);
        Assert.True(flight.draft1.activeSelf && flight.draft2.activeSelf);
        Assert.True(flight.hyperspeed.isPlaying);
    }

    [Fact]
    public void FlyingStraightOnSwervesAwayFromTheSeaStack()
    {
        Flight flight = Play.LoadFlying();
        // 2100 quiet frames, 35 seconds, leave the heading exactly on +z. The next 240 frames must
        // swing it mostly sideways (|x| > 0.9) before z reaches 390.
        Play.Frames(2100);
        Assert.Equal(new Vector3(0, 0, 1), flight.transform.forward);
        Play.Frames(240);
        Assert.True(Mathf.Abs(flight.transform.forward.x) > 0.9f);
        Assert.True(flight.transform.position.z < 390);
    }

    [Fact]
    public void TutorialCarriesTheBirdThenPromptsAFlapAndEndsAtTheFirstAura()
    {
        // Play.Load, not LoadFlying, starts in the tutorial. For its first 60 frames the bird is
        // carried: input moves neither the rig nor the path, which is exactly +10 in z.
        Play.Load();
        Flight flight = Play.Get<Flight>("Bird");
        var seeker = Play.Get<CameraPositionSeeker>("CamFlight");
        Aura aura = Play.Get<Aura>("Aura 0");
        GameObject shadow = flight.shadowToriiIsland;
        Renderer[] torii = GameObject.Find("Torii Island").GetComponentsInChildren<Renderer>();
        Play.Frames(1);
        Vector3 start = flight.transform.position;
        Play.Frames(60, 10, 10);
        Assert.Equal(Vector3.zero, flight.rig.transform.localPosition);
        Assert.Equal(start + new Vector3(0, 0, 10), flight.transform.position);
        // The flap prompt appears only after about 250 frames. Until then the torii island's
        // renderers are off and the camera seeker is disabled.
        Play.Frames(180);
        Assert.False(flight.flapPrompt.activeSelf);
        Assert.True(torii.All(r => !r.enabled));
        Play.Frames(70);
        Assert.True(flight.flapPrompt.activeSelf);
        Assert.False(seeker.enabled);
        Play.Frames(1, "mouse0");
        Assert.False(flight.flapPrompt.activeSelf);
        Assert.True(seeker.enabled);
        // Flies on for at most 600 frames, ten seconds, until the bird is inside the first aura. A
        // right click then solves it, which ends the tutorial, hides the shadow island and turns
        // the torii renderers back on.
        for (int i = 0; i < 600 && !aura.inside; i++) Play.Frames(1);
        Assert.True(aura.inside);
        Assert.True(flight.tutorial);
        Play.Frames(1, "mouse1");
        Play.Frames(1);
        Assert.True(aura.solved);
        Assert.False(flight.tutorial);
        Assert.False(shadow.activeSelf);
        Assert.True(torii.All(r => r.enabled));
    }

    [Fact]
    public void RightButtonChirpsInvertFlightFlipsYAndUpdateColorBlendsRedToWhite()
    {
        Flight flight = Play.LoadFlying();
        Play.Frames(1);
        Play.Frames(1, "mouse1");
        // A right click plays the chirp event, which RuntimeManager.Played records, and sets the
        // animator's Chirp flag.
        Assert.Contains(GameScene.Chirp, RuntimeManager.Played);
        Assert.True(flight.anim.GetBool("Chirp"));
        Play.Console("InvertFlight");
        Assert.True(flight.invertedFlight);
        // One frame of vertical input 10 moves the rig 1 unit, against 5 over 60 frames in the
        // first test. Under invertFlight the move goes down, to -1.
        Play.Frames(1, 0, 10);
        Assert.Equal(-1f, flight.rig.transform.localPosition.y, 3);
        Material body = flight.toriRend.materials[0];
        // Samples of the body colour as UpdateColor blends from red to white. At 0 it is (0.8, 0,
        // …), at 1/12 red is 0.9 and green 0.5, and at 1/3 green and blue are both 1.
        flight.UpdateColor(0);
        Assert.Equal(0.8f, body.color.r, 3);
        Assert.Equal(0f, body.color.g, 3);
        flight.UpdateColor(1f / 12);
        Assert.Equal(0.5f, body.color.g, 3);
        Assert.Equal(0.9f, body.color.r, 3);
        flight.UpdateColor(1f / 3);
        Assert.Equal(1f, body.color.g, 3);
        Assert.Equal(1f, body.color.b, 3);
    }

    [Fact]
    public void MoveTutorialShowsThePromptEndsTheTutorialAndNoticesTheMouseMoved()
    {
        Play.Load();
        Flight flight = Play.Get<Flight>("Bird");
        flight.movetutorial = true;
        Play.Frames(1);
        // Each aura's stored mouse position is set to the current one, so the move of 5 in the
        // next frame counts as a mouse move when the MoveTutorial console command runs.
        foreach (Aura aura in Object.FindObjectsOfType<Aura>()) aura.tmpMousePosition = Input.mousePosition;
        Play.Frames(1, 5, 0);
        string output = Play.Output(() => { Play.Console("MoveTutorial"); Play.Frames(2); });
        Assert.True(flight.movePrompt.activeSelf);
        Assert.False(flight.tutorial);
        Assert.Contains("Mouse moved", output);
        Assert.False(flight.movetutorial);
    }

    [Fact]
    public void FlightCameraEasesToTheHolderAndSitsFurtherBackWhenFaster()
    {
        Flight flight = Play.LoadFlying();
        var seeker = Play.Get<CameraPositionSeeker>("CamFlight");
        // The seeker is switched on by hand because LoadFlying does not leave it enabled. After 60
        // frames it must trail the holder by 0.5 to 3 units of z.
        seeker.enabled = true;
        Transform holder = flight.cameraHolder.transform;
        Play.Frames(60);
        Assert.InRange(holder.position.z - seeker.transform.position.z, 0.5f, 3f);
        // Disabling Flight stops the bird, so 120 frames let the camera close to within 0.01 of
        // the holder.
        flight.enabled = false;
        Play.Frames(120);
        Assert.True(Vector3.Distance(holder.position, seeker.transform.position) < 0.01f);
        flight.enabled = true;
        Play.Frames(70, "mouse0");
        flight.enabled = false;
        Play.Frames(120);
        Vector3 back = holder.position - seeker.transform.position;
        // After a flap the frozen camera rests behind the holder by 5*5/30, about 0.833 units
        // along holder.forward, and has the holder's rotation.
        Assert.Equal(5f * 5 / 30, Vector3.Dot(back, holder.forward), 2);
        Assert.Equal(holder.rotation, seeker.transform.rotation);
    }

    [Fact]
    public void AnimationStatesCountFlapsGlideWaitPerchAndWalk()
    {
        Flight flight = Play.LoadFlying();
        Animator anim = flight.anim;
        Play.Frames(1);
        anim.SetFloat("timeToGlide", 1);
        Play.Frames(30);
        // The 30 frames count timeToGlide down by 0.5, from 1, which is one unit per second at 60
        // frames a second.
        Assert.Equal(0.5f, anim.GetFloat("timeToGlide"), 2);
        // Alternating Glide and Flap keeps the flap counter between 0 and 2. Once the flaps are
        // drained to 0, entering Glide picks a new timeToGlide between 2 and 6.
        for (int i = 0; i < 30; i++)
        {
            anim.Play("Glide");
            anim.Play("Flap");
            Assert.InRange(anim.GetInteger("flaps"), 0, 2);
        }
        while (anim.GetInteger("flaps") > 0) anim.Play("Flap");
        anim.Play("Glide");
        Assert.InRange(anim.GetFloat("timeToGlide"), 2f, 6f);

        var actions = new System.Collections.Generic.HashSet<float>();
        // Sixty entries into Perched must yield RandomAction values of exactly 0, 1 and 2, each at
        // least once and no others.
        for (int i = 0; i < 60; i++)
        {
            anim.Play("Perched");
            actions.Add(anim.GetFloat("RandomAction"));
        }
        Assert.Equal(new[] { 0f, 1f, 2f }, actions.OrderBy(a => a));

        anim.Play("Waiting");
        float wait = anim.GetFloat("Wait");
        Assert.InRange(wait, 1f, 3f);
        Play.Frames(30);
        // Wait starts between 1 and 3 and falls 0.5 per 30 frames. After 200 more frames it rests
        // between -1/60 and 0, at most one frame's step below zero.
        Assert.Equal(wait - 0.5f, anim.GetFloat("Wait"), 2);
        Play.Frames(200);
        Assert.InRange(anim.GetFloat("Wait"), -1f / 60, 0f);

        Transform tori = anim.transform;
        anim.Play("Walking");
        Vector3 from = tori.position;
        // Walking covers 1 unit in 30 frames and stops after 2 units with walkFinished set.
        // Entering Walking again moves the bird on from where it stopped, to 3 units.
        Play.Frames(30);
        Assert.Equal(1f, Vector3.Distance(from, tori.position), 2);
        Assert.False(anim.GetBool("walkFinished"));
        Play.Frames(40);
        Assert.Equal(from + tori.forward * 2, tori.position);
        Assert.True(anim.GetBool("walkFinished"));
        anim.Play("Walking");
        Play.Frames(30);
        Assert.Equal(from + tori.forward * 3, tori.position);
    }

    [Fact]
    public void PitchBandsSetTheTargetSpeedAndTheRigStaysWithinVertMax()
    {
        Flight flight = Play.LoadFlying();
        Play.Frames(1);
        // Pitch bands tested in turn: -25 gives 20, -100 gives 40 with the rig at -5, 75 gives
        // 7.5, and 100 gives 5 with the rig at +5. The rig keeps its offset through the 70 quiet
        // frames.
        Assert.Equal(20f, SpeedAfterPitch(flight, -25), 3);
        Assert.Equal(40f, SpeedAfterPitch(flight, -100), 3);
        Assert.Equal(-5f, flight.rig.transform.localPosition.y, 3);
        Assert.Equal(7.5f, SpeedAfterPitch(flight, 75), 3);
        Assert.Equal(5f, SpeedAfterPitch(flight, 100), 3);
        Assert.Equal(5f, flight.rig.transform.localPosition.y, 3);
    }

    [Fact]
    public void SpeedNeverExceedsMaxSpeedEvenFlappingInASteepDive()
    {
        Flight flight = Play.LoadFlying();
        // maxSpeed is set to 30, below the dive band's 40. Flapping on the first 5 frames of every
        // 10 over 100 frames must never push the speed past 30, and it settles exactly at the cap.
        flight.maxSpeed = 30;
        Play.Frames(1);
        Play.Frames(1, 0, -100);
        float top = 0;
        for (int i = 0; i < 200; i++)
        {
            if (i < 100 && i % 10 < 5) Play.Frames(1, "mouse0"); else Play.Frames(1);
            top = Mathf.Max(top, flight.currentSpeed);
        }
        Assert.True(top <= 30f);
        Assert.Equal(30f, flight.currentSpeed, 3);
    }
}
