// Plays the game's part on the stand-in of stubs/. Usage: TARGET SLIDER PART... (see README.md)
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

// Builds a one-engine vessel from the command line and drives the module through start, ignition,
// both APU actions and shutdown. It prints one line per fixed update: the engine throttle, then
// every field the module marks guiActive, read through reflection.
CultureInfo invariant = CultureInfo.InvariantCulture;
Vessel vessel = new Vessel ();
Part enginePart = new Part { vessel = vessel };
DalneTec.DalneTec module = new DalneTec.DalneTec { part = enginePart };
ModuleEngines engine = new ModuleEngines { part = enginePart };
// The arguments are parsed with the invariant culture, so a decimal point works in any locale.
// Fewer than two arguments throws IndexOutOfRangeException.
module.targetBatteryRatio = float.Parse (args[0], invariant);
module.throttleSetting = float.Parse (args[1], invariant);
enginePart.Modules.Add (module);
enginePart.Modules.Add (engine);
vessel.parts.Add (enginePart);
foreach (string word in args.Skip (2)) {
	Part part = new Part { vessel = vessel };
	// A word such as 400/500 adds a part holding 400 of 500 ElectricCharge. A word without exactly
	// one slash adds a part with no resources.
	string[] charge = word.Split ('/');
	if (charge.Length == 2) {
		part.Resources.Add (new PartResource { resourceName = "ElectricCharge", amount = double.Parse (charge[0], invariant), maxAmount = double.Parse (charge[1], invariant) });
	}
	vessel.parts.Add (part);
}

module.Start ();
engine.EngineIgnited = true;
Step (2);
Fire ("APU Manual");
Step (2);
Fire ("APU Automatic");
Step (1);
engine.EngineIgnited = false;
Step (2);

void Fire(string name)
{
	// First throws InvalidOperationException if no public method carries a KSPAction with this
	// guiName.
	MethodInfo action = typeof (DalneTec.DalneTec).GetMethods ().First (method => method.GetCustomAttribute<KSPAction> ()?.guiName == name);
	action.Invoke (module, new object[] { new KSPActionParam () });
}

void Step(int count)
{
	for (int i = 0; i < count; i++) {
		module.FixedUpdate ();
		string line = "Engine Throttle " + engine.currentThrottle.ToString ("G4", invariant);
		foreach (FieldInfo field in typeof (DalneTec.DalneTec).GetFields ()) {
			KSPField shown = field.GetCustomAttribute<KSPField> ();
			if (shown == null || !shown.guiActive) {
				continue;
			}
			object value = field.GetValue (module);
			UI_Toggle toggle = field.GetCustomAttribute<UI_Toggle> ();
			if (toggle != null) {
				// Toggle fields print their enabledText or disabledText instead of True or False.
				value = (bool)value ? toggle.enabledText : toggle.disabledText;
			}
			line += " | " + shown.guiName + " " + (value is IFormattable number ? number.ToString (shown.guiFormat, invariant) : value);
		}
		Console.WriteLine (line);
	}
}
