// Stand-in for the iTween library, written from this project's calls: a tween is a component on its object that
// waits its delay, sends onstart, eases its position, scale or colour to the end value over its time, then sends oncomplete.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every tween goes into a static list so that StopByName can find it by its name argument, and
/// Update reads its settings from the caller's Hashtable on each frame.
/// </summary>
public class iTween : MonoBehaviour
{
	public enum LoopType
	{
		none
	}

	public enum EaseType
	{
		easeOutExpo,
		easeOutBack
	}

	private static List<iTween> tweens = new List<iTween>();

	private Hashtable args;

	private string property;

	private float elapsed;

	private bool begun;

	private Vector3 fromVector;

	private Color fromColor;

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "position");
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "scale");
	}

	public static void ColorTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "color");
	}

	public static void StopByName(string name)
	{
		foreach (iTween tween in tweens.FindAll(tween => name.Equals(tween.args["name"])))
		{
			tweens.Remove(tween);
			Destroy(tween);
		}
	}

	private static void Launch(GameObject target, Hashtable args, string property)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.args = args;
		tween.property = property;
		tweens.Add(tween);
	}

	private void Update()
	{
		elapsed += Time.deltaTime;
		float delay = Convert.ToSingle(args["delay"]);
		if (elapsed < delay)
		{
			return;
		}
		if (!begun)
		{
			begun = true;
			fromVector = property == "position" ? transform.position : transform.localScale;
			fromColor = property == "color" ? GetComponent<Graphic>().color : Color.white;
			Send("onstart");
		}
		// A missing time converts to zero here, so the tween ends on its first frame; iTween
		// itself falls back to one second.
		float time = Convert.ToSingle(args["time"]);
		float progress = time > 0.0f ? Math.Min(1.0f, (elapsed - delay) / time) : 1.0f;
		float eased = progress;
		if (progress < 1.0f)
		{
			eased = EaseType.easeOutBack.Equals(args["easeType"]) ? 1.0f + 2.70158f * Power(progress - 1.0f, 3) + 1.70158f * Power(progress - 1.0f, 2) : 1.0f - Power(2.0f, -10.0f * progress);
		}
		if (property == "color")
		{
			Color to = (Color)args["color"];
			GetComponent<Graphic>().color = new Color(fromColor.r + (to.r - fromColor.r) * eased, fromColor.g + (to.g - fromColor.g) * eased, fromColor.b + (to.b - fromColor.b) * eased, fromColor.a + (to.a - fromColor.a) * eased);
		}
		else if (property == "position")
		{
			transform.position = fromVector + ((Vector3)args["position"] - fromVector) * eased;
		}
		else
		{
			transform.localScale = fromVector + ((Vector3)args["scale"] - fromVector) * eased;
		}
		if (progress >= 1.0f)
		{
			tweens.Remove(this);
			Destroy(this);
			Send("oncomplete");
		}
	}

	private static float Power(float value, float power)
	{
		return (float)Math.Pow(value, power);
	}

	private void Send(string callback)
	{
		if (args[callback] != null)
		{
			GameObject target = args[callback + "target"] as GameObject;
			(target != null ? target : gameObject).SendMessage((string)args[callback]);
		}
	}
}
