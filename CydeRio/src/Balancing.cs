/*
 * Holds the game's tuning numbers for the camera, piece physics and reference card, read from a
 * JSON node whose values are number strings, and publishes one instance as the global current
 * config. SetConfig swaps that global and pushes the new values to scene objects through an
 * OnConfig message. ListKeys, GetValue(string), SetValue and ToJSON all cover the same eleven
 * keys, so a value can be listed, read, edited and written back by name. The three drop-bar values
 * sit outside that set and are never read from JSON.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Balancing values.
/// </summary>
public class Balancing
{
	/// <summary>
	/// The current configuration.
	/// </summary>
	public static Balancing currentConfig;

	/// <summary>
	/// Initializes a new instance of the <see cref="Balancing"/> class.
	/// </summary>
	public Balancing()
	{
	}

	/// <summary>
	/// Initializes a new instance of <see cref="Balancing"/> class from a given JSON balancing node.
	/// </summary>
	/// <param name="node">Node.</param>
	public Balancing(JSONNode node)
	{
		// Only these eleven keys are read, so the drop-bar properties stay at their defaults here
		// and get values only through SetConfig.
		this.CamZoomMin = this.GetValue(node, "CamZoomMin");
		this.CamFov = this.GetValue(node, "CamFov");
		this.CamAngle = this.GetValue(node, "CamAngle");
		this.PiecePickUpDelayBase = this.GetValue(node, "PiecePickUpDelayBase");
		this.PieceDragForce = this.GetValue(node, "PieceDragForce");
		this.PieceMassBase = this.GetValue(node, "PieceMassBase");
		this.PieceMassAdd = this.GetValue(node, "PieceMassAdd");
		this.PieceFriction = this.GetValue(node, "PieceFriction");
		this.TableFriction = this.GetValue(node, "TableFriction");
		this.ReferenceCardAlphaOnTable = this.GetValue(node, "ReferenceCardAlphaOnTable");
		this.ReferenceCardSnapPrecision = this.GetValue(node, "ReferenceCardSnapPrecision");
	}

	public float CamZoomMin { get; set; }

	public float CamFov { get; set; }

	public float CamAngle { get; set; }

	public float PiecePickUpDelayBase { get; set; }

	public float PieceDragForce { get; set; }

	public float PieceMassBase { get; set; }

	public float PieceMassAdd { get; set; }

	public float PieceFriction { get; set; }

	public float TableFriction { get; set; }

	public Vector3 DropBarContainerRotation { get; set; }

	public float DropBarScaleBaseJunk { get; set; }

	public float DropBarScaleBaseNoJunk { get; set; }

	public float ReferenceCardAlphaOnTable { get; set; }

	public float ReferenceCardSnapPrecision { get; set; }

	public static void SetConfig(Balancing cfg)
	{
		// The JSON constructor never sets the three drop-bar values, so they are carried over from
		// the config being replaced. On the first call there is none, and they keep their
		// defaults: a zero vector and zeros.
		if(Balancing.currentConfig != null)
		{
			cfg.DropBarContainerRotation = Balancing.currentConfig.DropBarContainerRotation;
			cfg.DropBarScaleBaseJunk = Balancing.currentConfig.DropBarScaleBaseJunk;
			cfg.DropBarScaleBaseNoJunk = Balancing.currentConfig.DropBarScaleBaseNoJunk;
		}

		// The global is replaced before broadcasting, so a receiver that reads
		// Balancing.currentConfig inside OnConfig sees the new values.
		Balancing.currentConfig = cfg;
		Object[] transforms = Object.FindObjectsOfType(typeof(Transform));

		for(int i = 0; i < transforms.Length; i++)
		{
			Transform transform = (Transform)transforms[i];

			// BroadcastMessage already reaches every child of the object it is sent from, so
			// sending only from root transforms delivers OnConfig once per component.
			// DontRequireReceiver keeps objects without an OnConfig method from raising an error.
			if(transform.parent == null)
			{
				transform.BroadcastMessage("OnConfig", cfg, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// Gets the value for the given key from a given JSON node.
	/// </summary>
	/// <param name="node">Node.</param>
	/// <param name="key">Key.</param>
	private float GetValue(JSONNode node, string key)
	{
		// The bundled data is written with a decimal point in every language, so it is read with the
		// invariant culture. A missing key throws instead of defaulting.
		return float.Parse(node[key], System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Writes the same eleven keys the constructor reads, each value stored as a string, and leaves
	/// the drop-bar values out.
	/// </summary>
	public JSONNode ToJSON()
	{
		JSONNode json = new JSONNode();
		json["CamZoomMin"] = this.CamZoomMin.ToString();
		json["CamFov"] = this.CamFov.ToString();
		json["CamAngle"] = this.CamAngle.ToString();
		json["PiecePickUpDelayBase"] = this.PiecePickUpDelayBase.ToString();
		json["PieceDragForce"] = this.PieceDragForce.ToString();
		json["PieceMassBase"] = this.PieceMassBase.ToString();
		json["PieceMassAdd"] = this.PieceMassAdd.ToString();
		json["PieceFriction"] = this.PieceFriction.ToString();
		json["TableFriction"] = this.TableFriction.ToString();
		json["ReferenceCardAlphaOnTable"] = this.ReferenceCardAlphaOnTable.ToString();
		json["ReferenceCardSnapPrecision"] = this.ReferenceCardSnapPrecision.ToString();
		return json;
	}

	/// <summary>
	/// Yields the keys in the order the constructor reads them; GetValue(string) and SetValue
	/// accept exactly these names.
	/// </summary>
	public IEnumerable<string> ListKeys()
	{
		yield return "CamZoomMin";
		yield return "CamFov";
		yield return "CamAngle";
		yield return "PiecePickUpDelayBase";
		yield return "PieceDragForce";
		yield return "PieceMassBase";
		yield return "PieceMassAdd";
		yield return "PieceFriction";
		yield return "TableFriction";
		yield return "ReferenceCardAlphaOnTable";
		yield return "ReferenceCardSnapPrecision";
		yield break;
	}

	/// <summary>
	/// Unknown keys, including the drop-bar property names, fall through to 0, so
	/// GetValue("DropBarScaleBaseJunk") returns 0 whatever that property holds.
	/// </summary>
	public float GetValue(string key)
	{
		switch(key)
		{
			case "CamZoomMin":
				return this.CamZoomMin;
			case "CamFov":
				return this.CamFov;
			case "CamAngle":
				return this.CamAngle;
			case "PiecePickUpDelayBase":
				return this.PiecePickUpDelayBase;
			case "PieceDragForce":
				return this.PieceDragForce;
			case "PieceMassBase":
				return this.PieceMassBase;
			case "PieceMassAdd":
				return this.PieceMassAdd;
			case "PieceFriction":
				return this.PieceFriction;
			case "TableFriction":
				return this.TableFriction;
			case "ReferenceCardAlphaOnTable":
				return this.ReferenceCardAlphaOnTable;
			case "ReferenceCardSnapPrecision":
				return this.ReferenceCardSnapPrecision;
		}

		return 0f;
	}

	/// <summary>
	/// Names outside the eleven keys are ignored without error, so a misspelt key leaves every
	/// value unchanged.
	/// </summary>
	public void SetValue(string key, float value)
	{
		switch(key)
		{
			case "CamZoomMin":
				this.CamZoomMin = value;
				break;
			case "CamFov":
				this.CamFov = value;
				break;
			case "CamAngle":
				this.CamAngle = value;
				break;
			case "PiecePickUpDelayBase":
				this.PiecePickUpDelayBase = value;
				break;
			case "PieceDragForce":
				this.PieceDragForce = value;
				break;
			case "PieceMassBase":
				this.PieceMassBase = value;
				break;
			case "PieceMassAdd":
				this.PieceMassAdd = value;
				break;
			case "PieceFriction":
				this.PieceFriction = value;
				break;
			case "TableFriction":
				this.TableFriction = value;
				break;
			case "ReferenceCardAlphaOnTable":
				this.ReferenceCardAlphaOnTable = value;
				break;
			case "ReferenceCardSnapPrecision":
				this.ReferenceCardSnapPrecision = value;
				break;
		}
	}
}
