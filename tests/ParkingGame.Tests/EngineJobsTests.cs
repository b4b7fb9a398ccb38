/*
 * Runs single components through the test engine and checks what they do to transforms, particle
 * play state, sprite size and collider state. Each test builds objects with Make and sets the
 * component's fields. It then either ticks the engine or activates an object that was made
 * inactive, so the component's start-up code runs only after its fields are in place.
 */
using UnityEngine;
using Xunit;

public class EngineJobsTests : TestScene
{
    [Fact]
    public void FolowObjectRotationCopiesOnlyTheChosenAxes()
    {
        var anchor = new GameObject("anchor").transform;
        anchor.localRotation = Quaternion.Euler(10, 20, 30);
        var follower = Make<FolowObjectRotation>("follower");
        follower.anchor = anchor;
        follower.axisY = true;
        // Only axisY is set, so after one tick x and z must keep the follower's own 5 and 7 while
        // y takes the anchor's 20. The anchor's x of 10 and z of 30 must not carry over.
        follower.transform.localRotation = Quaternion.Euler(5, 0, 7);

        Engine.Tick();

        var euler = follower.transform.localRotation.eulerAngles;
        Assert.Equal(5, euler.x, 3);
        Assert.Equal(20, euler.y, 3);
        Assert.Equal(7, euler.z, 3);
    }

    [Fact]
    public void AnchorToOtherObjectFollowsTheTaggedObject()
    {
        // The follower has no reference to the anchor and must find it through the tag alone.
        var anchor = new GameObject("anchor") { tag = "Anchor" };
        var follower = Make<AnchorToOtherObject>("follower");
        follower.anchorTag = "Anchor";
        anchor.transform.position = new Vector3(1, 2, 3);
        anchor.transform.rotation = Quaternion.Euler(0, 90, 0);
        Engine.Tick();
        Assert.Equal(new Vector3(1, 2, 3), follower.transform.position);
        Assert.Equal(90, follower.transform.eulerAngles.y, 3);

        // With individualRotation on, the follower still moves to the anchor's position (4, 0, 0)
        // but keeps its own rotation, so y stays 0 instead of taking the anchor's 90.
        follower.individualRotation = true;
        follower.transform.rotation = Quaternion.identity;
        anchor.transform.position = new Vector3(4, 0, 0);
        Engine.Tick();
        Assert.Equal(new Vector3(4, 0, 0), follower.transform.position);
        Assert.Equal(0, follower.transform.eulerAngles.y, 3);
    }

    [Fact]
    public void CrashParticlesEmitterStopsOnAwakeAndPlaysOnRequest()
    {
        var particlesRoot = new GameObject("particles");
        var first = particlesRoot.AddComponent<ParticleSystem>();
        var second = Make<ParticleSystem>("child", particlesRoot.transform);
        first.Play();
        // The emitter is made inactive so its particle object can be set by reflection first.
        // Activating it then stops the root system, which was playing.
        var emitter = Make<CrashParticlesEmitter>("emitter", null, false);
        SetField(emitter, "_myParticleGameObject", particlesRoot);
        emitter.gameObject.SetActive(true);
        Assert.False(first.isPlaying);

        emitter.PlayParticles();
        Assert.True(first.isPlaying && second.isPlaying);
        // Passing false stops both the root system and the system on its child.
        emitter.PlayParticles(false);
        Assert.False(first.isPlaying || second.isPlaying);
    }

    [Fact]
    public void CrashParticlesEmitterWithoutObjectLogsAndPlaysNothing()
    {
        var parent = new GameObject("car").transform;
        var particles = Make<ParticleSystem>("exhaust", parent);
        var emitter = Make<CrashParticlesEmitter>("emitter", parent);
        // Console error output is redirected to a writer to capture the log and is restored in
        // finally, so later tests keep the real stream.
        var error = new System.IO.StringWriter();
        var old = System.Console.Error;
        System.Console.SetError(error);
        try { emitter.PlayParticles(); } finally { System.Console.SetError(old); }
        // With no particle object set, the emitter stays uninitialised and leaves the sibling
        // system under the same parent idle. The log names the parent, car.
        Assert.False(emitter.Init || particles.isPlaying);
        Assert.Contains("No particles to play! car", error.ToString());
    }

    [Fact]
    public void StretchSpriteTakesTheScreenSize()
    {
        // The screen size must be set before activation, because the sprite already holds 800 by
        // 600 right after SetActive.
        Screen.width = 800;
        Screen.height = 600;
        var sprite = Make<exSprite>("sprite", null, false);
        sprite.gameObject.AddComponent<StretchSpriteToScreenWidth>();
        sprite.gameObject.SetActive(true);
        Assert.Equal(800, sprite.width);
        Assert.Equal(600, sprite.height);
    }

    [Fact]
    public void TowObjectSlideDownSlidesAndReturns()
    {
        var car = new GameObject("car").transform;
        car.position = new Vector3(0, 1, 0);
        // The slide is a child of the car at local (0, 0.5, 2), so its world position is (0, 1.5,
        // 2).
        var slide = Make<BoxCollider>("slide", car, false);
        slide.transform.localPosition = new Vector3(0, 0.5f, 2);
        var slideDown = slide.gameObject.AddComponent<TowObjectSlideDown>();
        slide.gameObject.SetActive(true);
        // Activating the slide disables its collider and moves it to the SlideDown layer.
        Assert.False(slide.enabled);
        Assert.Equal(LayerMask.NameToLayer("SlideDown"), slide.gameObject.layer);

        var world = new GameObject("world").transform;
        world.position = new Vector3(10, 0, 0);
        slideDown.EnableCollider(true);
        slideDown.SetSlide(world);
        Assert.Same(world, slide.transform.parent);
        // After moving under world at x 10, the slide keeps its world x of 0 and ends 0.1 below
        // its earlier world height of 1.5.
        Assert.Equal(new Vector3(0, 1.4f, 2), slide.transform.position);
        Assert.False(slide.enabled);

        slideDown.ReturnSlide(car);
        // Returning the slide to the car puts back its original local position.
        Assert.Equal(new Vector3(0, 0.5f, 2), slide.transform.localPosition);
    }
}
