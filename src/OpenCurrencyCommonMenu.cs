/*
 * When the button is released, runs the base release handling first, then opens the common
 * currency menu for the configured vehicleType.
 */
using UnityEngine;

public class OpenCurrencyCommonMenu : ButtonCommand
{
	public VehicleType vehicleType;

	protected override void HandleButtonUp (UnityEngine.UI.Button button)
	{
		base.HandleButtonUp (button);
		CurrencyMenus.OpenCommon (vehicleType);
	}
}
