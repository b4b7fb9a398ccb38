using System.Collections.Generic;
using ParkingGame.Gameplay;
using UnityEngine;
using Xunit;
using Ground = VehicleParticleChanger.GroundType;

public class GroundParticlesTests : TestScene
{
    static readonly int groundLayer = LayerMask.NameToLayer("Ground");
    readonly List<VehicleParticleChanger.GroundTypeMaterial> materials = new List<VehicleParticleChanger.GroundTypeMaterial>();
    readonly List<VehicleParticleChanger.GroundTypeParticle> particles = new List<VehicleParticleChanger.GroundTypeParticle>();
    GameStateRecorder recorder;
    Wheel wheel;

    /// <summary>A recorder, a level recording for a few frames and a wheel one unit above x with
    /// its particle changer looking for the ground layer.</summary>
    void StartLevel(float x = 0)
    {
        recorder = Make<GameStateRecorder>("recorder");
        Make<GameManager>("game");
        Make<Vehicle>("car");
        wheel = Make<Wheel>("wheel", null, false);
        wheel.transform.position = new Vector3(x, 1, 0);
        var changer = wheel.gameObject.AddComponent<VehicleParticleChanger>();
        changer.checkMask = 1 << groundLayer;
        changer.groundTypeMaterials = materials;
        changer.useParticles = particles;
        wheel.gameObject.SetActive(true);
        Engine.Run(0.1f);
    }

    /// <summary>A unit box at x with a material listed under that ground type, on the ground
    /// layer unless said otherwise; the ground type plays its own particle and gives its own
    /// skidmarks.</summary>
    ParticleSystem MakeGround(Ground type, float x, int layer = -1)
    {
        var material = new Material(Shader.Find("Standard"));
        materials.Add(new VehicleParticleChanger.GroundTypeMaterial { groundTye = type, materials = new List<Material> { material } });
        var box = Make<BoxCollider>(type.ToString());
        box.transform.position = new Vector3(x, 0, 0);
        box.gameObject.layer = layer < 0 ? groundLayer : layer;
        box.gameObject.AddComponent<MeshRenderer>().sharedMaterials = new[] { material };
        var particle = Make<ParticleSystem>(type + " particle");
        particles.Add(new VehicleParticleChanger.GroundTypeParticle { groundType = type, particle = particle, skidmark = Make<Skidmarks>(type + " skidmarks") });
        return particle;
    }

    Skidmarks SkidmarksOf(Ground type)
    {
        return particles.Find(x => x.groundType == type).skidmark;
    }

    static void Ticks(int frames)
    {
        for (int i = 0; i < frames; i++) Engine.Tick();
    }

    [Fact]
    public void GroundPlaysItsParticleGivesItsSkidmarksAndStopsWhileRewinding()
    {
        var sand = MakeGround(Ground.Sand, 0);
        StartLevel();
        Assert.True(sand.isPlaying);
        Assert.Same(SkidmarksOf(Ground.Sand), wheel.Skidmarks);

        recorder.StartRewind();
        Engine.Tick();
        Assert.False(sand.isPlaying);
        recorder.StopRewind();
        Assert.True(sand.isPlaying);
    }

    [Fact]
    public void AMissIsRetriedEachFrameAHitWaitsThirtyFramesAndGroundWithoutParticleOnlyStops()
    {
        MakeGround(Ground.Asphalt, -10, 0);
        var sand = MakeGround(Ground.Sand, 0);
        var gravel = MakeGround(Ground.Gravel, 10);
        MakeGround(Ground.Water, 20);
        particles.RemoveAt(particles.Count - 1);
        MakeGround(Ground.Grass, 30);
        materials.RemoveAt(materials.Count - 1);
        // Asphalt lies on a layer the mask leaves out: a miss, so the next frame casts again.
        StartLevel(-10);
        Assert.Null(wheel.Skidmarks);
        wheel.transform.position = new Vector3(0, 1, 0);
        Engine.Tick();
        Assert.True(sand.isPlaying);

        wheel.transform.position = new Vector3(10, 1, 0);
        Ticks(29);
        Assert.True(sand.isPlaying);
        Ticks(2);
        Assert.False(sand.isPlaying);
        Assert.True(gravel.isPlaying);
        Assert.Same(SkidmarksOf(Ground.Gravel), wheel.Skidmarks);

        // Grass's material is listed under no ground type: nothing changes.
        wheel.transform.position = new Vector3(30, 1, 0);
        Ticks(31);
        Assert.True(gravel.isPlaying);

        // Water has no particle entry: the old particle stops and the skidmarks stay.
        wheel.transform.position = new Vector3(20, 1, 0);
        Ticks(31);
        Assert.False(gravel.isPlaying);
        Assert.Same(SkidmarksOf(Ground.Gravel), wheel.Skidmarks);
    }
}
