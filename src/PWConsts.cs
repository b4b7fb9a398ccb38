/*
 * Enum values for A/B variants and for the display states of mission and level buttons.
 */
using UnityEngine;

public enum ABVariants
{
	none,
	A,
	B
}

public enum missionButtonState
{
	blockedWithoutVideo,
	blockedWithVideo,
	unlocked,
	highlighted,
	unlockedDrivenBronze,
	unlockedDrivenSilver,
	unlockedDrivenGold,
	unlockedSelected,
	locked
}

public enum levelLockedState
{
	blocked,
	unlocked
}
