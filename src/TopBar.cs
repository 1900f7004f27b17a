/*
 * Shows the level number and the gold, and shows or hides the booster buttons between play and a
 * won level. The gold text is copied from Player every frame. Bump scales a target to 1.25 and
 * eases it back to 1 over 0.6 seconds through iTween.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TopBar : MonoBehaviour
{
	public GameObject levelText;

	public GameObject goldText;

	public GameObject boosterButtons;

	private void Update()
	{
		goldText.GetComponent<Text>().text = FindObjectOfType<Player>().gold.ToString();
	}

	public void SetDisplayingLevel(int level)
	{
		levelText.GetComponent<Text>().text = "LEVEL " + level;
	}

	public void GoToGamePlayState()
	{
		boosterButtons.SetActive(true);
	}

	public void GoToWonState()
	{
		boosterButtons.SetActive(false);
	}

	public void BumpBoosterButtons()
	{
		Bump(boosterButtons);
	}

	public void PlayEarnedCoinAnimation()
	{
		Bump(goldText);
	}

	private void Bump(GameObject target)
	{
		target.transform.localScale = new Vector3(1.25f, 1.25f, 1.0f);
		Hashtable args = new Hashtable();
		args.Add("scale", new Vector3(1.0f, 1.0f, 1.0f));
		args.Add("time", 0.6f);
		args.Add("looptype", iTween.LoopType.none);
		args.Add("easeType", iTween.EaseType.easeOutExpo);
		iTween.ScaleTo(target, args);
	}
}
