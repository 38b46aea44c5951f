/*
 * Tuning for the market's car animation, the car list, offline earnings (capped at 8 × 60 × 60 =
 * 28800 seconds, shown after 60 seconds) and the fever bar step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GameSettings
{
	public float CarMarketAnimationTime = 2;
	public AnimationCurve CarMarketAnimation;
	public float MaxCarAnimationHeight = 20;
	public List<CarSetup> Cars = new List<CarSetup>();
	public ulong OfflineRubiesPerSecond = 1;
	public ulong OfflineMaximumSeconds = 8 * 60 * 60;
	public ulong OfflineMinimumSeconds = 60;
	public float FeverStep = .1f;
}
