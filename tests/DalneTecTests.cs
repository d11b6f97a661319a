/*
 * Tests the module on the stubs. Build wires the module to an ignited engine and calls Start. Each
 * test then sets fields, runs FixedUpdate and checks module fields and the engine's
 * currentThrottle.
 */
using Xunit;

namespace DalneTec.Tests
{
	public class DalneTecTests
	{
		// Joins module, engine, part and vessel as the game does.
		static DalneTec Build(ModuleEngines engine, params Part[] others)
		{
			Vessel vessel = new Vessel ();
			Part part = new Part { vessel = vessel };
			DalneTec module = new DalneTec { part = part };
			engine.part = part;
			// The engine is ignited before the first FixedUpdate. Extra parts, nulls included, are
			// added after the engine's part.
			engine.EngineIgnited = true;
			part.Modules.Add (module);
			part.Modules.Add (engine);
			vessel.parts.Add (part);
			vessel.parts.AddRange (others);
			module.Start ();
			return module;
		}

		static Part Holding(double amount, string resourceName = "ElectricCharge")
		{
			// The part has no vessel and a fixed capacity of 500.
			Part part = new Part ();
			part.Resources.Add (new PartResource { resourceName = resourceName, amount = amount, maxAmount = 500 });
			return part;
		}

		[Fact]
		public void StartBindsFirstEngineOfPart()
		{
			ModuleEngines first = new ModuleEngines ();
			Part part = new Part ();
			DalneTec module = new DalneTec { part = part };
			// The module sits between a plain PartModule and two engines. Only the earlier engine
			// may be bound.
			part.Modules.AddRange (new PartModule[] { new PartModule (), module, first, new ModuleEngines () });
			module.Start ();
			Assert.Same (first, module.myEngine);
		}

		[Fact]
		public void AutoStepAddsRatioAndUsageAdjustments()
		{
			ModuleEngines engine = new ModuleEngines { currentThrottle = 0.5f };
			DalneTec module = Build (engine, Holding (470));
			module.lastRatio = 0.95f;
			module.FixedUpdate ();
			Assert.True (module.EngineStarted);
			// 470 of 500 gives a ratio of 0.94 against a lastRatio of 0.95. The expected throttle
			// is 0.5 + 0.005 + 0.001 = 0.506.
			Assert.Equal (0.005f, module.usageAdjustment, 5);
			Assert.Equal (0.001f, module.ratioAdjustment, 5);
			Assert.Equal (0.506f, module.autoThrottleSetting, 5);
			Assert.Equal (0.506f, engine.currentThrottle, 5);
			Assert.Equal (0.94f, module.lastRatio, 5);
		}

		[Fact]
		public void BatteryRatioSumsChargeSkippingNullAndOtherResources()
		{
			DalneTec module = Build (new ModuleEngines (), Holding (400), null, Holding (10, "LiquidFuel"), Holding (500));
			module.FixedUpdate ();
			// (400 + 500) / 1000 = 0.9. Counting LiquidFuel would give 910/1500, and the null part
			// must not throw.
			Assert.Equal (0.9f, module.batteryRatio, 5);
		}

		[Theory]
		[InlineData (0f, 500, 0.01f)]
		[InlineData (1f, 0, 1f)]
		[InlineData (1f, 0, 1f, "LiquidFuel")]
		public void AutoThrottleStaysWithinFloorAndFull(float lastRatio, double charge, float expected, string resourceName = "ElectricCharge")
		{
			ModuleEngines engine = new ModuleEngines ();
			DalneTec module = Build (engine, Holding (charge, resourceName));
			module.lastRatio = lastRatio;
			module.FixedUpdate ();
			// A full battery with lastRatio 0 must floor at 0.01. An empty battery, or LiquidFuel
			// only, with lastRatio 1 must reach 1.
			Assert.Equal (expected, engine.currentThrottle, 5);
		}

		[Fact]
		public void ManualEasesTowardSliderUntilAutoAgain()
		{
			ModuleEngines engine = new ModuleEngines { currentThrottle = 0.5f };
			DalneTec module = Build (engine, Holding (250));
			module.throttleSetting = 100;
			module.ManualAPU (new KSPActionParam ());
			module.FixedUpdate ();
			// From 0.5, one step lands on 0.6, not on the slider value.
			Assert.Equal (0.6f, engine.currentThrottle, 5);
			module.AutoAPU (new KSPActionParam ());
			Assert.True (module.autoThrottle);
		}

		[Fact]
		public void EngineOutResetsSliderAndThrottleOnce()
		{
			ModuleEngines engine = new ModuleEngines ();
			DalneTec module = Build (engine, Holding (250));
			module.FixedUpdate ();
			engine.EngineIgnited = false;
			module.throttleSetting = 40;
			module.FixedUpdate ();
			Assert.False (module.EngineStarted);
			// The next step keeps the slider at 30, so the reset happens only when the engine
			// stops.
			Assert.Equal (0f, module.throttleSetting);
			Assert.Equal (0f, engine.currentThrottle);
			module.throttleSetting = 30;
			module.FixedUpdate ();
			Assert.Equal (30f, module.throttleSetting);
		}
	}
}
