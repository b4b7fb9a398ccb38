/*
 * Checks that the recorder rewinds and then resumes recorded game state. Each test starts a level
 * with a GameStateRecorder and adds objects that carry their own state recorders. It runs the
 * engine to build a timeline, then calls StartRewind, RewindTo and StopRewind in that order, and
 * asserts what the scene shows at each point. The tests cover a trailer's enable state and an
 * animator's state, time and transform. They also check that unchanged values record nothing, that
 * recording again after a stop drops the later timeline, and that a restart during a rewind begins
 * again from zero.
 */
using System.Collections.Generic;
using System.Reflection;
using GameStateRecording;
using ParkingGame.Gameplay;
using UnityEngine;
using Xunit;

public class RewindTests : TestScene
{
    /// <summary>A GameStateRecorder, a GameManager and a car, ticked until the level has loaded.</summary>
    static GameStateRecorder StartLevel(params System.Action[] addObjects)
    {
        var recorder = Make<GameStateRecorder>("recorder");
        Make<GameManager>("game");
        Make<Vehicle>("car");
        // The extra objects are created before the first tick, so they already exist while the
        // level loads.
        foreach (var add in addObjects) add();
        // These are the same two ticks that LoadLevel uses to let the GameManager load the level.
        Engine.Tick();
        Engine.Tick();
        return recorder;
    }

    /// <summary>A trailer rig with its recorder, enabled one second into the level, recorded
    /// until 1.5 s.</summary>
    static TrailerController RecordTrailerEnabledAtOneSecond(out GameStateRecorder recorder)
    {
        // This stays null until StartLevel invokes the action, and the lambda assigns it there.
        TrailerController rig = null;
        recorder = StartLevel(() =>
        {
            rig = Make<TrailerController>("rig");
            Make<Trailer>("trailer", rig.transform).gameObject.AddComponent<Rigidbody>();
            Make<CharacterJoint>("cabin", rig.transform);
            rig.gameObject.AddComponent<TrailerControllerStateRecorder>();
        });
        // The timeline is: trailer off from 0 to 1 s, on at 1 s, and recording ends at 1.5 s. A
        // rewind to 0.5 s should therefore show it off, and a rewind to 1.2 s should show it on.
        Engine.Run(1f);
        rig.EnableTrailer(true);
        Engine.Run(0.5f);
        return rig;
    }

    static bool Enabled(TrailerController rig)
    {
        // The trailer counts as enabled only when the isActive flag is set and a Trailer component
        // is found in the children.
        return rig.isActive && rig.GetComponentInChildren<Trailer>() != null;
    }

    static int Changes<T>(ValueChangeTracker<T> tracker)
    {
        // This reads the private changeTimes list through reflection, so its Count is the number
        // of changes that were stored.
        var field = typeof(ValueChangeTracker<T>).GetField("changeTimes", BindingFlags.Instance | BindingFlags.NonPublic);
        return ((List<float>)field.GetValue(tracker)).Count;
    }

    [Fact]
    public void TrailerRewindFollowsTheRecordedEnableAndRecordsOnFromTheStop()
    {
        var rig = RecordTrailerEnabledAtOneSecond(out var recorder);
        var states = new List<GameStateRecorder.RecorderState>();
        // Each state change is appended in order, so the assertion below checks both the sequence
        // and that no extra events were raised.
        recorder.StateChanged += states.Add;

        recorder.StartRewind();
        // A rewind stops game time.
        Assert.Equal(0f, Time.timeScale);
        recorder.RewindTo(0.5f);
        Assert.False(Enabled(rig));
        recorder.RewindTo(1.2f);
        Assert.True(Enabled(rig));
        recorder.StopRewind();
        // Recording resumes from the 1.2 s stop point rather than from 1.5 s, so 0.2 s later the
        // recorded time is about 1.4 (checked to one digit).
        Engine.Run(0.2f);
        Assert.True(Enabled(rig));
        Assert.Equal(1.4f, recorder.RecordedTime, 1);
        Assert.Equal(new[] { GameStateRecorder.RecorderState.Rewinding, GameStateRecorder.RecorderState.Recording }, states);

        // The trailer is turned off at 1.4 s and recorded until 1.6 s. This shows that the new
        // timeline written after the stop is the one that plays back.
        rig.EnableTrailer(false);
        Engine.Run(0.2f);
        recorder.StartRewind();
        recorder.RewindTo(1.3f);
        Assert.True(Enabled(rig));
        recorder.RewindTo(1.55f);
        Assert.False(Enabled(rig));
    }

    [Fact]
    public void AnimatorRewindPlaysBackStateTimeAndTransform()
    {
        Animator animator = null;
        var recorder = StartLevel(() =>
        {
            animator = Make<Animator>("door");
            animator.gameObject.AddComponent<AnimatorStateRecorder>().recordTransform = true;
        });
        // State hash 1 plays on layer 0 from time 0. At 1 s, state 2 starts and the object moves
        // to x = 5.
        animator.Play(1, 0, 0f);
        Engine.Run(1f);
        animator.Play(2, 0, 0f);
        animator.transform.position = new Vector3(5, 0, 0);
        Engine.Run(0.5f);

        recorder.StartRewind();
        recorder.RewindTo(0.5f);
        Assert.Equal(1, animator.GetCurrentAnimatorStateInfo(0).fullPathHash);
        // Half a second into state 1, the normalized time is expected to be about 0.5, within 0.1.
        Assert.Equal(0.5f, animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 0.1f);
        Assert.Equal(Vector3.zero, animator.transform.position);
        recorder.RewindTo(1.3f);
        Assert.Equal(new Vector3(5, 0, 0), animator.transform.position);
        recorder.StopRewind();
        // After StopRewind, the animator resumes at the normalized time recorded for 1.3 s, within
        // 0.005.
        var recorded = (AnimatorState)animator.GetComponent<AnimatorStateRecorder>().ObjectState;
        Assert.Equal(2, animator.GetCurrentAnimatorStateInfo(0).fullPathHash);
        Assert.Equal(recorded.stateNormalizedTime.GetValue(1.3f), animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 0.005f);
        Engine.Run(0.5f);
        // State 2 began at 1 s, so its time at 1.3 s is about 0.3. Running 0.5 s more gives about
        // 0.8.
        Assert.Equal(0.8f, animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 0.1f);
    }

    [Fact]
    public void UnchangedValuesAddNothingAndTheFutureIsDroppedWhenRecordingGoesOn()
    {
        Animator animator = null;
        var recorder = StartLevel(() =>
        {
            animator = Make<Animator>("door");
            animator.gameObject.AddComponent<AnimatorStateRecorder>();
        });
        var state = (AnimatorState)animator.GetComponent<AnimatorStateRecorder>().ObjectState;
        animator.Play(1, 0, 0f);
        Engine.Run(1f);
        animator.Play(2, 0, 0f);
        Engine.Run(0.5f);
        // Only two changes are stored, state 1 at the start and state 2 at 1 s. The frames in
        // between that repeat the same hash add nothing.
        Assert.Equal(2, Changes(state.stateHash));

        // The recorder stops at 0.5 s and records 0.8 s more, to 1.3 s. The change to state 2 at 1
        // s is discarded, so state 1 holds at 1.2 s and one change remains.
        recorder.StartRewind();
        recorder.RewindTo(0.5f);
        recorder.StopRewind();
        Engine.Run(0.8f);
        recorder.StartRewind();
        recorder.RewindTo(1.2f);
        Assert.Equal(1, animator.GetCurrentAnimatorStateInfo(0).fullPathHash);
        Assert.Equal(1, Changes(state.stateHash));
    }

    [Fact]
    public void AStoppedRewindDropsTheTrailerChangesAfterIt()
    {
        var rig = RecordTrailerEnabledAtOneSecond(out var recorder);
        recorder.StartRewind();
        recorder.RewindTo(0.5f);
        recorder.StopRewind();
        // Recording on from 0.5 s to 1.3 s overwrites the enable at 1 s, so at 1.2 s the trailer
        // is off.
        Engine.Run(0.8f);

        recorder.StartRewind();
        recorder.RewindTo(1.2f);
        Assert.False(Enabled(rig));
    }

    [Fact]
    public void RestartDuringRewindRunsTheGameAndRecordingFromZero()
    {
        var recorder = StartLevel();
        Engine.Run(1f);
        recorder.StartRewind();
        // A restart in the middle of a rewind restores time scale 1 and sets the recorder to Idle.
        // After the next frames it is Recording again, with its time counted from the restart.
        GameManager.Instance.RestartGame();
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(GameStateRecorder.RecorderState.Idle, recorder.State);
        Engine.Run(0.5f);
        Assert.Equal(GameStateRecorder.RecorderState.Recording, recorder.State);
        Assert.Equal(0.5f, recorder.RecordedTime, 1);
    }
}
