/*
 * Drives the first engine module on this part every physics step. While the engine burns, auto
 * mode sums electric charge over all vessel parts into a 0–1 ratio. It then nudges a stored
 * throttle toward the target percentage, adding a term that opposes the ratio's change since the
 * last step. Manual mode eases the engine throttle toward the slider. When the engine stops, the
 * slider and throttle drop to zero once, and two action groups flip the mode flag.
 */
using System;
using System.Linq;
using UnityEngine;


namespace DalneTec
{
	public class DalneTec : PartModule
	{
		public ModuleEngines myEngine;

		[KSPField (isPersistant = true, guiActive = true, guiActiveEditor = true, guiName = "Mode")]
		[UI_Toggle (disabledText = "Manual", enabledText = "Auto")]
		public bool autoThrottle = true;

		[KSPField (isPersistant = true, guiActive = true, guiActiveEditor = true, guiName = "Throttle")]
		[UI_FloatRange (minValue = 0, maxValue = 100, stepIncrement = 1)]
		public float throttleSetting;

		[KSPField (isPersistant = false, guiActive = true, guiActiveEditor = false, guiName = "Engine Running")]
		public bool EngineStarted;

		[KSPField (isPersistant = false, guiActive = true, guiName = "Ratio Adjustment", guiFormat = "F8")]
		public float ratioAdjustment;

		[KSPField (isPersistant = false, guiActive = true, guiName = "Usage Adjustment", guiFormat = "F8")]
		public float usageAdjustment;

		public float lastRatio = 0.5f;

		[KSPField]
		public float reactionSpeed = 0.5f;

		[KSPField (isPersistant = true, guiActive = true, guiActiveEditor = true, guiName = "Target Charge %")]
		[UI_FloatRange (minValue = 0, maxValue = 100, stepIncrement = 0.5f)]
		public float targetBatteryRatio = 99.5f;

		[KSPField (isPersistant = false, guiActive = true, guiName = "Auto Throttle", guiFormat = "F8")]
		public float autoThrottleSetting = 0.5f;

		[KSPField (isPersistant = false, guiActive = true, guiName = "Battery Ratio", guiFormat = "F8")]
		public float batteryRatio = 0.5F;

		public void Start()
		{
			// FixedUpdate reads this engine's ignition state and writes its throttle.
			myEngine = part.Modules.OfType<ModuleEngines>().FirstOrDefault();
		}

		float GetBattery()
		{
			double electricity = 0;
			double maxElectricity = 0;
			foreach (Part part in vessel.parts)
			{
				if (part != null) {
					PartResource partResource = part.Resources.Where (pr => pr.resourceName == "ElectricCharge").FirstOrDefault ();
					if (!ReferenceEquals(partResource, null)) {
						electricity += partResource.amount;
						maxElectricity += partResource.maxAmount;
					}
				}
			}
			// For example, 450 of 500 units gives 0.9, which is shown in the UI and returned.
			batteryRatio = Convert.ToSingle (maxElectricity > 0 ? electricity / maxElectricity : 0);
			return batteryRatio;
		}

		public void FixedUpdate()
		{
			if (myEngine.EngineIgnited)
			{
				//reset the engine started check if false
				if (EngineStarted != true) {
					EngineStarted = true;
				}

				if (autoThrottle) {
					batteryRatio = GetBattery();
					// This is positive when charge fell: lastRatio 0.95, now 0.94, reactionSpeed
					// 0.5 gives +0.005.
					usageAdjustment = (lastRatio - batteryRatio) * reactionSpeed;
					// A target of 99.5 gives 0.995, and at 0.94 the gap 0.055 is clamped to 0.001,
					// so this step adds 0.006 in total.
					ratioAdjustment = Mathf.Clamp ((targetBatteryRatio / 100) - batteryRatio, -0.001f, 0.001f);
					// The 0.01 floor keeps auto mode from ever setting the throttle to zero.
					autoThrottleSetting = Mathf.Clamp (autoThrottleSetting + ratioAdjustment + usageAdjustment, 0.01f, 1f);
					myEngine.currentThrottle = autoThrottleSetting;
					lastRatio = batteryRatio;
				}
				else {
					// At a 0.02 s step, t is 0.8, so the throttle moves 20% of the way toward the
					// slider.
					myEngine.currentThrottle = Mathf.Lerp (throttleSetting / 100f, myEngine.currentThrottle, Time.deltaTime * 40f);
				}
			}
			else {
				// The flag makes this reset run only on the step the engine goes out.
				if (EngineStarted != false) {
					EngineStarted = false;
					throttleSetting = 0f;
					myEngine.currentThrottle = throttleSetting;
				}
			}
		}

		[KSPAction("APU Automatic")]
		public void AutoAPU(KSPActionParam param)
		{
			autoThrottle = true;
		}

		[KSPAction("APU Manual")]
		public void ManualAPU(KSPActionParam param)
		{
			autoThrottle = false;
		}
	}
}
