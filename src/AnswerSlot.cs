/*
 * Keeps one letter of an answer hidden until Reveal or Answered writes it into the child Text. The
 * two flags record which of the two uncovered it; InitWithCharacter sets the letter and empties
 * the text.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnswerSlot : MonoBehaviour
{
	private string character;

	private bool revealed;

	private bool corrected;

	public void InitWithCharacter(string incharacter)
	{
		character = incharacter;
		gameObject.GetComponentInChildren<Text>().text = string.Empty;
	}

	public void Reveal()
	{
		revealed = true;
		gameObject.GetComponentInChildren<Text>().text = character;
	}

	public void Answered()
	{
		corrected = true;
		gameObject.GetComponentInChildren<Text>().text = character;
	}

	public bool IsRevealed()
	{
		return revealed;
	}

	public bool IsCorrected()
	{
		return corrected;
	}
}
