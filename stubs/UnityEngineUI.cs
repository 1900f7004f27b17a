// Stand-in for Unity's UI, event system, analytics and ads (UnityEngine.UI, .EventSystems, .Analytics, .Advertisements):
// only the members that this project calls. Nothing is drawn; analytics events and ads print a line.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
	public class Graphic : Component
	{
		public Color color = Color.white;

		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			color.a = alpha;
		}
	}

	public class Text : Graphic
	{
		public string text = string.Empty;

		public int fontSize;

		public TextAnchor alignment;
	}

	public class Image : Graphic
	{
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public Vector2 position;
	}

	public interface IBeginDragHandler
	{
		void OnBeginDrag(PointerEventData eventData);
	}

	public interface IDragHandler
	{
		void OnDrag(PointerEventData eventData);
	}

	public interface IEndDragHandler
	{
		void OnEndDrag(PointerEventData eventData);
	}

	public interface IPointerClickHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}
}

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static bool enabled = true;

		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Console.WriteLine("[analytics] " + customEventName + " " + string.Join(" ", eventData.Select(pair => pair.Key + "=" + pair.Value)));
		}
	}
}

// The ad service is not rebuilt: an ad is always ready, and showing one prints it and reports it watched to the end.
namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static bool IsReady(string placementId)
		{
			return true;
		}

		public static void Show(string placementId, ShowOptions showOptions)
		{
			Console.WriteLine("[ad] " + placementId);
			if (showOptions.resultCallback != null)
			{
				showOptions.resultCallback(ShowResult.Finished);
			}
		}
	}
}
