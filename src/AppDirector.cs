/*
 * Starts play and routes the frame's keyboard input to the scene. It also detects screen resizes,
 * opens and closes the two dialogs, plays sounds, shares a level and grants coins for a watched
 * ad. Start enters the arcade mode and falls back to the random mode. Update runs each frame: it
 * sends every typed character to GamePlayScene, quits on Escape when the scene allows it, and
 * calls UpdateSize on every active BasicUI once the screen size changes. The dialogs and
 * GlobalState.allowUserInput change together, so input stays blocked while either dialog is open.
 */
using UnityEngine;
using System;

public class AppDirector : MonoBehaviour
{
	private const int ArcadeGameMode = 1;

	private const int RandomGameMode = 2;

	private const int RewardCoinsPerWatchedAds = 60;

	public GameObject coinDialog;

	public GameObject rateDialog;

	public GameObject loadingScene;

	/// <summary>
	/// The size seen at the last check; Update compares Screen against it to notice a resize.
	/// </summary>
	private int screenWidth;

	private int screenHeight;

	private void Start()
	{
		screenWidth = Screen.width;
		screenHeight = Screen.height;

		GamePlayScene gamePlayScene = FindObjectOfType<GamePlayScene>();
		// When EnterGame reports false for the arcade mode, the random mode is entered instead.
		if (!gamePlayScene.EnterGame(ArcadeGameMode))
		{
			gamePlayScene.EnterGame(RandomGameMode);
		}
		HideLoadingScene();
	}

	private void Update()
	{
		GamePlayScene gamePlayScene = FindObjectOfType<GamePlayScene>();
		// Backspace deletes and newline or carriage return submit. A space has its own handler,
		// and any other character is entered as a letter.
		foreach (char character in Input.inputString)
		{
			if (character == '\b')
			{
				gamePlayScene.OnDeleteKeyPressed();
			}
			else if (character == '\n' || character == '\r')
			{
				gamePlayScene.OnReturnKeyPressed();
			}
			else if (character == ' ')
			{
				gamePlayScene.OnSpaceKeyPressed();
			}
			else
			{
				gamePlayScene.EnterCharacter(character.ToString());
			}
		}

		if (Input.GetKeyDown(KeyCode.Escape) && gamePlayScene.CanExit())
		{
			Application.Quit();
		}

		if (Screen.width != screenWidth || Screen.height != screenHeight)
		{
			screenWidth = Screen.width;
			screenHeight = Screen.height;
			foreach (BasicUI basicUI in FindObjectsOfType<BasicUI>())
			{
				basicUI.UpdateSize();
			}
		}
	}

	public bool ReachLastArcadeLevel()
	{
		// True once the current arcade level is past the last one: with 50 levels, level 51 gives
		// true.
		return FindObjectOfType<Player>().currentArcadeLevel > WebLevel.GetSingleton().getNumberOfLevels();
	}

	public void OpenCoinDialog()
	{
		coinDialog.SetActive(true);
		GlobalState.allowUserInput = false;
	}

	public void OpenRateDialog()
	{
		rateDialog.SetActive(true);
		GlobalState.allowUserInput = false;
	}

	public void CloseDialog()
	{
		coinDialog.SetActive(false);
		rateDialog.SetActive(false);
		GlobalState.allowUserInput = true;
	}

	public void HideLoadingScene()
	{
		loadingScene.SetActive(false);
	}

	public void PlaySfx(string sfxName, float volume)
	{
		GetComponent<AudioSource>().PlayOneShot(Resources.Load<AudioClip>("Sounds/" + sfxName), volume);
	}

	public void ShareLevel(int level)
	{
		string storeUrl = "https://play.google.com/store/apps/details?id=" + Application.identifier;
		// Builds a share-page link whose escaped parameters are the app's store page and a
		// question naming the level.
		Application.OpenURL("https://www.facebook.com/sharer/sharer.php?u=" + Uri.EscapeDataString(storeUrl) + "&quote=" + Uri.EscapeDataString("Can you solve level " + level + "?"));
	}

	public void ClaimFreeCoins()
	{
		FindObjectOfType<Player>().ClaimFreeCoins(RewardCoinsPerWatchedAds);
	}
}
