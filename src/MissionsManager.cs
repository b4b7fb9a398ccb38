/*
 * Keeps the mission list buttons in step with per-level lock states and scores for the current
 * garage vehicle and difficulty. Levels come from one flat list in blocks of five per vehicle, so
 * button i for vehicle v shows level 5 * v + i. Lock states are strings kept through
 * RemotePrefsAgent under level name + "isLockedState" + difficulty. Start subscribes to garage,
 * purchase, A/B-variant and score events, fills the buttons, runs a one-time first-launch setup,
 * then redraws the blocked looks and picks a highlighted mission. Most unlock handlers write
 * prefs, save, and rerun that same fill, block and highlight sequence.
 */
using System;
using System.Collections.Generic;
using ParkingGame;
using ParkingGame.GameConfiguration;
using ParkingGame.Levels;
using ParkingGame.Scoring;
using PluginAgents;
using Settings;
using UnityEngine;

public class MissionsManager : MonoBehaviour
{
	public static MissionsManager instance = null;

	/// <summary>
	/// Buttons in display order; button i reads the level and score at 5 * vehicleIndex + i.
	/// </summary>
	public List<MissionButton> missionButtons;

	/// <summary>
	/// Defaults to 5 in Start and can be replaced by a config value clamped to at least 1.
	/// </summary>
	private int levelUnlockInterval;

	private string[] levels;

	private GameMode gameMode;

	private GameDifficulty gameDifficulty;

	private string lastPlayedLevel;

	private int activeHighlightIndex;

	/// <summary>
	/// Reset at the start of each RefreshLevelsBlockingObject pass, so at most one blocked button
	/// per pass can offer the video unlock.
	/// </summary>
	private bool videoShowed;

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		levelUnlockInterval = 5;
		gameMode = GameMode.Template;
		gameDifficulty = getCurrentGameDifficulty();
		levels = LevelDataManager.Instance.GetLevelList(gameMode);
		// A configured 0 or -3 becomes 1; a missing parameter leaves the default 5.
		if (GameConfigDataManager.Instance.Config.TryGetCustomParameter(gameMode, SimpleConfigurationParameters.LevelUnlockInterval, out var interval))
		{
			levelUnlockInterval = (int)interval;
			if (levelUnlockInterval <= 0)
			{
				levelUnlockInterval = 1;
			}
		}
		Debug.LogError("FirstInit: isFirstInitRequired:[" + PlayerPrefs.GetString("isFirstInitRequired", "True") + "]");
		if (Garage.GarageConfigDataManager.Instance != null)
		{
			Garage.GarageConfigDataManager.Instance.Config.CurrentGarageVehicleTypeChanged += RefreshButtonsListBasedOnCurrentGarageVehicle;
		}
		CurrencyMenus.SpecificGarageVehicleBought += HandleVehicleBoughtFromCurrencyMenus;
		if (ABTestManager.instance != null)
		{
			ABTestManager.instance.officialVariantChanged += handleOfficialVariantChanged;
		}
		else
		{
			Debug.LogError("ab test manager is null ");
		}
		if (LevelScoreDataManager.Instance != null)
		{
			LevelScoreDataManager.Instance.ScoreReloadHandler += handleScoreReload;
		}
		// Buttons are filled before the first-launch step; the blocking and highlight calls after
		// it then reflect any lock prefs that step writes.
		RefreshButtonsListBasedOnCurrentGarageVehicle(getCurrentCarIndex());
		if (IAP.StoreManager.Instance != null)
		{
			IAP.StoreManager.Instance.InAppPurchuaseSuccess += handleInappPurchase;
		}
		// This flag is in local PlayerPrefs and is cleared before FirstInit runs, so the setup
		// runs at most once per device even if it stops partway.
		if (PlayerPrefs.GetString("isFirstInitRequired", "True") == "True")
		{
			PlayerPrefs.SetString("isFirstInitRequired", "False");
			FirstInit();
		}
		RefreshLevelsBlockingObject();
		SetCurrentHighlitedMission();
		RemotePrefsAgent.Save();
	}

	private void OnDestroy()
	{
		if (Garage.GarageConfigDataManager.Instance != null)
		{
			Garage.GarageConfigDataManager.Instance.Config.CurrentGarageVehicleTypeChanged -= RefreshButtonsListBasedOnCurrentGarageVehicle;
		}
		CurrencyMenus.SpecificGarageVehicleBought -= HandleVehicleBoughtFromCurrencyMenus;
		if (ABTestManager.instance != null)
		{
			ABTestManager.instance.officialVariantChanged -= handleOfficialVariantChanged;
		}
		if (LevelScoreDataManager.Instance != null)
		{
			LevelScoreDataManager.Instance.ScoreReloadHandler -= handleScoreReload;
		}
		if (IAP.StoreManager.Instance != null)
		{
			IAP.StoreManager.Instance.InAppPurchuaseSuccess -= handleInappPurchase;
		}
	}

	/// <summary>
	/// A separate remote flag decides whether this is also the first install for the stored
	/// profile; if so, the stored user type picks between resetting locks and restoring them from
	/// Car0 scores, otherwise only the cloud data path runs.
	/// </summary>
	private void FirstInit()
	{
		gameDifficulty = getCurrentGameDifficulty();
		Debug.LogError("FirstInit: gameMode:[" + gameMode + "] gameDifficulty:[" + gameDifficulty + "] vehicle:[" + VehicleType.Car0 + "]");
		List<LevelScoreData> scoreData = LevelScoreDataManager.Instance.LoadModeScores(gameMode, gameDifficulty, VehicleType.Car0);
		levels = LevelDataManager.Instance.GetLevelList(gameMode);
		if (RemotePrefsAgent.GetString("isFirstNewInstall", "True") == "True")
		{
			RemotePrefsAgent.SetString("isFirstNewInstall", "False");
			Debug.LogError("FirstInit: isFirstNewInstall = true ValtaRo.SDK.NativeDataStorage.TypeOfUser:[" + ValtaRo.SDK.NativeDataStorage.TypeOfUser + "]");
			// Any user type other than NEWUSER gets level 0 unlocked and every other level
			// blocked, under each difficulty.
			if (ValtaRo.SDK.NativeDataStorage.TypeOfUser != ValtaRo.SDK.NativeDataStorage.UserType.NEWUSER)
			{
				foreach (GameDifficulty difficulty in Enum.GetValues(typeof(GameDifficulty)))
				{
					RemotePrefsAgent.SetString(levels[0] + "isLockedState" + difficulty, "unlocked");
					for (int i = 1; i < levels.Length; i++)
					{
						RemotePrefsAgent.SetString(levels[i] + "isLockedState" + difficulty, "blocked");
					}
				}
			}
			else
			{
				foreach (GameDifficulty difficulty in Enum.GetValues(typeof(GameDifficulty)))
				{
					// Each Car0 score entry for the current difficulty with a nonzero LevelState
					// unlocks levels[i] under every difficulty; levels with a zero state keep
					// whatever key they had.
					for (int i = 0; i < scoreData.Count; i++)
					{
						Debug.LogError("FirstInit: i:[" + i + "] scoreData[i].LevelState:[" + scoreData[i].LevelState + "]");
						if (scoreData[i].LevelState != 0)
						{
							RemotePrefsAgent.SetString(levels[i] + "isLockedState" + difficulty, "unlocked");
						}
					}
				}
				handleDataLoadedFromCloud();
			}
		}
		else
		{
			Debug.LogError("FirstInit: isFirstNewInstall = false");
			handleDataLoadedFromCloud();
		}
	}

	private void handleScoreReload()
	{
	}

	private void handleOfficialVariantChanged(ABVariants variants)
	{
		Debug.LogError("/////////////////////////////////// official variant changed to handle it in mission manager");
		RefreshButtonsListBasedOnCurrentGarageVehicle(getCurrentCarIndex());
	}

	private void handleDataLoadedFromCloud()
	{
		gameMode = GameMode.Template;
		gameDifficulty = getCurrentGameDifficulty();
		Debug.LogError("FirstInit: handleDataLoadedFromCloud gameMode:[" + gameMode + "]/gameDifficulty:[" + gameDifficulty + "]/currentVehicleType:[" + getCurrentCarIndex() + "]");
		// Each vehicle is checked against its own scores.
		foreach (VehicleType vehicle in Enum.GetValues(typeof(VehicleType)))
		{
			LoadFromCloudAndForceUnlockInapps(vehicle, LevelScoreDataManager.Instance.LoadModeScores(gameMode, gameDifficulty, vehicle));
		}
		RefreshButtonsListBasedOnCurrentGarageVehicle(getCurrentCarIndex());
	}

	private void handleInappPurchase(string inapp)
	{
		// Either product unlocks the first level of every vehicle block under every difficulty.
		if (inapp == "iap_deluxe" || inapp == "iap_unlock_all_cars")
		{
			unlockFirstLevelsForAllCars();
		}
	}

	private void LoadFromCloudAndForceUnlockInapps(VehicleType vehicle, List<LevelScoreData> scoreData)
	{
		// Only vehicles mapped to an IAP not yet owned are considered; the item is force-unlocked
		// if a remote int under the IAP's name is nonzero, or else if score entry 5 * vehicle
		// (entry 10 for vehicle 2) has a nonzero LevelState.
		if (IAP.IAPStoreData.vehiclesToIAPsMap.TryGetValue(vehicle, out var iap) && !IAP.StoreManager.Instance.ItemOrDependenciesPurchaseCheck(iap))
		{
			if (RemotePrefsAgent.GetInt(iap.ToString(), 0) != 0)
			{
				IAP.StoreManager.Instance.ForceUnlockFakeIAP(iap);
			}
			else if (scoreData[(int)vehicle * 5].LevelState != 0)
			{
				IAP.StoreManager.Instance.ForceUnlockFakeIAP(iap);
			}
		}
	}

	/// <summary>
	/// The one-time default locks must be written before the redraw reads them.
	/// </summary>
	private void Init()
	{
		DetermineLevelsBlocking();
		RefreshLevelsBlockingObject();
		SetCurrentHighlitedMission();
	}

	/// <summary>
	/// Reloads difficulty, level list and this vehicle's scores on every call so settings changed
	/// elsewhere are picked up, then copies them into each button.
	/// </summary>
	private void RefreshButtonsListBasedOnCurrentGarageVehicle(VehicleType vehicle)
	{
		gameDifficulty = getCurrentGameDifficulty();
		gameMode = GameMode.Template;
		levels = LevelDataManager.Instance.GetLevelList(gameMode);
		List<LevelScoreData> scoreData = LevelScoreDataManager.Instance.LoadModeScores(gameMode, gameDifficulty, vehicle);
		int vehicleIndex = (int)vehicle;
		for (int i = 0; i < missionButtons.Count; i++)
		{
			Debug.LogError("i" + i);
			Debug.LogError("vehicleIndex" + vehicleIndex);
			Debug.LogError("levels.Length" + levels.Length);
			Debug.LogError("**********************" + scoreData[5 * vehicleIndex + i].StarCount + " " + scoreData[5 * vehicleIndex + i].LevelState + " " + RemotePrefsAgent.GetString(levels[5 * vehicleIndex + i] + "isLockedState" + gameDifficulty));
			// For vehicle 2 and button 3 the level and score index is 5 * 2 + 3 = 13.
			InjectLevelDataToMissionButton(levels[5 * vehicleIndex + i], missionButtons[i], scoreData[5 * vehicleIndex + i]);
		}
		RefreshLevelsBlockingObject();
		SetCurrentHighlitedMission();
		RemotePrefsAgent.Save();
	}

	private GameDifficulty getCurrentGameDifficulty()
	{
		// -1 marks an unset difficulty; it is filled from the official A/B variant, or Normal
		// without an A/B manager, and written back so later calls agree.
		if (GameSettings.Instance.levelSettings.GameDifficulty == (GameDifficulty)(-1))
		{
			if (ABTestManager.instance != null)
			{
				GameSettings.Instance.levelSettings.GameDifficulty = ABTestManager.instance.GetGameDifficultyBasedOnOfficialVariant();
			}
			else
			{
				GameSettings.Instance.levelSettings.GameDifficulty = GameDifficulty.Normal;
			}
		}
		return GameSettings.Instance.levelSettings.GameDifficulty;
	}

	private VehicleType getCurrentCarIndex()
	{
		// Same pattern for the vehicle: an unset -1 becomes Car0 and is stored in the garage
		// config.
		if (Garage.GarageConfigDataManager.Instance.Config.currentVehicleType == (VehicleType)(-1))
		{
			Garage.GarageConfigDataManager.Instance.Config.currentVehicleType = VehicleType.Car0;
		}
		return Garage.GarageConfigDataManager.Instance.Config.currentVehicleType;
	}

	public void unlockForSpecificVehicle(VehicleType vehicle)
	{
		// Unlocks the vehicle's first level only for the current difficulty, unlike the purchase
		// handler below which covers all difficulties.
		RemotePrefsAgent.SetString(levels[5 * (int)vehicle] + "isLockedState" + getCurrentGameDifficulty(), "unlocked");
		RemotePrefsAgent.Save();
		RefreshButtonsListBasedOnCurrentGarageVehicle(getCurrentCarIndex());
	}

	private void HandleVehicleBoughtFromCurrencyMenus()
	{
		foreach (GameDifficulty difficulty in Enum.GetValues(typeof(GameDifficulty)))
		{
			// The unlock goes to whichever vehicle is selected in the garage when the event fires,
			// since the event carries no vehicle.
			RemotePrefsAgent.SetString(levels[5 * (int)getCurrentCarIndex()] + "isLockedState" + difficulty, "unlocked");
		}
		RemotePrefsAgent.Save();
		RefreshButtonsListBasedOnCurrentGarageVehicle(getCurrentCarIndex());
	}

	/// <summary>
	/// Starting from index 0, a button that is not locked and whose pref reads unlocked replaces
	/// the pick when its star count is no higher than the pick's; for eligible star counts 3, 1, 2,
	/// 0 the pick goes 0, 1, 1, 3.
	/// </summary>
	private void SetCurrentHighlitedMission()
	{
		activeHighlightIndex = 0;
		for (int i = 0; i < missionButtons.Count; i++)
		{
			if (missionButtons[i].State != missionButtonState.locked && RemotePrefsAgent.GetString(missionButtons[i].LevelName + "isLockedState" + gameDifficulty, "blocked") == "unlocked" && missionButtons[activeHighlightIndex].StarCount >= missionButtons[i].StarCount)
			{
				activeHighlightIndex = i;
			}
		}
		// Index 0 can stay the pick without passing the test, so it is clicked only when not
		// locked.
		if (missionButtons[activeHighlightIndex].State != missionButtonState.locked)
		{
			missionButtons[activeHighlightIndex].ClickButton();
		}
	}

	/// <summary>
	/// Clears highlight and selection looks on every button and selects only the one whose
	/// LevelName matches, storing that name as the level to play; with no match the settings stay
	/// unchanged.
	/// </summary>
	public void SetCurrentHighlightMission(string lvlName)
	{
		for (int i = 0; i < missionButtons.Count; i++)
		{
			missionButtons[i].SetInactiveState(missionButtonState.highlighted);
			missionButtons[i].SetInactiveState(missionButtonState.unlockedSelected);
			if (missionButtons[i].LevelName == lvlName)
			{
				// The redraw resets every button's states, so it must run before the matched
				// button's selection is applied.
				RefreshLevelsBlockingObject();
				missionButtons[i].SetInactiveState(missionButtonState.highlighted);
				missionButtons[i].SetActiveState(missionButtonState.unlockedSelected);
				GameSettings.Instance.levelSettings.LevelName = lvlName;
			}
		}
	}

	private void UnlockAllLevels()
	{
		for (int i = 0; i < levels.Length; i++)
		{
			RemotePrefsAgent.SetString(levels[i] + "isLockedState" + getCurrentGameDifficulty(), "unlocked");
		}
		RemotePrefsAgent.Save();
		RefreshLevelsBlockingObject();
	}

	public void handleLevelBlockerUnlocked(string levelName)
	{
		// Unlocks the named level under every difficulty, so switching difficulty later does not
		// show it blocked again.
		foreach (GameDifficulty difficulty in Enum.GetValues(typeof(GameDifficulty)))
		{
			RemotePrefsAgent.SetString(levelName + "isLockedState" + difficulty, "unlocked");
		}
		RemotePrefsAgent.Save();
		RefreshLevelsBlockingObject();
		SetCurrentHighlitedMission();
	}

	private void DetermineLevelsBlocking()
	{
		// Runs once per stored profile, guarded by a remote flag, and writes locks only for the
		// current difficulty.
		if (RemotePrefsAgent.GetString("alreadyBlockersSet", "false") == "false")
		{
			RemotePrefsAgent.SetString(levels[0] + "isLockedState" + getCurrentGameDifficulty(), "unlocked");
			for (int i = 1; i < levels.Length; i++)
			{
				RemotePrefsAgent.SetString(levels[i] + "isLockedState" + getCurrentGameDifficulty(), "blocked");
			}
			RemotePrefsAgent.SetString("alreadyBlockersSet", "true");
		}
	}

	private void OnApplicationPause(bool paused)
	{
		if (!paused)
		{
			RefreshButtonsListBasedOnCurrentGarageVehicle(getCurrentCarIndex());
		}
	}

	/// <summary>
	/// A missing pref counts as blocked throughout this pass.
	/// </summary>
	public void RefreshLevelsBlockingObject()
	{
		videoShowed = false;
		for (int i = 0; i < missionButtons.Count; i++)
		{
			// Button 0 shows blockedWithoutVideo only when its pref is blocked and its State is
			// locked; otherwise it shows its star-based state.
			if (i == 0)
			{
				if (RemotePrefsAgent.GetString(missionButtons[i].LevelName + "isLockedState" + gameDifficulty, "blocked") == "blocked")
				{
					if (missionButtons[i].State != missionButtonState.locked)
					{
						missionButtons[i].DeactiveAllStates();
						missionButtons[i].setProperStateDependOnStarsCount();
						continue;
					}
					missionButtons[i].DeactiveAllStates();
					Debug.LogError("hiding all states and show others");
					missionButtons[i].SetActiveState(missionButtonState.blockedWithoutVideo);
				}
				else
				{
					missionButtons[i].DeactiveAllStates();
					missionButtons[i].setProperStateDependOnStarsCount();
				}
			}
			else if (RemotePrefsAgent.GetString(missionButtons[i].LevelName + "isLockedState" + gameDifficulty, "blocked") != "blocked")
			{
				missionButtons[i].DeactiveAllStates();
				Debug.LogError("hide all stars and ");
				missionButtons[i].setProperStateDependOnStarsCount();
			}
			else if (i > 0)
			{
				// A blocked button still shows its star-based state when the previous button or
				// this one has at least one star.
				if (missionButtons[i - 1].StarCount > 0)
				{
					missionButtons[i].DeactiveAllStates();
					missionButtons[i].setProperStateDependOnStarsCount();
					continue;
				}
				if (missionButtons[i].StarCount > 0)
				{
					missionButtons[i].DeactiveAllStates();
					missionButtons[i].setProperStateDependOnStarsCount();
					continue;
				}
				missionButtons[i].DeactiveAllStates();
				// Of the remaining blocked buttons, the first that is not locked offers the video
				// unlock when an UNLOCK_LEVEL ad is ready; later and locked ones show
				// blockedWithoutVideo.
				if (!videoShowed && missionButtons[i].State != missionButtonState.locked)
				{
					videoShowed = true;
					if (VideoAdRequest.IsVideoAdAvailable(VideoAdRequest.VideoAdVariant.UNLOCK_LEVEL))
					{
						missionButtons[i].SetActiveState(missionButtonState.blockedWithVideo);
					}
					else
					{
						missionButtons[i].SetActiveState(missionButtonState.blockedWithoutVideo);
					}
				}
				else
				{
					missionButtons[i].SetActiveState(missionButtonState.blockedWithoutVideo);
				}
			}
		}
	}

	/// <summary>
	/// The difficulty is not written to the game settings, so a later refresh through
	/// getCurrentGameDifficulty switches back to the settings value.
	/// </summary>
	public void RefreshBasedOnGameDifficulty(GameDifficulty difficulty)
	{
		gameMode = GameMode.Template;
		levels = LevelDataManager.Instance.GetLevelList(gameMode);
		gameDifficulty = difficulty;
		Debug.LogError("RefreshButtonsListBasedOnCurrentGarageVehicle: gameMode:[" + gameMode + "] gameDifficulty:[" + gameDifficulty + "] vehicle:[]");
		List<LevelScoreData> scoreData = LevelScoreDataManager.Instance.LoadModeScores(gameMode, gameDifficulty, getCurrentCarIndex());
		int vehicleIndex = (int)getCurrentCarIndex();
		for (int i = 0; i < missionButtons.Count; i++)
		{
			InjectLevelDataToMissionButton(levels[5 * vehicleIndex + i], missionButtons[i], scoreData[5 * vehicleIndex + i]);
		}
		RefreshLevelsBlockingObject();
		SetCurrentHighlitedMission();
		RemotePrefsAgent.Save();
	}

	private void unlockBlockingObjectPrefForBoughtVehicle(VehicleType vehicleType)
	{
		RemotePrefsAgent.SetString(levels[5 * (int)vehicleType] + "isLockedState" + gameDifficulty, "unlocked");
		RemotePrefsAgent.Save();
	}

	private void unlockFirstLevelsForAllCars()
	{
		Debug.LogError("FirstInit: unlockFirstLevelsForAllCars ");
		foreach (VehicleType vehicle in Enum.GetValues(typeof(VehicleType)))
		{
			foreach (GameDifficulty difficulty in Enum.GetValues(typeof(GameDifficulty)))
			{
				RemotePrefsAgent.SetString(levels[5 * (int)vehicle] + "isLockedState" + difficulty, "unlocked");
			}
		}
		RemotePrefsAgent.Save();
		RefreshButtonsListBasedOnCurrentGarageVehicle(getCurrentCarIndex());
	}

	private void unlockLevelBlocker(int index)
	{
		RemotePrefsAgent.SetString(levels[index] + "isLockedState" + gameDifficulty, "unlocked");
	}

	private void HandleLevelUnlocked(GameMode arg1, GameDifficulty arg2, VehicleType arg3, int arg4)
	{
		RefreshButtonsListBasedOnCurrentGarageVehicle(getCurrentCarIndex());
	}

	private void SetProperMissionButtonState(MissionButton buttonObj, missionButtonState missionButtonState)
	{
		buttonObj.SetActiveState(missionButtonState);
	}

	/// <summary>
	/// Per-level values come from this game mode's custom parameters; a missing description shows
	/// N/A, a missing reward or distance gives 0.
	/// </summary>
	private void InjectLevelDataToMissionButton(string name, MissionButton missionButton, LevelScoreData data)
	{
		missionButton.State = data.LevelState;
		missionButton.LevelName = name;
		missionButton.Score = data.ScoreBest;
		missionButton.StarCount = data.StarCount;
		missionButton.gameObject.name = name;
		missionButton.Time = data.TimeBest;
		if (GameConfigDataManager.Instance.Config.TryGetCustomParameter(gameMode, name, "description", out var parameterValue))
		{
			missionButton.Description = (string)parameterValue;
		}
		else
		{
			missionButton.Description = "N/A";
		}
		if (GameConfigDataManager.Instance.Config.TryGetCustomParameter(gameMode, name, "reward", out parameterValue))
		{
			if (data.StarCount >= 3)
			{
				missionButton.Reward = 0;
			}
			else
			{
				// Integer math removes a third per star earned: a 300 reward gives 200 at one star
				// and 100 at two, and a 100 reward at one star gives 100 - 33 = 67.
				missionButton.Reward = (int)parameterValue - (int)parameterValue * data.StarCount / 3;
			}
		}
		else
		{
			missionButton.Reward = 0;
		}
		if (GameConfigDataManager.Instance.Config.TryGetCustomParameter(gameMode, name, "distance", out parameterValue))
		{
			missionButton.Distance = (float)parameterValue;
		}
		else
		{
			missionButton.Distance = 0f;
		}
	}
}
