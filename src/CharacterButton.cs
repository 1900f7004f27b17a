/*
 * Holds a tray letter and shows it on its child Text. The color comes as 0–255 channels and is
 * scaled to 0–1 at full opacity: (255, 128, 0) becomes (1, about 0.5, 0).
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterButton : MonoBehaviour
{
	public string character;

	public void InitWithCharacterAndColor(string incharacter, Vector3 color)
	{
		character = incharacter;
		gameObject.GetComponentInChildren<Text>().text = character;
		GetComponent<Image>().color = new Color(color.x / 255.0f, color.y / 255.0f, color.z / 255.0f, 1.0f);
	}
}
