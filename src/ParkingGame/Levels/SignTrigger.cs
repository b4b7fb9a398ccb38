/*
 * Asks the sign manager to show its sign while a vehicle is inside its trigger volume and to hide
 * it once the vehicle has left. Enter and exit events are counted per vehicle collider, so the
 * first entry shows the icon and the last exit hides it. With playOnlyOnce, the zone ignores
 * vehicles after its first hide until the game restarts. The trigger's transform and settings are
 * stored in the element parameters when the level is saved and restored from them when it is
 * loaded.
 */
using UnityEngine;
using System.Collections.Generic;
using ParkingGame.Gameplay;

namespace ParkingGame.Levels
{
	public class SignTrigger : LevelElement
	{
		public TriggerObject trigger;
		[Space]
		public Signs sign;
		public float fadingTime = 1f;
		public bool playOnlyOnce;

		private SignManager signManager;
		private GameObjectAnimation signAnimation;
		
		private int vehicleLayer;
		
		/// <summary>
		/// Number of vehicle colliders currently inside the trigger.
		/// </summary>
		private int colliderCount = 0;
		
		private bool wasTriggered = false;
		/// <summary>
		/// Set on the first hide. Cleared only by a game restart.
		/// </summary>
		private bool playedAtLeastOnce = false;
		
	    void Start ()
		{	
			vehicleLayer = LayerMask.NameToLayer("Vehicle");
		
			trigger.TriggerEnter += HandleTriggerEnter;
			trigger.TriggerExit += HandleTriggerExit;

	
			if (GameManager.Instance != null)
			{
				GameManager.Instance.GameRestart += HandleGameRestart;
			}
			
			// Depends on SignManager.Start having already run. If it has not, an error is logged
			// and this zone never shows its sign.
			if (signManager == null)
			{
				if (SignManager.instance != null)
				{
					signManager = SignManager.instance;
				}
				else
				{
					Debug.LogError("No SignManager detected! - check if SignIcons prefab is added to HUD in game scene");
				}
			}

		}
		
	    protected override void OnDestroy ()
		{
			base.OnDestroy ();
			if (trigger)
			{
				trigger.TriggerEnter -= HandleTriggerEnter;
				trigger.TriggerExit -= HandleTriggerExit;
			}
			
			if (GameManager.Instance != null)
			{
				GameManager.Instance.GameRestart -= HandleGameRestart;
			}
		}
		
		private void HandleGameRestart ()
		{
			playedAtLeastOnce = false;
		}
		
		private void HandleTriggerEnter (Collider obj)
		{
			if (obj.gameObject.layer != vehicleLayer)
			{
				return;
			}
			
			if (playOnlyOnce && playedAtLeastOnce)
			{
				return;
			}
			
			// Only the first vehicle collider to enter shows the sign.
			if (signManager != null && colliderCount == 0)
			{
				signManager.SetIconState(true, sign, fadingTime);
			}
			
			colliderCount ++;
		}
		
		private void HandleTriggerExit (Collider obj)
		{
			if (obj.gameObject.layer != vehicleLayer) return;
			
			if (playOnlyOnce && playedAtLeastOnce)
			{
				return;
			}
			
			// An exit whose entry was ignored or counted before a reset leaves the count at zero.
			if (colliderCount == 0)
			{
				return;
			}
			
			colliderCount --;
			
			// Only the last collider to leave hides the sign and marks it as played.
			if (signManager != null && colliderCount == 0)
			{
				signManager.SetIconState(false, sign, fadingTime);
				playedAtLeastOnce = true;
			}
		}

		protected override void ElementParametersLoaded()
		{
			base.ElementParametersLoaded();

			TransformValue tmpTransformValue = (TransformValue)elementParameters["triggerTransform"];
			sign = (Signs)elementParameters["sign"];
			fadingTime = (float)elementParameters["fadingTime"];
			// Saved data without this key loads as play-once.
			if (elementParameters.ContainsKey("playOnce"))
			{
				playOnlyOnce = (bool)elementParameters["playOnce"];
			}
			else
			{
				playOnlyOnce = true;
			}

			// The placement goes to the trigger object, not to this element.
			trigger.transform.position = tmpTransformValue.Position;
			trigger.transform.localScale = tmpTransformValue.Scale;
			trigger.transform.localRotation = Quaternion.Euler(tmpTransformValue.Rotation);
		}
		
		protected override void ElementParametersSaving()
		{
			base.ElementParametersSaving();

			if (elementParameters == null)
			{
				elementParameters = new Dictionary<object, object>();
			}

			TransformValue transformValue = new TransformValue(trigger.transform);

			elementParameters["triggerTransform"] = transformValue;
			elementParameters["sign"] = sign;
			elementParameters["fadingTime"] = fadingTime;
			elementParameters["playOnce"] = playOnlyOnce;
		}

		/// <summary>
		/// Clearing the count means enter events from before the reset cannot stop the sign from
		/// showing on the next entry.
		/// </summary>
		public override void ResetObjectState()
		{
			base.ResetObjectState();

			colliderCount = 0;
		}
	}
}
