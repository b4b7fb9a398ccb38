/*
 * Sets a light's shadow bias per level from the current vehicle type. Start caches the light's
 * original bias and subscribes to the level-loaded event. Each load then applies the first
 * matching entry from settings, or falls back to that original bias.
 */
using UnityEngine;

public class ChangeShadowBiasVehicleDepending : MonoBehaviour {

	public Light myLight;
	float startBiasValue;
	public CarSettingBiasValue[] settings;

	void Start () {
		if(myLight == null){
			myLight = GetComponent<Light>();
		}
		
		if(myLight == null){
			Debug.LogError("NO LIGHT TO CONTROL");
			enabled = false;
			return;
		}
		startBiasValue = myLight.shadowBias; 

		if(ParkingGame.Gameplay.GameManager.Instance != null){
			ParkingGame.Gameplay.GameManager.Instance.LevelLoaded += Instance_LevelLoaded;
		}
		Debug.LogError("ACTIVE TIER: " + Graphics.activeTier);
	}

	void OnDestroy(){
		if(ParkingGame.Gameplay.GameManager.Instance != null){
			ParkingGame.Gameplay.GameManager.Instance.LevelLoaded -= Instance_LevelLoaded;
		}
	}

	void SetShadowBias(float biasValue){
		myLight.shadowBias = biasValue;
	}

	void Instance_LevelLoaded ()
	{
		// Resetting first keeps the previous level's vehicle bias from carrying over when no entry
		// matches.
		SetShadowBias(startBiasValue);
		for(int i=0;i<settings.Length;i++){
			if(Settings.GameSettings.Instance.levelSettings.VehicleType == settings[i].carSetting){
				SetShadowBias(settings[i].biasValue);
				break;
			}
		}
	}
}
