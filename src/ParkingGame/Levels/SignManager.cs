/*
 * Shows and hides HUD sign icons on request from zone triggers. Start indexes the icons by sign
 * and hides each one on an invisible layer. SetIconState then fades an icon in or out, keeps the
 * list of active icons, and recentres the row. Game restart and level preload empty the row and
 * make every icon transparent.
 */
using UnityEngine;
using System.Collections.Generic;
using ParkingGame.Gameplay;



namespace ParkingGame.Levels
{
	public class SignManager : MonoBehaviour 
	{
		/// <summary>
		/// Each sign may appear only once here, because Start adds every entry to a dictionary
		/// keyed by sign and a duplicate makes Add throw.
		/// </summary>
		public SignIcon[] icons;
		/// <summary>
		/// Horizontal gap between neighbouring active icons, in the icons' local units.
		/// </summary>
		public float iconOffset = 100f;
		[HideInInspector]
		public float scaleInManager;
		[HideInInspector]
		public Color colorInManager;
		
		
		/// <summary>
		/// Icons kept in activation order, which is also their left-to-right order in the row.
		/// </summary>
		private List<SignIcon> activeIcons = new List<SignIcon>();
		/// <summary>
		/// Maps a sign to its index in icons.
		/// </summary>
		private Dictionary<Signs, int> signsDictionary = new Dictionary<Signs, int>();
		
		/// <summary>
		/// An icon is hidden by moving it to the unactive layer and shown by moving it to the
		/// active layer.
		/// </summary>
		private int activeLayer;
		private int unactiveLayer;
		
		
		public static SignManager instance = null;
		
		private void Start ()
		{
			activeLayer = LayerMask.NameToLayer("GUI");
			unactiveLayer = LayerMask.NameToLayer("GUIInvisible");
			
			for (int iIndex = 0; iIndex < icons.Length; iIndex ++)
			{
				signsDictionary.Add(icons[iIndex].sign, iIndex);
				icons[iIndex].gameObject.layer = unactiveLayer;
			}
			
			// Triggers read this static in their own Start to find the manager.
			instance = this;
			
			if (GameManager.Instance != null)
			{
				GameManager.Instance.GameRestart += HandleGameRestart;
				GameManager.Instance.LevelPreload += HandleLevelLoaded;
			}
		}
		
		private void OnDestroy ()
		{
			if (GameManager.Instance != null)
			{
				GameManager.Instance.GameRestart -= HandleGameRestart;
				GameManager.Instance.LevelPreload -= HandleLevelLoaded;
			}
		}
		
		public void HandleGameRestart ()
		{
			Restart();
		}
		
		public void HandleLevelLoaded ()
		{
			Restart();	
		}
		
		/// <summary>
		/// Empties the row at once with no fade-out. Icons whose icon is set get zero alpha.
		/// </summary>
		public void Restart ()
		{
			activeIcons.Clear();
			UpdateIconPlacement();
			
			for (int iIndex = 0; iIndex < icons.Length; iIndex ++)
			{
				if (icons[iIndex].icon != null)
				{
					Color c = icons[iIndex].GetComponent<exSprite>().color;
					c.a = 0f;
					icons[iIndex].GetComponent<exSprite>().color = c;
				}
			}
		}

		/// <summary>
		/// A repeated activation, or a deactivation of an icon that is not in the row, is ignored.
		/// The dictionary lookup throws if the sign has no icon.
		/// </summary>
		public void SetIconState(bool active, Signs triggeredSign, float fadingTime)
		{
			if (active)
			{
				if (activeIcons.Contains(icons[signsDictionary[triggeredSign]])) return;

				ActivateIcon(triggeredSign, fadingTime);
				UpdateIconPlacement();				
			}
			else
			{
				if (activeIcons.Contains(icons[signsDictionary[triggeredSign]]))
				{
					DeactivateIcon(triggeredSign);
					UpdateIconPlacement();
				}	
			}
		}
		
		public bool GetFontActive()
		{
			return false;
		}
		
		/// <summary>
		/// Uses the first icon's scaled width for every icon and centres the row on x = 0. Example:
		/// three icons 50 wide with an offset of 100 give a total of 350, so the first icon sits at
		/// -150, then 0, then 150. An empty row moves nothing.
		/// </summary>
		private void UpdateIconPlacement()
		{
			float numActiveIcons = 0;
			foreach (SignIcon icon in activeIcons)
				numActiveIcons ++;
			
			float iconWidth = 0;
			
			if (numActiveIcons>0)
			{
				iconWidth = (activeIcons[0].icon.width * activeIcons[0].icon.scale.x);
				
				float totalWidth = activeIcons.Count * iconWidth + (activeIcons.Count - 1) * iconOffset;
				
				float currentX = -(totalWidth /2f - iconWidth/ 2f);
				
				for (int iIndex = 0; iIndex < activeIcons.Count; iIndex ++)
				{
					Vector3 p = new Vector3(currentX, 0, 0);
					activeIcons[iIndex].transform.localPosition = p;
					currentX += iconWidth + iconOffset;
				}
			}
		}
		
		private void ActivateIcon(Signs triggeredSign, float fadingTime)
		{
			GameObjectAnimation animation = icons[signsDictionary[triggeredSign]].GetComponent<GameObjectAnimation>();
			
			animation.gameObject.layer = activeLayer;
			animation.animationTime = fadingTime;
			
			// Drops the hide handler left by an interrupted fade-out, so the old animation cannot
			// move this icon back to the invisible layer when it ends.
			animation.AnimationFinished -= HandleAnimationEnded;
			
			animation.Stop();
			animation.Play();
			
			activeIcons.Add(icons[signsDictionary[triggeredSign]]);
		}
		
		private void DeactivateIcon(Signs triggeredSign)
		{
			GameObjectAnimation animation = icons[signsDictionary[triggeredSign]].GetComponent<GameObjectAnimation>();
			
			animation.Stop();
			animation.PlayReverse();
			
			// The icon changes layer only after the reverse fade has finished.
			animation.AnimationFinished += HandleAnimationEnded;
					
			activeIcons.Remove(icons[signsDictionary[triggeredSign]]);
		}
		
		/// <summary>
		/// Runs once per fade-out and removes itself after moving the icon.
		/// </summary>
		private void HandleAnimationEnded (GameObjectAnimation target)
		{
			target.gameObject.layer = unactiveLayer;
			
			target.AnimationFinished -= HandleAnimationEnded;
		}
	}
}
