/*
 * Opens the URL last given to SetUrl when the object is clicked.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UrlButton : MonoBehaviour, IPointerClickHandler
{
	private string url;

	public void SetUrl(string inurl)
	{
		url = inurl;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		Application.OpenURL(url);
	}
}
