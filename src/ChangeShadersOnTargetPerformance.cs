/*
 * Swaps the shaders of scene materials to suit a performance class or device type.
 * InitFunctionalityParams turns the inspector entries into parameter sets, and SetParameters reads
 * one set back into shadersPair, a table from shader key name to replacement shader.
 * UpdateGameObjectList records each material under the key of its original shader, and
 * changeShaders assigns the replacements. Both rerun on each level load, once application
 * initialization has finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ParkingGame;
using ParkingGame.Gameplay;

	public class ChangeShadersOnTargetPerformance : ChangeParametersOnTargetPerformanceBaseClass {
		public ShaderQualityCahnge[] shaderQualityChange;
		/// <summary>
		/// Keys written by InitFunctionalityParams and read back by SetParameters.
		/// </summary>
		private readonly string qualityChanged = "qualityChanged";
		private readonly string deviceTypeChanged = "deviceTypeChanged";
		/// <summary>
		/// Maps each material to the key of the shader it had when first seen.
		/// </summary>
		public Dictionary<Material, string> gameObjectsBaseShaderList = new Dictionary<Material, string>();
		protected Dictionary<string, Shader> shadersPair = new Dictionary<string, Shader>();
	
		[System.Serializable]
		public class ShaderQualityCahnge{
			public Shader baseShader;
			/// <summary>
			/// Affects the key only for the two Standard shaders.
			/// </summary>
			public StandardShaderMode mode;
			public ShaderQualityPair[] shaderQualityPair;
			public ShaderDeviceTypePair[] shaderDeviceTypePair;
		}
		[System.Serializable]
		public class ShaderQualityPair{
			public Performance.DevicePerformanceClass devicePerformance;
			public Shader changeToShader;
		}
		[System.Serializable]
		public class ShaderDeviceTypePair{
			public Performance.iOSDeviceType deviceType;
			public Shader  changeToShader;
		}
		/// <summary>
		/// ExShaderName casts the _Mode float to this enum, so 0 is Opaque, 1 Cutout, 2 Fade and 3
		/// Transparent.
		/// </summary>
		public enum StandardShaderMode{
			Opaque,
			Cutout,
			Fade,
			Transparent
		}

		protected override void Awake(){
			shadersPair = new Dictionary<string, Shader>();
			if (ApplicationInitialization.IsInitialized) {
				InitQuality ();
			} else {
				// InitQuality unsubscribes itself, so it runs only once.
				ApplicationInitialization.InitializedEvent += InitQuality;
			}
		}

		void InitQuality(){
			ApplicationInitialization.InitializedEvent -= InitQuality;
			functionality = Performance.PerformanceFunctionality.NONE;
			// Without a GameManager this waits for a scene load; with one, the empty scene name
			// leads straight to the LevelLoaded subscription.
			if (GameManager.Instance == null) {
				UnitySceneManager.LoadSceneFinished += HandleLoadSceneFinished;
			} else {
				HandleLoadSceneFinished (string.Empty);
			}
			base.Awake ();
		}

		void HandleLoadSceneFinished (string obj)
		{
			// The "menu" scene swaps at once; other scenes wait for GameManager's LevelLoaded, and
			// nothing is hooked when there is no GameManager.
			if (obj == "menu") {
				LevelLoaded ();
			} else if (GameManager.Instance != null) {
				// Removing first keeps a single subscription if this runs again.
				GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
				GameManager.Instance.LevelLoaded += HandleLevelLoaded;
			}
		}

		void OnDestroy ()
		{
			if (GameManager.Instance != null) {
				GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
			}
			UnitySceneManager.LoadSceneFinished -= HandleLoadSceneFinished;
		}

		void HandleLevelLoaded ()
		{
			LevelLoaded ();
		}

		void LevelLoaded () {
			UpdateGameObjectList ();
			changeShaders ();
		}

					
		protected override bool SetParameters (Dictionary<string, string> parameters)
		{
			// The table is rebuilt on each call, so only the latest setting applies; the quality
			// key wins over the device key, and with neither the table stays empty and false is
			// returned.
			shadersPair = new Dictionary<string, Shader>();
			string value;
			if (parameters.Keys.Contains (qualityChanged)) {
				value = parameters[qualityChanged];
				for (int i = 0; i < shaderQualityChange.Length; i++) {
					for (int j = 0; j < shaderQualityChange[i].shaderQualityPair.Length; j++) {
						if (shaderQualityChange[i].shaderQualityPair[j].devicePerformance.ToString() == value) {
							// A base shader and mode may match a given value only once, as Add
							// throws on a repeated key.
							shadersPair.Add (ShaderAndModeName (shaderQualityChange[i].baseShader, 
							                                    shaderQualityChange[i].mode) , 
							                 shaderQualityChange[i].shaderQualityPair[j].changeToShader);
						}
					}
				}
			} else if (parameters.Keys.Contains (deviceTypeChanged)) {
				value = parameters[deviceTypeChanged];
				for (int i = 0; i < shaderQualityChange.Length; i++) {
					for (int j = 0; j < shaderQualityChange[i].shaderDeviceTypePair.Length; j++) {
						if (shaderQualityChange[i].shaderDeviceTypePair[j].deviceType.ToString() == value) {
							shadersPair.Add (ShaderAndModeName (shaderQualityChange[i].baseShader, 
							                                    shaderQualityChange[i].mode) , 
							                 shaderQualityChange[i].shaderDeviceTypePair[j].changeToShader);
						}
					}
				}
			}
			
			return changeShaders ();
		}

		/// <summary>
		/// Returns true when any tracked material has a replacement, even one it already uses; the
		/// shader assignment and the Util call happen only on a real change.
		/// </summary>
		bool changeShaders () {
			bool isSetted = false;
			if (shadersPair.Count > 0) {
				foreach (KeyValuePair<Material, string> pair in gameObjectsBaseShaderList) {
					if (gameObjectsBaseShaderList.Keys.Contains (pair.Key) && shadersPair.Keys.Contains(pair.Value)){
						isSetted = true;
						if (pair.Key.shader != shadersPair[pair.Value]) {
							pair.Key.shader = shadersPair [pair.Value];
							Util.setBackStandardShaderRenderQueue(pair.Key);
						}
					}
				}
			}
			return isSetted;
		}

		/// <summary>
		/// Materials no longer on any Renderer drop out of the rebuilt table.
		/// </summary>
		protected void UpdateGameObjectList() {
			Renderer[] gameObjects = GameObject.FindObjectsOfType (typeof(Renderer)) as Renderer[];
			Dictionary<Material, string> gameObjectsTempShaderList = new Dictionary<Material, string>();
			if (gameObjects != null) {
				foreach (Renderer temp in gameObjects) {
					foreach (Material mat in temp.sharedMaterials) {
						if (mat != null && !gameObjectsTempShaderList.Keys.Contains(mat)){
							// Known materials keep their stored key: after a swap, ExShaderName
							// would yield the replacement's name, and the material could not be
							// matched or swapped again.
							if (gameObjectsBaseShaderList.Keys.Contains(mat)){
								gameObjectsTempShaderList.Add(mat, gameObjectsBaseShaderList[mat]);
							} else {
								gameObjectsTempShaderList.Add(mat, ExShaderName(mat));
							}
						}
					}
				}
				IEnumerable<KeyValuePair<Material, string>> changeShaderPairs = gameObjectsBaseShaderList.Where(p =>
				    !gameObjectsTempShaderList.Any(p2 => p2.Key == p.Key)
					);

				changeShaderPairs.Where (p => {
					Shader changeShader = shadersPair[p.Value];
					p.Key.shader = changeShader;
					return changeShader != null;});
				gameObjectsBaseShaderList = gameObjectsTempShaderList;
			} else {
				gameObjectsBaseShaderList = new Dictionary<Material, string>();
			}
		}

	
		/// <summary>
		/// Builds one class entry per distinct performance class and one device entry per distinct
		/// device type, each holding the enum name that SetParameters compares against; with no
		/// inspector entries the arrays stay unset.
		/// </summary>
		protected override void InitFunctionalityParams (Performance.PerformanceFunctionality func){
			localParameters = new Performance.DisabledFunctionalityParams ()
			{
				functionalityType = Performance.PerformanceFunctionality.QUALITY_SETTINGS
			};
			
			List<Performance.DisabledClassParam> classParams = new List<Performance.DisabledClassParam>();
			List<Performance.DisabledDeviceParam> deviceParams = new List<Performance.DisabledDeviceParam>();
			if (shaderQualityChange.Length > 0) {
				for (int i = 0; i < shaderQualityChange.Length; i++) {
					for (int j = 0; j < shaderQualityChange[i].shaderQualityPair.Length; j++) {
						if (!classParams.Exists (l => l.performanceClass == shaderQualityChange[i].shaderQualityPair[j].devicePerformance)) {
							Performance.DisabledClassParam newClassParams = new Performance.DisabledClassParam ();
							newClassParams.performanceClass = shaderQualityChange [i].shaderQualityPair [j].devicePerformance;
							newClassParams.parameters = new Dictionary<string, string> ();
							newClassParams.parameters [qualityChanged] = shaderQualityChange [i].shaderQualityPair [j].devicePerformance.ToString ();
							classParams.Add (newClassParams);
						}
					}
					for (int j = 0; j < shaderQualityChange[i].shaderDeviceTypePair.Length; j++) {
						if (!deviceParams.Exists (l => l.deviceIdentifier == shaderQualityChange[i].shaderDeviceTypePair[j].deviceType.ToString ())) {
							Performance.DisabledDeviceParam newDeviceParams = new Performance.DisabledDeviceParam ();
							newDeviceParams.deviceIdentifier = shaderQualityChange[i].shaderDeviceTypePair[j].deviceType.ToString ();
							newDeviceParams.parameters = new Dictionary<string, string> ();
							newDeviceParams.parameters [deviceTypeChanged] = shaderQualityChange [i].shaderDeviceTypePair [j].deviceType.ToString ();
							deviceParams.Add (newDeviceParams);
						}
					}
				}
				
				localParameters.classParams = classParams.ToArray();
				localParameters.deviceParams = deviceParams.ToArray();
				
			}
		}

		string ExShaderName(Material mat) {
			// Example: a Standard material with _Mode 3 gives "Standard_Transparent", while other
			// shaders give just their name.
			return mat.shader.name + (mat.shader.name == "Standard" || mat.shader.name == "Standard (Specular setup)" ? "_"+((StandardShaderMode)((int)mat.GetFloat ("_Mode"))).ToString():string.Empty);
		}

		/// <summary>
		/// Builds the same key from an inspector entry, so Standard with Cutout gives
		/// "Standard_Cutout".
		/// </summary>
		string ShaderAndModeName(Shader shader, StandardShaderMode mode) {
			return shader.name + (shader.name == "Standard" || shader.name == "Standard (Specular setup)" ? "_"+mode.ToString():string.Empty);
		}

	}
