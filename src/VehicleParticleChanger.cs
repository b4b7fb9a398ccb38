/*
 * Picks ground effects for a wheel: a short downward raycast finds the surface below, its
 * materials are looked up in groundTypeMaterials, and SetParticle switches to the matching
 * particle system and skidmarks. Particles are stopped while the GameStateRecorder is rewinding
 * and played again on its state changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using ParkingGame.Gameplay;
using ParkingGame.Cameras;

public class VehicleParticleChanger : MonoBehaviour {
 
    public LayerMask checkMask;
    public List<GroundTypeMaterial> groundTypeMaterials = new List<GroundTypeMaterial>();
    public List<GroundTypeParticle> useParticles = new List<GroundTypeParticle>();
    public enum GroundType
    {
        None = 0,
        Asphalt,
        Sand,
        Gravel,
        Grass,
        Water
    }
    [Serializable]
    public class GroundTypeParticle
    {
        public GroundType groundType;
        public Skidmarks skidmark;
        public ParticleSystem particle;
    }
    [Serializable]
    public class GroundTypeMaterial
    {
        public GroundType groundTye;
        public List<Material> materials;
    }
    private int timeUntilRaycast;
    private Wheel wheel;
    /// <summary>
    /// Object hit last time; further hits on the same object skip the material lookup.
    /// </summary>
    GameObject lastCheckedObject;
    /// <summary>
    /// Entry currently in use, or null when the last ground type had none.
    /// </summary>
    GroundTypeParticle lastUsedParticle;
    private const int framesPerRaycast = 30;

    void Start()
    {
        wheel = GetComponent<Wheel>();
        timeUntilRaycast = 0;
        GameStateRecorder.Instance.StateChanged += OnRewindEnded;
    }

    void OnDestroy() {
        if (GameStateRecorder.Instance != null) {
            GameStateRecorder.Instance.StateChanged -= OnRewindEnded;
        }
    }
	void OnDrawGizmos()
	{
		Gizmos.color = new Color(0F,0F,1F);
		Gizmos.DrawRay(this.transform.position, -transform.up*1);
	}

    //When moving, ray cast each ground type and set the skidmarks found
    void LateUpdate()
    {
		// After a hit the counter becomes 30 and counts down to 0, so the ray is cast again on the
		// 31st frame; a miss leaves it at 0 and casting repeats every frame.
		if(timeUntilRaycast <= 0)
		{
        RaycastHit hit;
         // Casts one unit along the wheel's local down, against checkMask layers only.
         if (Physics.Raycast(this.transform.position, -transform.up, out hit, 1, checkMask.value))
         {
            if (hit.collider.gameObject != lastCheckedObject) {
                lastCheckedObject = hit.collider.gameObject;
                
                Renderer renderer = hit.collider.gameObject.GetComponent<Renderer>();
                
                if (renderer != null) {
                    // Every matching material and ground pair calls SetParticle, so when several
                    // match, the last one checked wins.
                    for (int i = 0; i < renderer.sharedMaterials.Length; i++) {
                        for (int j = 0; j < groundTypeMaterials.Count; j++) {
                            if (groundTypeMaterials[j].materials.Contains(renderer.sharedMaterials[i])) {
                                SetParticle(groundTypeMaterials[j].groundTye);
                            }
                        }
                    }
                }
            }
			timeUntilRaycast = framesPerRaycast;
		}//if RayCast
		}//if(time..)
		else
		{timeUntilRaycast--;} 
        // Stops the particle on every frame spent rewinding.
        if(GameStateRecorder.Instance.State == GameStateRecorder.RecorderState.Rewinding
            && lastUsedParticle != null
            && lastUsedParticle.particle != null) {
            //stop particle system on rewind
            lastUsedParticle.particle.Stop();
        }
    }

    //when rewind is finished
    void OnRewindEnded(GameStateRecorder.RecorderState state) {
        //on no rewinding, play particle again (is everything went well!)
        if (lastUsedParticle != null && lastUsedParticle.particle != null) {
            // This runs on every recorder state change, whatever the new state, so the last
            // particle is replayed each time.
            lastUsedParticle.particle.Play();
        }
    }

	//Depending on the ground type, show an effect (particle system) and a texture trail (skidmarks).
	void SetParticle(GroundType ground)
	{
        //stopplay old particle
        if (lastUsedParticle != null && lastUsedParticle.particle != null) {
            lastUsedParticle.particle.Stop();
        }
        // Find returns the first entry for this ground type; with none, the old skidmarks stay on
        // the wheel.
        lastUsedParticle = useParticles.Find(x => x.groundType == ground);
        if (lastUsedParticle == null) {
            return;
        }
        
        //set new skidmarks
        wheel.SetSkidmarks(lastUsedParticle.skidmark);

        //play new particle
        if (lastUsedParticle.particle != null) {
            lastUsedParticle.particle.Play();
        }
	}

}
