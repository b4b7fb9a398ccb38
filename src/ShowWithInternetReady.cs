/*
 * Sets its GameObject active once at start, to showWithInternetReady when IsUE holds and the
 * plugin manager is ready, else to its opposite.
 */
using UnityEngine;

public class ShowWithInternetReady : MonoBehaviour
{
	public bool showWithInternetReady;

	private void Start()
	{
		SetObjectActive();
	}

	private void SetObjectActive()
	{
		if (ConsentManager.Instance.IsUE())
		{
			if (PluginManager.IsPluginManagerReady)
			{
				gameObject.SetActive(showWithInternetReady);
			}
			else
			{
				gameObject.SetActive(!showWithInternetReady);
			}
		}
		else
		{
			gameObject.SetActive(!showWithInternetReady);
		}
	}
}
