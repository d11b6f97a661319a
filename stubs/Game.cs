// Stand-in for the game, which can't be had here: only the types and members the module calls.
using System;
using System.Collections.Generic;

public class PartModule : UnityEngine.MonoBehaviour
{
	public Part part;

	public Vessel vessel => part.vessel;
}

public class ModuleEngines : PartModule
{
	public bool EngineIgnited;
	public float currentThrottle;
}

/// <summary>
/// Part is a plain class here, built with new. The game's Part is a Unity MonoBehaviour.
/// </summary>
public class Part
{
	public Vessel vessel;
	public List<PartModule> Modules = new ();
	public List<PartResource> Resources = new ();
}

public class PartResource
{
	public string resourceName;
	public double amount;
	public double maxAmount;
}

public class Vessel
{
	public List<Part> parts = new ();
}

public class KSPField : Attribute
{
	public bool isPersistant;
	public bool guiActive;
	public bool guiActiveEditor;
	public string guiName;
	public string guiFormat;
}

public class UI_Toggle : Attribute
{
	public string disabledText;
	public string enabledText;
}

public class UI_FloatRange : Attribute
{
	public float minValue;
	public float maxValue;
	public float stepIncrement;
}

public class KSPAction : Attribute
{
	public string guiName;

	public KSPAction(string guiName)
	{
		this.guiName = guiName;
	}
}

public class KSPActionParam
{
}
