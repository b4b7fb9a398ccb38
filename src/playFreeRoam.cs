/*
 * Drives a free-roam button that stays locked until enough vehicles are bought, unless a remote
 * flag forces it open. The lock is recomputed at start and after each successful in-app purchase;
 * a press while locked plays a lock animation, a press while unlocked fills the level settings and
 * loads the game scene.
 */
using System.Collections;
using ParkingGame.Levels;
using Settings;
using UnityEngine;

[RequireComponent(typeof(Button))]
public class PlayFreeRoam : MonoBehaviour
{
	private Button button;

	public GameObject stateUnlocked;

	public GameObject stateLocked;

	public Label remainingCount;

	private bool isAnimating;

	public GameObjectAnimation LockStateAnimation;

	private bool isLocked = true;

	private void Awake()
	{
		// The lock animation stays hidden at zero scale until it is played.
		LockStateAnimation.gameObject.transform.localScale = Vector3.zero;
		isAnimating = false;
	}

	private void Start()
	{
		CheckVehiclesAndSetState();
		button = GetComponent<Button>();
		button.ButtonUp += LaunchFreeRoam;
		IAP.StoreManager.Instance.InAppPurchuaseSuccess += HandleInAppPurchaseSuccess;
	}

	private void OnDestroy()
	{
		if (button != null)
		{
			button.ButtonUp -= LaunchFreeRoam;
		}
		if (IAP.StoreManager.Instance != null)
		{
			IAP.StoreManager.Instance.InAppPurchuaseSuccess -= HandleInAppPurchaseSuccess;
		}
	}

	private void HandleInAppPurchaseSuccess(string iap)
	{
		CheckVehiclesAndSetState();
	}

	private void CheckVehiclesAndSetState()
	{
		if (!PluginManagerUtil.GetRemoteParamBool(RemoteParamName.FORCE_FREEROAM_UNLOCK, false))
		{
			// With the default threshold of 2 and one owned vehicle, the button stays locked and
			// the label shows 1.
			int remoteParameterInt = PluginManagerUtil.GetRemoteParameterInt(RemoteParamName.VEHICLE_COUNT_TO_UNLOCK_FREEROAM, 2);
			int unlockedCount = UnlockedVehicleCount();
			if (unlockedCount >= remoteParameterInt)
			{
				SetState(true);
				return;
			}
			SetState(false);
			if (remainingCount != null)
			{
				remainingCount.Text = (remoteParameterInt - unlockedCount).ToString();
			}
		}
		else
		{
			SetState(true);
		}
	}

	private int UnlockedVehicleCount()
	{
		IAP.IAPItemID _iapID;
		int count = 0;
		// Counts vehicle types 0 to 9 whose mapped IAP is owned; unmapped types, and any above 9,
		// never count.
		for (int i = 0; i < 10; i++)
		{
			if (CheckVehicleUnlocked((VehicleType)i, out _iapID))
			{
				count++;
			}
		}
		return count;
	}

	private bool CheckVehicleUnlocked(VehicleType v)
	{
		IAP.IAPItemID _iapID;
		return CheckVehicleUnlocked(v, out _iapID);
	}

	private bool CheckVehicleUnlocked(VehicleType v, out IAP.IAPItemID iap)
	{
		if (IAP.IAPStoreData.vehiclesToIAPsMap.TryGetValue(v, out iap) && IAP.StoreManager.Instance.ItemOrDependenciesPurchaseCheck(iap))
		{
			return true;
		}
		return false;
	}

	private void SetState(bool state)
	{
		isLocked = !state;
		stateLocked.SetActive(!state);
		stateUnlocked.SetActive(state);
	}

	private void LaunchFreeRoam(Button b)
	{
		if (isLocked)
		{
			// isAnimating blocks a restart until the coroutine ends about three seconds later.
			if (LockStateAnimation != null && !isAnimating)
			{
				isAnimating = true;
				StartCoroutine("objectAnimation");
			}
			return;
		}
		VehicleType vehicleType = Garage.GarageVehiclesList.Instance.CurrentGarageVehicle.vehicleType;
		// Car0 always launches; any other selected vehicle must be owned, or the press does
		// nothing.
		if (vehicleType == VehicleType.Car0 || CheckVehicleUnlocked(vehicleType))
		{
			GameSettings.Instance.levelSettings.LevelName = "FreeRoam";
			GameSettings.Instance.levelSettings.GameMode = GameMode.Sandbox;
			GameSettings.Instance.levelSettings.GameDifficulty = ABTestManager.instance.GetGameDifficultyBasedOnOfficialVariant();
			GameSettings.Instance.levelSettings.VehicleType = Garage.GarageVehiclesList.Instance.CurrentGarageVehicle.vehicleType;
			LevelLoader.LoadLevel(UnitySceneManager.GameSceneName);
		}
	}

	private IEnumerator objectAnimation()
	{
		LockStateAnimation.Play();
		// Realtime waits keep the timing independent of Time.timeScale.
		yield return new WaitForSecondsRealtime(2f);
		LockStateAnimation.PlayReverse();
		yield return new WaitForSecondsRealtime(1f);
		isAnimating = false;
	}
}
