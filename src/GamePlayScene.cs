/*
 * Runs one round of a word-building puzzle. The player links or types letter buttons to spell the
 * level's hidden answers, and answers found so far are stored as a bit mask. EnterGame reads the
 * mode's saved progress from Player, clears the previous round in InitiateParameters, builds
 * buttons and answer slots in GoToLevel, then lays them out in UpdateSize. Input comes from
 * OnDrag/OnEndDrag, the keyboard handlers and the booster buttons, and each path goes through
 * CheckAnswer or UpdateBoosterStates into CheckWin. A win starts a chain of tween callbacks that
 * waits for Player syncing before showing the continue button, which calls EnterGame again for the
 * next level.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Analytics;
using System;

public class GamePlayScene : BasicUI, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	private const int ArcadeGameMode = 1;

	private const int RandomGameMode = 2;

	/// <summary>
	/// Booster type codes passed to Player.CanUseBooster and UseBooster; the same values are also
	/// sent as the analytics "usedBooster" field.
	/// </summary>
	private const int UseBoosterRevealType = 1;

	private const int UseBoosterAutoCorrectType = 2;

	private const int UseBoosterSkipLevelType = 3;

	private const int UseBoosterFirstAnswerType = 4;

	private const int UseBoosterSecondAnswerType = 5;

	/// <summary>
	/// rateMode values stored on Player: Later keeps the rate prompt counter running, and Already
	/// hides the rate button in Update and stops prompting.
	/// </summary>
	private const int RateTypeLater = 1;

	private const int RateTypeAlready = 2;

	/// <summary>
	/// Continue presses after which the rate dialog may open; counterForRate counts up to this
	/// value before the dialog is offered.
	/// </summary>
	private const int RateReset = 8;

	private const int RateAppearsAfterLevel = 8;

	private const int FirstTutorialLevel = 1;

	private const string MobileDbMode = "mobile";

	/// <summary>
	/// Also part of the exact button text that OnFreeCoinsButtonPressed compares against, so both
	/// places must build the text the same way.
	/// </summary>
	private const int RewardCoinsPerWatchedAds = 60;

	private const int FreeCoinsButtonTextSizeActive = 38;

	private const int FreeCoinsButtonTextSizeDeactive = 56;

	private const float RateAreaX = 192.0f;

	private const float ButtonFreeYOffset = 210.0f;

	private int currentGameMode;
	
	private int currentLevel;
	
	/// <summary>
	/// Bit mask of solved answers: bit i (value 2^i) is set once answer i is shown. For example, 5
	/// means answers 0 and 2 are solved. It is saved to Player and restored on entry.
	/// </summary>
	private int currentSubLevel;
	
	private int currentBombCount;
	
	/// <summary>
	/// Number of answer slots that UpdateBoosterStates uncovers, counted in its round-robin order
	/// over all answers. It is set to int.MaxValue by the skip-level booster.
	/// </summary>
	private int currentRevealCount;

	/// <summary>
	/// Set by CheckWin when every answer is shown; while true, almost all input handlers return at
	/// once.
	/// </summary>
	private bool won;

	public GameObject background;

	public GameObject foreground;

	public GameObject characterTray;

	public Texture2D loadingTexture;
	
	private float totalAnswerSlotWidth;
	
	private float totalAnswerSlotHeight;

	private float totalCharacterSlotHeight;

	public Dictionary<string, WWW> preloadedTextures = new Dictionary<string, WWW>();

	public GameObject syncText;

	public GameObject clearedText;
	
	public GameObject continueButton;

	public GameObject endGameElement;

	public GameObject shareButton;

	public GameObject shuffleButton;

	public GameObject revealButton;

	public GameObject rateButton;

	public GameObject likeButton;

	public GameObject freeCoinsButton;

	/// <summary>
	/// Seconds until the next attention bump of the booster buttons; Update resets it to 6 after
	/// each bump.
	/// </summary>
	private float timeLeft = 6.0f;

	/// <summary>
	/// Starts one below RateReset, so the second continue press after the scene loads is the first
	/// that can open the rate dialog.
	/// </summary>
	private int counterForRate = 7;

	/// <summary>
	/// Starts at 5 against a threshold of 6, so the second continue press is the first that can
	/// show an interstitial ad.
	/// </summary>
	private int counterForAds = 5;

	private float characterSlotOffsetX;

	private float dragableCharacterGroupOffsetX;

	private float dragablePaddingY;

	private List<GameObject> characterButtons = new List<GameObject>();
	
	private List<GameObject> characterSlotGroups = new List<GameObject>();

	private List<GameObject> characterSlots = new List<GameObject>();

	private List<GameObject> dragableCharacterGroups = new List<GameObject>();

	private List<GameObject> originalDragableCharacterGroups = new List<GameObject>();

	/// <summary>
	/// Keeps the first UpdateSubLevelState call after a level is built from playing sounds or
	/// checking for a win while saved progress is restored.
	/// </summary>
	private bool firstTimeUpdatedSubLevelState = true;

	private int dragableCharacterGroupPerLine = 6;

	public GameObject tutorialHand;

	/// <summary>
	/// Countdown while tutorialState is 0; when it drops below zero, Update restarts the tutorial
	/// hand animation.
	/// </summary>
	private float counterForTutorial;

	/// <summary>
	/// 0 = idle, 1 = first hand move running, 2 = second move of the two-step level-1 hint running.
	/// </summary>
	private int tutorialState;

	private int watchRewardAdsCount = 0;

	private float dragableCharacterWidth = 86.0f;

	private float dragableCharacterHeight = 82.0f;

	private float dragableCharacterInnerPadding = 10.0f;

	private float dragableCharacterExternalPadding = 70.0f;

	/// <summary>
	/// RGB triples in groups of four; paletteId picks one group and each button takes a colour from
	/// it.
	/// </summary>
	private List<Vector3> colorPalettes = new List<Vector3>();

	private int paletteId;
	
	public GameObject answerBoard;

	/// <summary>
	/// For each answer, the index in answerSlots of its first letter slot; answer i covers
	/// answerSlots[firstSlotIndices[i] .. firstSlotIndices[i] + length - 1].
	/// </summary>
	private List<int> firstSlotIndices = new List<int>();

	/// <summary>
	/// Parallel to correctAnswerTexts and answerSlotGroups: index i refers to the same answer in
	/// all three.
	/// </summary>
	private List<string> answerStrings = new List<string>();

	private List<GameObject> correctAnswerTexts = new List<GameObject>();

	/// <summary>
	/// Every letter slot of every answer, flattened in answer order; firstSlotIndices locates each
	/// answer's range.
	/// </summary>
	private List<GameObject> answerSlots = new List<GameObject>();

	private List<GameObject> answerSlotGroups = new List<GameObject>();

	public GameObject currentAnswerText;

	public GameObject characterButtonArea;

	private float answerSlotWidth = 136.0f;

	private float answerSlotHeight = 136.0f;

	private float answerSlotPaddingX = 24.0f;

	private float answerSlotPaddingY = 28.0f;

	private float answerSlotColumnPaddingX = 84.0f;

	private int numOfAnswerSlotGroups;

	private int numOfAnswerColumns;

	private int numOfAnswerRows;

	public GameObject lineRendererObject;

	private LineRenderer lineRenderer;

	/// <summary>
	/// Buttons chained by the current drag, in order; the line renderer has one point per entry
	/// plus a trailing point under the finger.
	/// </summary>
	private List<GameObject> characterButtonsInLine = new List<GameObject>();

	/// <summary>
	/// Buttons chosen by typed keys, in order; each button can appear only once, so a repeated
	/// letter needs a second button with that letter.
	/// </summary>
	private List<GameObject> characterButtonsInKey = new List<GameObject>();

	private void Awake()
	{
		// Keeps the win overlay hidden from the start, so CanExit reports true before any round is
		// played.
		endGameElement.SetActive(false);
	}

	private void Start()
	{
		rateButton.SetActive(true);
		likeButton.SetActive(false);
	}

	public bool EnterGame(int gameMode)
	{
		// Returns false without changing any state when arcade mode has no level left, so the
		// caller can react instead of entering.
		if (gameMode == ArcadeGameMode && FindObjectOfType<AppDirector>().ReachLastArcadeLevel())
		{
			return false;
		}
		
		currentGameMode = gameMode;

		// Each mode keeps its own level, solved-answer mask and booster counts on Player; the mode
		// picks which set is copied into the scene.
		Player player = FindObjectOfType<Player>();
		if (currentGameMode == ArcadeGameMode)
		{
			currentLevel = player.currentArcadeLevel;
			currentSubLevel = player.currentArcadeSubLevel;
			currentBombCount = player.currentArcadeBombCount;
			currentRevealCount = player.currentArcadeRevealCount;
		}
		else if (currentGameMode == RandomGameMode)
		{
			currentLevel = player.currentRandomLevel;
			currentSubLevel = player.currentRandomSubLevel;
			currentBombCount = player.currentRandomBombCount;
			currentRevealCount = player.currentRandomRevealCount;
		}

		// Must run before GoToLevel: it destroys the previous round's buttons and slots and
		// empties the index lists that GoToLevel fills again.
		InitiateParameters();

		continueButton.SetActive(false);
		syncText.GetComponent<Text>().CrossFadeAlpha(0.0f, 0.0f, false);
		endGameElement.SetActive(false);
		clearedText.GetComponent<Text>().CrossFadeAlpha(0.0f, 0.0f, true);
		
		GoToLevel(currentLevel);
		
		FindObjectOfType<TopBar>().SetDisplayingLevel(currentLevel);
		FindObjectOfType<TopBar>().GoToGamePlayState();
		
		// Runs after GoToLevel because the answer board scale and position depend on
		// totalAnswerSlotWidth and totalAnswerSlotHeight, which GoToLevel computes.
		UpdateSize();

		return true;
	}
	
	public void ConfirmUsingBooster(int confirmedBoosterType)
	{
		Player player = FindObjectOfType<Player>();

		// Reveal and auto-correct go through Player.UseBooster; skip and the answer purchases use
		// their own Player calls. All of them then wait for syncing in WaitForUseBooster.
		if (player.CanUseBooster(confirmedBoosterType))
		{
			if (confirmedBoosterType == UseBoosterRevealType)
			{
				player.UseBooster(UseBoosterRevealType, currentGameMode);
			}
			else if (confirmedBoosterType == UseBoosterAutoCorrectType)
			{
				player.UseBooster(UseBoosterAutoCorrectType, currentGameMode);
			}
			else if (confirmedBoosterType == UseBoosterSkipLevelType)
			{
				FindObjectOfType<Player>().SkipLevel(currentGameMode, dragableCharacterGroups.Count);
			}
			else if (confirmedBoosterType == UseBoosterFirstAnswerType)
			{
				// Passes the mask with answer 0's bit set (for example 2 | 1 = 3); the
				// second-answer booster sets bit 1 in the same way.
				FindObjectOfType<Player>().BuySubLevel(currentGameMode, currentSubLevel | 1);
			}
			else if (confirmedBoosterType == UseBoosterSecondAnswerType)
			{
				FindObjectOfType<Player>().BuySubLevel(currentGameMode, currentSubLevel | 2);
			}
			
			// The refreshed counts are only read back from Player after syncing finishes, so local
			// state is not changed here.
			StartCoroutine(WaitForUseBooster(player, confirmedBoosterType));
		}
		else
		{
			FindObjectOfType<AppDirector>().OpenCoinDialog();
		}
	}

	IEnumerator WaitForUseBooster(Player player, int confirmedBoosterType)
	{
		// Polls once per second until Player's sync finishes; nothing else in this coroutine runs
		// before then.
		while (player.IsSyncing())
		{
			yield return new WaitForSeconds(1.0f);
		}

		// On a sync error the dialog stays open and local counts keep their old values; only the
		// loading scene is hidden.
		if (!player.GotSyncError())
		{
			FindObjectOfType<AppDirector>().CloseDialog();

			if (confirmedBoosterType == UseBoosterRevealType)
			{
				if (currentGameMode == ArcadeGameMode)
				{
					currentRevealCount = FindObjectOfType<Player>().currentArcadeRevealCount;
				}
				else if (currentGameMode == RandomGameMode)
				{
					currentRevealCount = FindObjectOfType<Player>().currentRandomRevealCount;
				}
			}
			else if (confirmedBoosterType == UseBoosterAutoCorrectType)
			{
				if (currentGameMode == ArcadeGameMode)
				{
					currentBombCount = FindObjectOfType<Player>().currentArcadeBombCount;
				}
				else if (currentGameMode == RandomGameMode)
				{
					currentBombCount = FindObjectOfType<Player>().currentRandomBombCount;
				}
			}
			else if (confirmedBoosterType == UseBoosterSkipLevelType)
			{
				// With an unlimited reveal count, UpdateBoosterStates uncovers every slot, which
				// completes every answer and leads to CheckWin declaring the win.
				currentRevealCount = int.MaxValue;
			}
			else if (confirmedBoosterType == UseBoosterFirstAnswerType ||
			         confirmedBoosterType == UseBoosterSecondAnswerType)
			{
				if (currentGameMode == ArcadeGameMode)
				{
					currentSubLevel = FindObjectOfType<Player>().currentArcadeSubLevel;
				}
				else if (currentGameMode == RandomGameMode)
				{
					currentSubLevel = FindObjectOfType<Player>().currentRandomSubLevel;
				}
			}
			
			if (Analytics.enabled)
			{
				Analytics.CustomEvent("useBooster", new Dictionary<string, object>
				                      {
					{ "usedBooster", confirmedBoosterType },
					{ "currentLevel", currentLevel },
					{ "currentReveal", currentRevealCount },
					{ "currentBomb", currentBombCount },
					{ "remainingGold", FindObjectOfType<Player>().gold },
					{ "purchasedGold", FindObjectOfType<Player>().purchased }
				});
			}
			
			// UpdateSubLevelState applies bought answers from the refreshed mask first;
			// UpdateBoosterStates then reveals slots up to the new reveal count and completes any
			// answer that is fully revealed.
			UpdateSubLevelState();
			UpdateBoosterStates();
		}

		// Runs whether or not syncing failed, so the loading scene never stays up after this
		// coroutine ends.
		FindObjectOfType<AppDirector>().HideLoadingScene();
	}

	public bool CanExit()
	{
		// Exit is allowed only while a round is in progress: the win overlay is not showing and no
		// win is pending.
		return endGameElement != null && !endGameElement.activeSelf && !won;
	}

	public void EnterCharacter(string incharacter)
	{
		if (!GlobalState.allowUserInput || won)
		{
			return;
		}

		// Takes the first button whose letter matches (ignoring case) and that is not already in
		// the typed word. A key with no free matching button adds nothing but still rebuilds the
		// text below.
		for (int i = 0; i < characterButtons.Count; i++)
		{
			GameObject characterButton = characterButtons[i];
			CharacterButton characterButtonScript = characterButton.GetComponent<CharacterButton>();
			if (characterButtonScript.character.ToUpper() == incharacter.ToUpper() && !characterButtonsInKey.Contains(characterButton))
			{
				characterButtonsInKey.Add(characterButton);
				FindObjectOfType<AppDirector>().PlaySfx("include", 1.0f);
				break;
			}
		}
		
		// The displayed word is rebuilt from the typed buttons each time, so the text always
		// matches characterButtonsInKey.
		string concatCharacters = string.Empty;
		for (int i = 0; i < characterButtonsInKey.Count; i++)
		{
			GameObject characterButton = characterButtonsInKey[i];
			CharacterButton characterButtonScript = characterButton.GetComponent<CharacterButton>();
			concatCharacters += characterButtonScript.character;
		}
		
		currentAnswerText.GetComponent<Text>().text = concatCharacters;
	}

	public void OnReturnKeyPressed()
	{
		if (!GlobalState.allowUserInput || won)
		{
			return;
		}

		// Enter with nothing typed does nothing; otherwise the word is checked and cleared so the
		// next word starts empty.
		if (characterButtonsInKey.Count > 0)
		{
			CheckAnswer();
			
			characterButtonsInKey.Clear();
			currentAnswerText.GetComponent<Text>().text = string.Empty;
			
			// Called after clearing so the tutorial sees no typed letters and can show its hand
			// again.
			UpdateTutorialStates();
		}
	}

	public void OnContinueButtonPressed()
	{
		if (!GlobalState.allowUserInput)
		{
			return;
		}
		
		FindObjectOfType<AppDirector>().PlaySfx("place", 1.0f);
		
		// Cleared before EnterGame so that the input guards accept the next level.
		won = false;
		bool result = EnterGame(currentGameMode);
		bool openRating = false;

		if (result)
		{
			if (currentGameMode == ArcadeGameMode)
			{
				FindObjectOfType<TopBar>().PlayEarnedCoinAnimation();
			}

			Player player = FindObjectOfType<Player>();
			// Only players who picked "later" are prompted. The counter rises to RateReset, and
			// the next continue opens the dialog and resets it to 0, provided the arcade level is
			// at least RateAppearsAfterLevel or the mode is random.
			if (player.rateMode == RateTypeLater)
			{
				// If the level condition fails, the counter stays at RateReset, so each later
				// continue tries again.
				if (counterForRate < RateReset)
				{
					counterForRate++;
				}
				else
				{
					if (currentLevel >= RateAppearsAfterLevel || currentGameMode != ArcadeGameMode)
					{
						FindObjectOfType<AppDirector>().OpenRateDialog();
						counterForRate = 0;
						openRating = true;
					}
				}
			}

			// Same pattern for ads with a threshold of 6. If any condition fails, the counter is
			// not reset, so the ad is tried again on the next continue.
			if (counterForAds < 6)
			{
				counterForAds++;
			}
			else
			{
				// An ad is never shown on the same press that opened the rate dialog, and only to
				// players with no purchases from level 9 on.
				if (!openRating)
				{
					if (player.purchased <= 0)
					{
						if (currentLevel >= 9)
						{
							if (AdsHelper.GetSingleton().IsThereAnyAdsReady())
							{
								counterForAds = 0;
								AdsHelper.GetSingleton().ShowAds();
							}
						}
					}
				}
			}
		}
	}

	public void OnSpaceKeyPressed()
	{
		if (!GlobalState.allowUserInput)
		{
			return;
		}
		
		// Space acts as the continue button only while the win overlay is showing.
		if (endGameElement.activeSelf)
		{
			OnContinueButtonPressed();
		}
	}

	public void OnDeleteKeyPressed()
	{
		if (!GlobalState.allowUserInput || won || characterButtonsInKey.Count < 1)
		{
			return;
		}

		// Removes the most recently typed button; the guard above rejects an empty word, so the
		// index is at least 0.
		characterButtonsInKey.RemoveAt(characterButtonsInKey.Count - 1);

		string concatCharacters = string.Empty;
		for (int i = 0; i < characterButtonsInKey.Count; i++)
		{
			GameObject characterButton = characterButtonsInKey[i];
			CharacterButton characterButtonScript = characterButton.GetComponent<CharacterButton>();
			concatCharacters += characterButtonScript.character;
		}

		currentAnswerText.GetComponent<Text>().text = concatCharacters;

		FindObjectOfType<AppDirector>().PlaySfx("exclude", 1.0f);
	}

	public void OnShuffleButtonPressed()
	{
		if (won || !GlobalState.allowUserInput)
		{
			return;
		}
		
		FindObjectOfType<AppDirector>().PlaySfx("place", 1.0f);
		
		ShuffleCharactersButton();
	}

	private void ShuffleCharactersButton()
	{
		// Fisher–Yates pass over the buttons. A pass in which every random pick equals its own
		// index leaves the order unchanged, so the loop repeats until at least one pick moves a
		// button, which guarantees a different arrangement.
		bool changed = false;
		do
		{
			changed = false;
			for (int i = 0; i < characterButtons.Count; i++)
			{
				GameObject temp = characterButtons[i];
				// Range with int arguments excludes the upper bound, so the pick is in [i, Count -
				// 1].
				int randomValue = UnityEngine.Random.Range(i, characterButtons.Count);
				characterButtons[i] = characterButtons[randomValue];
				characterButtons[randomValue] = temp;

				if (randomValue != i)
				{
					changed = true;
				}
			}
		} while (!changed);
		
		// Buttons take the fixed layout slots in list order, so swapping list entries moves the
		// buttons on screen.
		UpdateCharacterButtonPositions(true);
	}

	public void OnRateButtonPressed()
	{
		if (won || !GlobalState.allowUserInput)
		{
			return;
		}

		if (Analytics.enabled)
		{
			Analytics.CustomEvent("rateButtonPressed", new Dictionary<string, object>
			                      {
				{ "currentLevel", currentLevel },
				{ "currentReveal", currentRevealCount },
				{ "currentBomb", currentBombCount },
				{ "remainingGold", FindObjectOfType<Player>().gold },
				{ "purchasedGold", FindObjectOfType<Player>().purchased },
				{ "scene", "ingame" }
			});
		}

		FindObjectOfType<AppDirector>().PlaySfx("place", 1.0f);

		FindObjectOfType<Player>().SaveRateMode(RateTypeAlready);

		// The store link scheme is chosen by whether the application identifier contains that
		// substring; both forms append the identifier as the app id.
		if (Application.identifier.Contains("amazon"))
		{
			Application.OpenURL("amzn://apps/android?p=" + Application.identifier);
		}
		else
		{
			Application.OpenURL("market://details?id=" + Application.identifier);
		}
	}
	
	public void OnLikeButtonPressed()
	{
		if (won || !GlobalState.allowUserInput)
		{
			return;
		}
		
		FindObjectOfType<AppDirector>().PlaySfx("place", 1.0f);

		// Marks the player as having rated, which hides the rate button on the next Update.
		FindObjectOfType<Player>().SaveRateMode(RateTypeAlready);
	}
	
	public void OnShareButtonPressed()
	{
		if (won || !GlobalState.allowUserInput)
		{
			return;
		}
		
		if (Analytics.enabled)
		{
			Analytics.CustomEvent("shareLevelOnFacebook", new Dictionary<string, object>
			                      {
				{ "currentLevel", currentLevel },
				{ "currentReveal", currentRevealCount },
				{ "currentBomb", currentBombCount },
				{ "remainingGold", FindObjectOfType<Player>().gold },
				{ "purchasedGold", FindObjectOfType<Player>().purchased }
			});
		}

		FindObjectOfType<AppDirector>().PlaySfx("place", 1.0f);

		FindObjectOfType<AppDirector>().ShareLevel(currentLevel);
	}

	private void GoToLevel(int inlevel)
	{
		// Fades the foreground overlay out over half a second to show the new board; the win
		// animation brings it back.
		foreground.GetComponent<Image>().CrossFadeAlpha(0.0f, 0.5f, true);
		
		currentLevel = inlevel;
		string characters = WebLevel.GetSingleton().getCharactersOfLevel(inlevel);

		char[] characterArray = characters.ToCharArray();
		
		// Two separately shuffled copies of colours 0–3. Buttons 0–3 get four distinct colours,
		// and buttons 4–7 another permutation of the same four, so the list covers up to eight
		// buttons.
		List<int> colorIndex = new List<int>();
		colorIndex.Add(0);
		colorIndex.Add(1);
		colorIndex.Add(2);
		colorIndex.Add(3);
		colorIndex.Add(0);
		colorIndex.Add(1);
		colorIndex.Add(2);
		colorIndex.Add(3);
		// Fisher–Yates over the first four entries only, and the loop below over entries 4–7 only,
		// so neither half takes values from the other.
		for (int i = 0; i < 4; i++)
		{
			int temp = colorIndex[i];
			int randomValue = UnityEngine.Random.Range(i, 4);
			colorIndex[i] = colorIndex[randomValue];
			colorIndex[randomValue] = temp;
		}
		for (int i = 4; i < 8; i++)
		{
			int temp = colorIndex[i];
			int randomValue = UnityEngine.Random.Range(i, 8);
			colorIndex[i] = colorIndex[randomValue];
			colorIndex[randomValue] = temp;
		}

		for (int i = 0; i < characterArray.Length; i++)
		{
			string characterString = characterArray[i].ToString();

			int selectColorIndex = colorIndex[i];
			
			// Palette entry = group * 4 + colour. For example, paletteId 1 with colour 2 uses
			// entry 6.
			Vector3 color = colorPalettes[paletteId * 4 + selectColorIndex];
			
			GameObject characterButton = Instantiate(Resources.Load("Prefabs/CharacterButton")) as GameObject;
			characterButton.GetComponent<CharacterButton>().InitWithCharacterAndColor(characterString, color);
			characterButton.transform.SetParent(characterButtonArea.transform, false);
			characterButtons.Add(characterButton);
		}
		
		// Each answer gets a group holding its hidden full-word text plus one slot per letter. The
		// group's child count is therefore letters + 1, which UpdateAnswerSlotGroupPositions
		// relies on.
		answerStrings = WebLevel.GetSingleton().getAnswersOfLevel(currentLevel);
		for (int i = 0; i < answerStrings.Count; i++)
		{
			string answerString = answerStrings[i];
			char[] answerCharacters = answerString.ToCharArray();
			
			GameObject answerSlotGroup = new GameObject("AnswerSlotGroup");
			
			// Kept inactive until the answer is solved; CheckWin counts the active ones to decide
			// the win.
			GameObject correctAnswerText = Instantiate(Resources.Load("Prefabs/CorrectAnswerText")) as GameObject;
			correctAnswerText.GetComponent<Text>().text = answerString;
			correctAnswerText.transform.SetParent(answerSlotGroup.transform, false);

			correctAnswerTexts.Add(correctAnswerText);
			// With three or fewer answers, words are centred in one column. With more, they are
			// left-aligned so the columns line up.
			if (answerStrings.Count <= 3)
			{
				correctAnswerText.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
				correctAnswerText.transform.localPosition = new Vector3(-correctAnswerText.GetComponent<RectTransform>().sizeDelta.x * 0.5f, 0.0f, 0.0f);
			}
			else
			{
				correctAnswerText.GetComponent<Text>().alignment = TextAnchor.MiddleLeft;
				correctAnswerText.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			}
			correctAnswerText.GetComponent<UrlButton>().SetUrl("https://www.google.co.th/#q=define+" + answerString.ToLower().Replace(' ', '+'));
			correctAnswerText.SetActive(false);
			
			for (int j = 0; j < answerCharacters.Length; j++)
			{
				GameObject answerSlot = Instantiate(Resources.Load("Prefabs/AnswerSlot")) as GameObject;
				answerSlot.GetComponent<AnswerSlot>().InitWithCharacter(answerCharacters[j].ToString());
				answerSlot.transform.SetParent(answerSlotGroup.transform, false);
				// Records where this answer's range starts before the first slot is added, so the
				// stored index equals the new slot's position in answerSlots.
				if (j == 0)
				{
					firstSlotIndices.Add(answerSlots.Count);
				}

				answerSlots.Add(answerSlot);
				if (answerStrings.Count <= 3)
				{
					// Centres the word on the group origin. For a 3-letter word with width 136 and
					// padding 24, total width is 456, and the slots land at x = -160, 0 and 160.
					answerSlot.transform.localPosition = new Vector3(answerSlotWidth * 0.5f + (answerSlotWidth + answerSlotPaddingX) * j - (answerSlotWidth * answerCharacters.Length + answerSlotPaddingX * (answerCharacters.Length - 1)) * 0.5f, 0.0f, 0.0f);
				}
				else
				{
					answerSlot.transform.localPosition = new Vector3(answerSlotWidth * 0.5f + (answerSlotWidth + answerSlotPaddingX) * j, 0.0f, 0.0f);
				}
			}
			
			answerSlotGroup.transform.SetParent(answerBoard.transform, false);
			
			answerSlotGroups.Add(answerSlotGroup);
		}

		// Computes totalAnswerSlotWidth/Height from the new groups, then places the buttons in the
		// layout that matches their count.
		UpdateAnswerSlotGroupPositions();
		UpdateCharacterButtonPositions();

		tutorialHand.SetActive(false);
		
		// Solved answers from the saved mask are applied first, without sound or win check.
		// Revealed letters are then applied, which may complete and announce further answers.
		UpdateSubLevelState();
		UpdateBoosterStates();

		UpdateTutorialStates();
	}

	void UpdateTutorialStates()
	{
		// The hand hint exists only on the first arcade level; in all other cases this returns at
		// once.
		if (currentLevel != FirstTutorialLevel || currentGameMode != ArcadeGameMode)
		{
			return;
		}
		
		// The hint is hidden and stopped while the player is dragging or typing, or after a win,
		// and again when more than the first two mask values are solved.
		if (won || lineRenderer.positionCount > 0 || characterButtonsInKey.Count > 0)
		{
			iTween.StopByName("TUTORIAL");
			tutorialState = 0;
			tutorialHand.SetActive(false);
		}
		else
		{
			if (currentSubLevel <= 2)
			{
				tutorialHand.SetActive(true);
			}
			else
			{
				iTween.StopByName("TUTORIAL");
				tutorialState = 0;
				tutorialHand.SetActive(false);
			}
		}

		if (!tutorialHand.activeSelf)
		{
			return;
		}

		// With mask 0 or 1, the hand plays a two-step path B → O, then O → X through
		// PlayTutorial1State2. With mask 2, it plays the single move O → X. The level must contain
		// these letters, since the lookups are used without a null check.
		if (currentSubLevel == 0 || currentSubLevel == 1)
		{
			// tutorialState 0 guards against restarting a move that is already running; it returns
			// to 0 when the sequence completes or is cancelled.
			if (tutorialState == 0)
			{
				tutorialState = 1;
				tutorialHand.transform.position = GetCharacterButtonWithCharacterString("B").transform.position;
				Hashtable argsMoveTutorialHand = new Hashtable();
				argsMoveTutorialHand.Add("time", 1.0f);
				argsMoveTutorialHand.Add("delay", 0.8f);
				argsMoveTutorialHand.Add("position", GetCharacterButtonWithCharacterString("O").transform.position);
				argsMoveTutorialHand.Add("looptype", iTween.LoopType.none);
				argsMoveTutorialHand.Add("name", "TUTORIAL");
				argsMoveTutorialHand.Add("oncomplete", "PlayTutorial1State2");
				argsMoveTutorialHand.Add("oncompletetarget", gameObject);
				iTween.MoveTo(tutorialHand, argsMoveTutorialHand);
			}
		}
		else
		{
			if (tutorialState == 0)
			{
				tutorialState = 1;
				tutorialHand.transform.position = GetCharacterButtonWithCharacterString("O").transform.position;
				Hashtable argsMoveTutorialHand = new Hashtable();
				argsMoveTutorialHand.Add("time", 1.0f);
				argsMoveTutorialHand.Add("delay", 0.8f);
				argsMoveTutorialHand.Add("position", GetCharacterButtonWithCharacterString("X").transform.position);
				argsMoveTutorialHand.Add("looptype", iTween.LoopType.none);
				argsMoveTutorialHand.Add("easeType", iTween.EaseType.easeOutBack);
				argsMoveTutorialHand.Add("name", "TUTORIAL");
				argsMoveTutorialHand.Add("oncomplete", "PlayTutorial2State2");
				argsMoveTutorialHand.Add("oncompletetarget", gameObject);
				iTween.MoveTo(tutorialHand, argsMoveTutorialHand);
			}
		}
	}

	public void PlayTutorial2State2()
	{
		tutorialState = 0;
		tutorialHand.SetActive(false);
		// Update counts this down and calls UpdateTutorialStates again after 1.6 seconds, so the
		// hint repeats while the player is idle.
		counterForTutorial = 1.6f;
	}

	public void PlayTutorial1State2()
	{
		// Ignores the callback if the hint was cancelled or restarted while the first move was
		// running.
		if (tutorialState != 1)
		{
			return;
		}
		tutorialState = 2;
		tutorialHand.transform.position = GetCharacterButtonWithCharacterString("O").transform.position;
		Hashtable argsMoveTutorialHand = new Hashtable();
		argsMoveTutorialHand.Add("time", 1.0f);
		argsMoveTutorialHand.Add("position", GetCharacterButtonWithCharacterString("X").transform.position);
		argsMoveTutorialHand.Add("looptype", iTween.LoopType.none);
		argsMoveTutorialHand.Add("easeType", iTween.EaseType.easeOutBack);
		argsMoveTutorialHand.Add("name", "TUTORIAL");
		argsMoveTutorialHand.Add("oncomplete", "PlayTutorial1State3");
		argsMoveTutorialHand.Add("oncompletetarget", gameObject);
		iTween.MoveTo(tutorialHand, argsMoveTutorialHand);
	}

	public void PlayTutorial1State3()
	{
		tutorialState = 0;
		tutorialHand.SetActive(false);
		counterForTutorial = 1.6f;
	}
	
	private GameObject GetCharacterButtonWithCharacterString(string characterString)
	{
		for (int i = 0; i < characterButtons.Count; i++)
		{
			GameObject characterButton = characterButtons[i];
			CharacterButton characterButtonScript = characterButton.GetComponent<CharacterButton>();
			// Case-insensitive match that returns the first button in current list order, or null
			// when no button has the letter.
			if (characterButtonScript.character.ToUpper() == characterString.ToUpper())
			{
				return characterButton;
			}
		}
		return null;
	}

	private void UpdateAnswerSlotGroupPositions()
	{
		// Column count by answer count: up to 3 → 1 column, up to 16 → 2, up to 33 → 3.
		numOfAnswerSlotGroups = answerSlotGroups.Count;

		if (numOfAnswerSlotGroups <= 3)
		{
			numOfAnswerColumns = 1;
		}
		else if (numOfAnswerSlotGroups <= 16)
		{
			numOfAnswerColumns = 2;
		}
		else if (numOfAnswerSlotGroups <= 33)
		{
			numOfAnswerColumns = 3;
		}

		totalAnswerSlotWidth = 0.0f;
		
		// For example, 5 answers in 2 columns gives ceil(2.5) = 3 rows: column 0 takes answers 0–2
		// and column 1 takes answers 3–4.
		numOfAnswerRows = Mathf.CeilToInt(numOfAnswerSlotGroups / (float)numOfAnswerColumns);

		int i = 0;
		for (int j = 0; j < numOfAnswerColumns; j++)
		{
			int maxWidth = 0;
			// Fills each column top to bottom. The shared index i continues across columns, and
			// the loop stops early when the answers run out.
			for (int k = 0; k < numOfAnswerRows && i < answerSlotGroups.Count; i++, k++)
			{
				GameObject answerSlotGroup = answerSlotGroups[i];
				// childCount - 1 excludes the full-word text, leaving the letter count of the
				// longest word in this column.
				maxWidth = Mathf.Max(maxWidth, answerSlotGroup.transform.childCount - 1);
				answerSlotGroup.transform.localPosition = new Vector3(totalAnswerSlotWidth, - answerSlotHeight * 0.5f - (answerSlotHeight + answerSlotPaddingY) * k, 0.0f);
			}
			// Column width is letters * 136 + gaps * 24. For example, a 5-letter column adds 776,
			// plus 84 column padding if another column follows.
			totalAnswerSlotWidth += maxWidth * answerSlotWidth + (maxWidth - 1) * answerSlotPaddingX;
			if (i < answerSlotGroups.Count)
			{
				totalAnswerSlotWidth += answerSlotColumnPaddingX;
			}
		}
		
		// In the single-column layout the words are already centred on x = 0, so the width is
		// zeroed to keep UpdateSize from shifting the board left.
		if (numOfAnswerSlotGroups <= 3)
		{
			totalAnswerSlotWidth = 0.0f;
		}
		
		// For example, 3 rows gives 136 * 3 + 28 * 2 = 464.
		totalAnswerSlotHeight = answerSlotHeight * numOfAnswerRows + answerSlotPaddingY * (numOfAnswerRows - 1);
	}
	
	private void UpdateCharacterButtonPositions(bool needAnimation = false)
	{
		List<List<Vector3>> characterButtonPositions = new List<List<Vector3>>();
		characterButtonPositions.Add(null);
		characterButtonPositions.Add(null);
		characterButtonPositions.Add(null);
		List<Vector3> characterButtonPositionsTemp = new List<Vector3>();
		// Fixed layouts for 3 to 7 buttons. Entries 0–2 are placeholders, so each layout's index
		// equals its button count. The three-button triangle has its top vertex at 200 * tan(60°)
		// / 2 ≈ 173.2 and its base at the same distance below.
		characterButtonPositionsTemp.Add(new Vector3(0.0f, 200.0f * Mathf.Tan(Mathf.PI / 3.0f) * 0.5f, 0.0f));
		characterButtonPositionsTemp.Add(new Vector3(220.0f, -200.0f * Mathf.Tan(Mathf.PI / 3.0f) * 0.5f, 0.0f));
		characterButtonPositionsTemp.Add(new Vector3(-220.0f, -200.0f * Mathf.Tan(Mathf.PI / 3.0f) * 0.5f, 0.0f));
		characterButtonPositions.Add(characterButtonPositionsTemp);
		
		characterButtonPositionsTemp = new List<Vector3>();
		characterButtonPositionsTemp.Add(new Vector3(0.0f, 220.0f, 0.0f));
		characterButtonPositionsTemp.Add(new Vector3(220.0f, 0.0f, 0.0f));
		characterButtonPositionsTemp.Add(new Vector3(0.0f, -220.0f, 0.0f));
		characterButtonPositionsTemp.Add(new Vector3(-220.0f, 0.0f, 0.0f));
		characterButtonPositions.Add(characterButtonPositionsTemp);
		
		characterButtonPositionsTemp = new List<Vector3>();
		characterButtonPositionsTemp.Add(new Vector3(0.0f, 220.0f, 0.0f));
		characterButtonPositionsTemp.Add(new Vector3(260.0f, 30.0f, 0.0f));
		characterButtonPositionsTemp.Add(new Vector3(-150.0f, -220.0f, 0.0f));
		characterButtonPositionsTemp.Add(new Vector3(150.0f, -220.0f, 0.0f));
		characterButtonPositionsTemp.Add(new Vector3(-260.0f, 30.0f, 0.0f));
		characterButtonPositions.Add(characterButtonPositionsTemp);
		
		characterButtonPositionsTemp = new List<Vector3>();
		characterButtonPositionsTemp.Add(new Vector3(0.0f, 260.0f, 0.0f));
		characterButtonPositionsTemp.Add(new Vector3(240.0f, 105.0f, 0.0f));
		characterButtonPositionsTemp.Add(new Vector3(240.0f, -105.0f, 0.0f));
		characterButtonPositionsTemp.Add(new Vector3(0.0f, -260.0f, 0.0f));
		characterButtonPositionsTemp.Add(new Vector3(-240.0f, -105.0f, 0.0f));
		characterButtonPositionsTemp.Add(new Vector3(-240.0f, 105.0f, 0.0f));
		characterButtonPositions.Add(characterButtonPositionsTemp);
		
		characterButtonPositionsTemp = new List<Vector3>();
		characterButtonPositionsTemp.Add(new Vector3(0.0f, 260.0f, 0.0f));
		characterButtonPositionsTemp.Add(new Vector3(240.0f, 140.0f, 0.0f));
		characterButtonPositionsTemp.Add(new Vector3(280.0f, -70.0f, 0.0f));
		characterButtonPositionsTemp.Add(new Vector3(120.0f, -260.0f, 0.0f));
		characterButtonPositionsTemp.Add(new Vector3(-120.0f, -260.0f, 0.0f));
		characterButtonPositionsTemp.Add(new Vector3(-280.0f, -70.0f, 0.0f));
		characterButtonPositionsTemp.Add(new Vector3(-240.0f, 140.0f, 0.0f));
		characterButtonPositions.Add(characterButtonPositionsTemp);


		// Indexed directly by button count, so a level's letter count must be between 3 and 7.
		List<Vector3> nextCharacterButtonPositions = characterButtonPositions[characterButtons.Count];
		
		for (int i = 0; i < characterButtons.Count; i++)
		{
			GameObject characterButton = characterButtons[i];

			characterButton.transform.localPosition = nextCharacterButtonPositions[i];
		}
	}
	
	private void ShowTutorialScene()
	{
		if (!tutorialHand.activeSelf)
		{
			return;
		}
	}
	
	private void InitiateParameters()
	{
		iTween.StopByName("WONN");
		iTween.StopByName("TUTORIAL");
		tutorialState = 0;
		
		// The palette table is built once per scene instance; later rounds reuse it.
		if (colorPalettes.Count == 0)
		{
			colorPalettes.Add(new Vector3(240.0f, 120.0f, 130.0f));
			colorPalettes.Add(new Vector3(145.0f, 195.0f, 115.0f));
			colorPalettes.Add(new Vector3(200.0f, 165.0f, 210.0f));
			colorPalettes.Add(new Vector3(155.0f, 160.0f, 180.0f));
			colorPalettes.Add(new Vector3(123.0f, 134.0f, 206.0f));
			colorPalettes.Add(new Vector3(124.0f, 197.0f, 197.0f));
			colorPalettes.Add(new Vector3(193.0f, 140.0f, 208.0f));
			colorPalettes.Add(new Vector3(153.0f, 141.0f, 161.0f));
		}
		
		// Eight colours in groups of four give an exclusive upper bound of 2, so paletteId is 0 or
		// 1.
		paletteId = UnityEngine.Random.Range(0, colorPalettes.Count / 4);
		
		while (correctAnswerTexts.Count > 0)
		{
			GameObject correctAnswerText = correctAnswerTexts[0];
			correctAnswerTexts.RemoveAt(0);
			Destroy(correctAnswerText);
		}
		correctAnswerTexts.Clear();
		
		characterButtonsInLine.Clear();
		characterButtonsInKey.Clear();
		
		while (characterButtons.Count > 0)
		{
			GameObject characterButton = characterButtons[0];
			characterButtons.RemoveAt(0);
			Destroy(characterButton);
		}
		
		while (characterSlots.Count > 0)
		{
			GameObject characterSlot = characterSlots[0];
			characterSlots.RemoveAt(0);
			Destroy(characterSlot);
		}
		// Letter slots are children of the answer slot groups destroyed below, so clearing this
		// list is enough for them.
		answerSlots.Clear();

		while (answerSlotGroups.Count > 0)
		{
			GameObject answerSlotGroup = answerSlotGroups[0];
			answerSlotGroups.RemoveAt(0);
			Destroy(answerSlotGroup);
		}
		firstSlotIndices.Clear();
		
		// Re-armed so the next level's first UpdateSubLevelState restores saved answers silently.
		firstTimeUpdatedSubLevelState = true;

		if (GlobalState.IsVertical)	// Vertical
		{
			dragableCharacterGroupPerLine = 4;
		}
		else	// Horizontal
		{
			dragableCharacterGroupPerLine = 6;
		}

		// The line is reset to zero points because OnDrag uses an empty line to mean that no chain
		// has started.
		lineRenderer = lineRendererObject.GetComponent<LineRenderer>();
		lineRenderer.positionCount = 0;
		currentAnswerText.GetComponent<Text>().text = string.Empty;
	}

	/// <summary>
	/// Updates the states of booster.
	/// </summary> 
	private void UpdateBoosterStates()
	{
		// Walks the slots round-robin, taking the revealIndex-th letter of each answer in turn,
		// until currentRevealCount slots are counted or no answer has that many letters. For
		// example, with CAT and DOG and a count of 3, it visits C, D and then A.
		int revealIndex = 0;
		bool done = false;
		int counter = 1;
		do
		{
			done = false;
			// Slots already solved or revealed still use up one step of the count, so the count is
			// a position in this order, not a number of new reveals.
			for (int i = 0; i < answerStrings.Count && counter <= currentRevealCount; i++)
			{
				string answerString = answerStrings[i];
				
				int firstSlotIndex = firstSlotIndices[i];
				int lastSlotIndex = firstSlotIndex + answerString.Length - 1;
				
				int index = firstSlotIndex + revealIndex;
				
				if (index > lastSlotIndex)
				{
					continue;
				}
				
				GameObject answerSlotGameObject = answerSlots[index];
				AnswerSlot answerSlot = answerSlotGameObject.GetComponent<AnswerSlot>();

				// At least one answer still had a letter at this depth, so the next depth is worth
				// visiting.
				done = true;

				if (!answerSlot.IsCorrected())
				{
					if (!answerSlot.IsRevealed())
					{
						answerSlot.Reveal();
					}
				}
				
				counter++;
			}
			revealIndex++;
		} while (done && counter <= currentRevealCount);
		
		// Any unsolved answer whose every slot is now revealed is marked solved, its text is shown
		// and its bit is set, just as if it had been typed.
		for (int i = 0; i < answerStrings.Count; i++)
		{
			// Pow(2, i) floored to an int is 2^i, so answer 3 uses mask value 8.
			int answerIndex = Mathf.FloorToInt(Mathf.Pow(2.0f, i));
			if ((currentSubLevel & answerIndex) == answerIndex)
			{
				continue;
			}
			
			string answerString = answerStrings[i];
			
			int firstSlotIndex = firstSlotIndices[i];
			int lastSlotIndex = firstSlotIndex + answerString.Length;
			
			int revealedCount = 0;
			for (int j = firstSlotIndex; j < lastSlotIndex; j++)
			{
				GameObject answerSlotGameObject = answerSlots[j];
				
				if (answerSlotGameObject.GetComponent<AnswerSlot>().IsRevealed())
				{
					revealedCount++;
				}
			}
			
			// IsRevealed is counted for each slot in the answer's range; a full count means the
			// whole word is uncovered.
			if (revealedCount >= answerString.Length)
			{
				for (int j = firstSlotIndex; j < lastSlotIndex; j++)
				{
					GameObject answerSlotGameObject = answerSlots[j];
					answerSlotGameObject.GetComponent<AnswerSlot>().Answered();
				}

				GameObject correctAnswerText = correctAnswerTexts[i];
				correctAnswerText.SetActive(true);
				
				// Setting the bit before CheckWin lets CheckWin save the updated mask when the
				// round is not yet won.
				currentSubLevel = currentSubLevel | answerIndex;
				
				FindObjectOfType<AppDirector>().PlaySfx("correct", 1.0f);
				
				CheckWin();
			}
		}
	}

	public void PressAnswerSlot(AnswerSlot answerSlot, bool needSfx = true)
	{
	}

	public void OnCharacterButtonPressed(CharacterButton incharacterButton)
	{
	}

	public void PressCharacterButton(CharacterButton characterButton)
	{
	}

	private bool CheckAnswer()
	{
		// The displayed text is the built word: dragged or typed letters concatenated in order.
		string currentString = currentAnswerText.GetComponent<Text>().text;

		bool result = false;
		for (int i = 0; i < answerStrings.Count; i++)
		{
			string answerString = answerStrings[i];
			// Exact, case-sensitive comparison; only the first matching answer is used.
			if (answerString == currentString)
			{
				GameObject correctAnswerText = correctAnswerTexts[i];
				correctAnswerText.transform.localScale = new Vector3(1.25f, 1.25f, 1.0f);
				Hashtable args = new Hashtable();
				args.Add("scale", new Vector3(1.0f, 1.0f, 1.0f));
				args.Add("time", 0.6f);
				args.Add("looptype", iTween.LoopType.none);
				args.Add("easeType", iTween.EaseType.easeOutExpo);
				iTween.ScaleTo(correctAnswerText, args);

				// An answer that is already solved still gets the scale pulse, but result stays
				// false, so the "pull-back" sound plays and no progress is saved.
				if (!correctAnswerText.activeSelf)
				{
					correctAnswerText.SetActive(true);

					int firstSlotIndex = firstSlotIndices[i];
					int lastSlotIndex = firstSlotIndex + answerString.Length;
					
                    for (int j = firstSlotIndex; j < lastSlotIndex; j++)
                    {
                        GameObject answerSlotGObject = answerSlots[j];
                        answerSlotGObject.GetComponent<AnswerSlot>().Answered();
                    }
					
					result = true;
					
					int answerIndex = Mathf.FloorToInt(Mathf.Pow(2.0f, i));

					currentSubLevel = currentSubLevel | answerIndex;
				}
				// Stops after the first match whether or not it was new.
				break;
			}
		}
		
		// CheckWin is called only for a newly solved answer. It decides between the final-answer
		// sound and the ordinary one, and saves the mask when the round is not won.
		if (result)
		{
			if (CheckWin())
			{
				FindObjectOfType<AppDirector>().PlaySfx("correct2", 1.0f);
			}
			else
			{
				FindObjectOfType<AppDirector>().PlaySfx("correct", 1.0f);
			}
		}
		else
		{
			FindObjectOfType<AppDirector>().PlaySfx("pull-back", 1.0f);
		}
		
		return result;
	}

	private bool CheckWin()
	{
		// Counts the shown answer texts rather than mask bits, so answers restored or completed by
		// reveals count as well.
		int counter = 0;
		for (int i = 0; i < correctAnswerTexts.Count; i++)
		{
			GameObject correctAnswerText = correctAnswerTexts[i];
			if (correctAnswerText.activeSelf)
			{
				counter++;
			}
		}

		// On a win the mask is not saved here; Player's win call for the mode is made instead.
		if (counter >= answerSlotGroups.Count)
		{
			won = true;
            
			if (currentGameMode == ArcadeGameMode)
			{
				FindObjectOfType<Player>().wonArcade();
			}
			else if (currentGameMode == RandomGameMode)
			{
				if (Analytics.enabled)
				{
					Analytics.CustomEvent("wonRamdomMode", new Dictionary<string, object>
					                      {
						{ "currentLevel", currentLevel },
						{ "currentReveal", currentRevealCount },
						{ "currentBomb", currentBombCount },
						{ "remainingGold", FindObjectOfType<Player>().gold },
						{ "purchasedGold", FindObjectOfType<Player>().purchased }
					});
				}
				FindObjectOfType<Player>().startRandomLevel();
            }

			// Input stays off through the win animation; DoneContinueButtonTween or a sync error
			// turns it back on.
			GlobalState.allowUserInput = false;
			
			PlayWonAnimation();
		}
		else
		{
			// Persists partial progress each time an answer is solved without finishing the round.
			FindObjectOfType<Player>().SaveSubLevel(currentGameMode, currentSubLevel);
		}

		return won;
	}

	public void PlayWonAnimation()
	{
		FindObjectOfType<TopBar>().GoToWonState();

		// Tweens the foreground to white over 1.2 seconds. The completion callback continues the
		// sequence, so the overlay appears only after the tween ends.
		Hashtable args = new Hashtable();
		args.Add("color", Color.white);
		args.Add("time", 1.2f);
		args.Add("looptype", iTween.LoopType.none);
		args.Add("oncomplete", "PlayWonAnimationForReal");
		args.Add("oncompletetarget", gameObject);
		iTween.ColorTo(foreground, args);
	}

	public void PlayWonAnimationForReal()
	{
		// Brings the foreground back to full alpha, reversing the fade from GoToLevel, before the
		// end-of-round elements are shown.
		foreground.GetComponent<Image>().CrossFadeAlpha(1.0f, 0.5f, false);
		
		endGameElement.SetActive(true);
		
		PlayWonAnimationPart2(1.0f);
	}

	private void PlayWonAnimationPart2(float delay)
	{

		// While Player is still syncing, only the sync text is shown and the coroutine re-enters
		// this method with no delay once syncing ends.
		if (FindObjectOfType<Player>().IsSyncing())
		{
			syncText.GetComponent<Text>().CrossFadeAlpha(1.0f, delay, false);
			
			StartCoroutine(WaitForWonArcade(FindObjectOfType<Player>()));
		}
		else
		{
			clearedText.SetActive(true);
			clearedText.transform.localPosition = new Vector3(0.0f, 160.0f, 1.0f);
			clearedText.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);
			
			if (currentGameMode == ArcadeGameMode)
			{
				clearedText.GetComponent<Text>().text = "LEVEL\n\n" + currentLevel + "\n\nCLEARED!";
			} 
			else if (currentGameMode == RandomGameMode)
			{
				clearedText.GetComponent<Text>().text = "RANDOM\n\nLEVEL\n\nCLEARED!";
			}

			clearedText.GetComponent<Text>().CrossFadeAlpha(1.0f, 0.0f, true);

			Hashtable argsTextZoom = new Hashtable();
			argsTextZoom.Add("scale", new Vector3(1.0f, 1.0f, 1.0f));
			argsTextZoom.Add("time", 0.6);
			argsTextZoom.Add("delay", delay);
			argsTextZoom.Add("looptype", iTween.LoopType.none);
			argsTextZoom.Add("easeType", iTween.EaseType.easeOutBack);
			// PlayStars runs when the zoom starts, so the particles appear with the text rather
			// than after it.
			argsTextZoom.Add("onstart", "PlayStars");
			argsTextZoom.Add("onstarttarget", gameObject);
			iTween.ScaleTo(clearedText, argsTextZoom);

			continueButton.SetActive(true);
			
			syncText.GetComponent<Text>().CrossFadeAlpha(0.0f, 0.0f, false);

			continueButton.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);
			
			argsTextZoom = new Hashtable();
			argsTextZoom.Add("scale", new Vector3(1.0f, 1.0f, 1.0f));
			argsTextZoom.Add("time", 0.6);
			// The continue button zooms in 0.2 seconds after the text; input is re-enabled only
			// when its zoom completes.
			argsTextZoom.Add("delay", delay + 0.2f);
			argsTextZoom.Add("looptype", iTween.LoopType.none);
			argsTextZoom.Add("easeType", iTween.EaseType.easeOutBack);
			argsTextZoom.Add("oncomplete", "DoneContinueButtonTween");
			argsTextZoom.Add("oncompletetarget", gameObject);
			iTween.ScaleTo(continueButton, argsTextZoom);
		}
	}
	
	IEnumerator WaitForWonArcade(Player player)
	{
		// Polls once per second, the same pattern as WaitForUseBooster.
		while (player.IsSyncing())
		{
			yield return new WaitForSeconds(1.0f);
		}
		
		// On failure the player can still press continue, but the cleared text and its animation
		// are not shown.
		if (player.GotSyncError())
		{
			syncText.GetComponent<Text>().text = "Connection Lost";
			continueButton.SetActive(true);
			GlobalState.allowUserInput = true;
		}
		else
		{
			PlayWonAnimationPart2(0.0f);
		}
	}

	private void DoneContinueButtonTween()
	{
		// Final step of the win sequence; from here the continue button and the space key can
		// start the next level.
		GlobalState.allowUserInput = true;
	}
	
	private void PlayStars()
	{
		GameObject starPrefab = Instantiate(Resources.Load("Prefabs/StarsYellow")) as GameObject;
		// Uses the cleared text's world position at z = -3; the particle size is scaled by the
		// screen ratio.
		starPrefab.transform.position = new Vector3(clearedText.transform.position.x, clearedText.transform.position.y, -3.0f);
		starPrefab.GetComponent<ParticleSystem>().startSize = 1.6f * GlobalState.MinRatio;
		starPrefab.GetComponent<ParticleSystem>().loop = false;
		starPrefab.AddComponent<ParticleSystemAutoDestroy>();

		FindObjectOfType<AppDirector>().PlaySfx("victory", 0.25f);
	}

	private void UpdateSubLevelState()
	{
		for (int i = 0; i < answerStrings.Count; i++)
		{
			// For each answer whose bit is set but whose text is still hidden, shows the text and
			// marks its slots solved; answers already shown are skipped.
			int answerIndex = Mathf.FloorToInt(Mathf.Pow(2.0f, i));
			if ((currentSubLevel & answerIndex) == answerIndex)
			{
				string answerString = answerStrings[i];

				GameObject correctAnswerText = correctAnswerTexts[i];
				if (correctAnswerText.activeSelf)
				{
					continue;
				}
				
				correctAnswerText.SetActive(true);
				
				int firstSlotIndex = firstSlotIndices[i];
				int lastSlotIndex = firstSlotIndex + answerString.Length;
				
                for (int j = firstSlotIndex; j < lastSlotIndex; j++)
                {
                    GameObject answerSlotGObject = answerSlots[j];
                    answerSlotGObject.GetComponent<AnswerSlot>().Answered();
                }

				// Skipped during the first call after a level is built, so restoring saved answers
				// neither plays sounds nor triggers CheckWin.
				if (!firstTimeUpdatedSubLevelState)
				{
					FindObjectOfType<AppDirector>().PlaySfx("correct", 1.0f);
					CheckWin();
				}
			}
		}
		
		// Cleared after the loop, so only calls after level setup, such as after a bought answer,
		// announce new answers.
		firstTimeUpdatedSubLevelState = false;
	}

	private void Update()
	{
		Player player = FindObjectOfType<Player>();
		// Button visibility is recomputed every frame from Player's rate mode, so a change made
		// elsewhere shows up on the next frame.
		rateButton.SetActive(player.rateMode != RateTypeAlready);
		likeButton.SetActive(false);

		timeLeft -= Time.deltaTime;

		// Every 6 seconds the top bar's booster buttons are bumped, and so is the reveal button if
		// visible (scaled to 1.25, then eased back to 1).
		if (timeLeft < 0.0f)
		{
			FindObjectOfType<TopBar>().BumpBoosterButtons();

			if (revealButton.activeSelf)
			{
				revealButton.transform.localScale = new Vector3(1.25f, 1.25f, 1.0f);
				Hashtable args = new Hashtable();
				args.Add("scale", new Vector3(1.0f, 1.0f, 1.0f));
				args.Add("time", 0.6f);
				args.Add("looptype", iTween.LoopType.none);
				args.Add("easeType", iTween.EaseType.easeOutExpo);
				iTween.ScaleTo(revealButton, args);
			}
			timeLeft = 6.0f;
		}

		// The tutorial idle countdown runs only while no hand move is in progress.
		if (tutorialState == 0)
		{
			counterForTutorial -= Time.deltaTime;
			if (counterForTutorial < 0.0f)
			{
				UpdateTutorialStates();
			}
		}

		// The free-coins button is updated only when the player has an id of at least 1 or the
		// database mode is "mobile".
		if (player.playerId >= 1 || player.dbMode == MobileDbMode)
		{
			DateTime epochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			// Current time in milliseconds since the Unix epoch, the same unit as
			// freeGoldRegenCounter.
			long nowTime = (DateTime.UtcNow.Ticks - epochStart.Ticks) / TimeSpan.TicksPerMillisecond;
			long freeGoldTimeLeft = player.freeGoldRegenCounter - nowTime;
			// Once the regen time has passed, the button offers a rewarded ad when one is ready,
			// or says none is available.
			if (freeGoldTimeLeft < 0)
			{
				if (AdsHelper.GetSingleton().IsThereAnyRewardedAdsReady())
				{
					freeCoinsButton.GetComponentInChildren<Text>().text = "Ads -> " + RewardCoinsPerWatchedAds + " Coins";
				}
				else
				{
					freeCoinsButton.GetComponentInChildren<Text>().text = "No Ads available";
				}
				if (freeCoinsButton.GetComponentInChildren<Text>().fontSize != FreeCoinsButtonTextSizeActive)
				{
					freeCoinsButton.GetComponentInChildren<Text>().fontSize = FreeCoinsButtonTextSizeActive;
				}
			}
			else
			{
				if (freeCoinsButton.GetComponentInChildren<Text>().fontSize != FreeCoinsButtonTextSizeDeactive)
				{
					freeCoinsButton.GetComponentInChildren<Text>().fontSize = FreeCoinsButtonTextSizeDeactive;
				}

				// Converts milliseconds to whole seconds and splits them. For example, 3,725,000
				// ms gives 3725 s, shown as "01:02:05".
				freeGoldTimeLeft = freeGoldTimeLeft / 1000;
				long h = (freeGoldTimeLeft/ 3600);
				long m = ((freeGoldTimeLeft - (h * 3600)) / 60);
				long s = freeGoldTimeLeft - (h * 3600) - (m * 60);
				
				string textH = string.Empty;
				if (h < 10)
				{
					textH = "0" + h;
				}
				else
				{
					textH = string.Empty + h;
				}
				
				string textM = string.Empty;
				if (m < 10)
				{
					textM = "0" + m;
				}
				else
				{
					textM = string.Empty + m;
				}
				
				string textS = string.Empty;
				if (s < 10)
				{
					textS = "0" + s;
				}
				else
				{
					textS = string.Empty + s;
				}
				
				freeCoinsButton.GetComponentInChildren<Text>().text = textH + ":" + textM + ":" + textS;
			}
		}
	}

	public override void UpdateSize()
	{
		// MinRatio scales the buttons uniformly; WidthRatio and HeightRatio set offsets measured
		// from the screen edges.
		float ratio = GlobalState.MinRatio;
		float widthRatio = GlobalState.WidthRatio;
		float heightRatio = GlobalState.HeightRatio;

		Vector3 vector = new Vector3(ratio, ratio, 1.0f);
		
		background.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
		foreground.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);

		freeCoinsButton.transform.localScale = vector;
		likeButton.transform.localScale = vector;
		rateButton.transform.localScale = vector;
		tutorialHand.transform.localScale = vector * 0.6f;

		// The free-coins button sits in the top right and the like/rate buttons sit mirrored in
		// the top left; rate and like share one position.
		freeCoinsButton.transform.localPosition = new Vector3(Screen.width * 0.5f - RateAreaX * widthRatio,
		                                                      Screen.height * 0.5f - ButtonFreeYOffset * heightRatio, 0.0f);
		
		likeButton.transform.localPosition = new Vector3(-Screen.width * 0.5f + RateAreaX * widthRatio,
		                                                 Screen.height * 0.5f - ButtonFreeYOffset * heightRatio, 0.0f);
		rateButton.transform.localPosition = likeButton.transform.localPosition;

		// Two layouts are used: vertical places the answer board above the buttons with the tray
		// along the bottom, and horizontal places the board left and the tray on the right.
		if (GlobalState.IsVertical)	// Vertical
		{
			// row 2
			characterButtonArea.transform.localPosition = new Vector3(0.0f, -64.0f, 0.0f);
			// The button area keeps unit scale in vertical mode, so the tray scale used by the
			// OnDrag hit test also applies here.
			characterButtonArea.transform.localScale = Vector3.one;

			// row 3
			characterTray.transform.localScale = vector;
			characterTray.transform.localPosition = new Vector3(0.0f * widthRatio, -Screen.height * 0.5f + characterTray.GetComponent<RectTransform>().sizeDelta.y * characterTray.transform.localScale.y * 0.5f, 0.0f);

			// answer board
			float answerBoardScale = 1.0f;
			float miniScaleByWidth = 1.0f;
			float miniScaleByHeight = 1.0f;
			// The board shrinks only if it overflows 1120 × 960 units, and the smaller factor
			// wins. For example, a 1400-wide board gets 0.8.
			if (totalAnswerSlotWidth >= 1120.0f)
			{
				miniScaleByWidth = 1120.0f / totalAnswerSlotWidth;
			}
			if (totalAnswerSlotHeight >= 960.0f)
			{
				miniScaleByHeight = 960.0f / totalAnswerSlotHeight;
			}

			answerBoardScale = Mathf.Min(miniScaleByWidth, miniScaleByHeight);
			
			answerBoard.transform.localScale = vector * answerBoardScale;
			// Shifts left by half the scaled width so the board is centred, and puts its top edge
			// at a fixed fraction of screen height plus half its scaled height.
			answerBoard.transform.localPosition = new Vector3(-totalAnswerSlotWidth * 0.5f * answerBoard.transform.localScale.x, 0.14221014f * Screen.height + totalAnswerSlotHeight * 0.5f * answerBoard.transform.localScale.y, 0.0f);
			
			// cleared
			endGameElement.transform.localScale = vector;
			
			clearedText.transform.localPosition = new Vector3(0.0f, 160.0f, 0.0f);
		}
		else // Horizontal
		{
			Vector3 textScale = new Vector3(heightRatio * 0.73f, heightRatio * 0.73f, 1.0f);

			characterButtonArea.transform.localPosition = Vector3.zero;

			currentAnswerText.transform.localScale = Vector3.one * 0.81f;
			currentAnswerText.transform.localPosition = new Vector3(0.0f, 414.0f, 0.0f);
			
			characterTray.transform.localScale = vector;
			// In horizontal mode the tray is sized to 35% of screen width and 75% of screen
			// height, divided by its scale so the scaled size matches those fractions.
			characterTray.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width * 0.35f / characterTray.transform.localScale.x, Screen.height * 0.75f / characterTray.transform.localScale.y);
			characterTray.transform.localPosition = new Vector3(Screen.width * 0.5f - characterTray.GetComponent<RectTransform>().sizeDelta.x * characterTray.transform.localScale.x * 0.5f, -Screen.height * 0.5f + characterTray.GetComponent<RectTransform>().sizeDelta.y * characterTray.transform.localScale.y * 0.5f, 0.0f);

			revealButton.transform.localPosition = new Vector3(-300.0f, -380.0f, 0.0f);
			shuffleButton.transform.localPosition = new Vector3(300.0f, -340.0f, 0.0f);
			shareButton.transform.localPosition = new Vector3(300.0f, -420.0f, 0.0f);
			
			// answer board
			
			float answerBoardScale = 1.0f;
			float miniScaleByWidth = 1.0f;
			float miniScaleByHeight = 1.0f;
			// Same fit rule as vertical mode, with a 1420 × 930 limit.
			if (totalAnswerSlotWidth >= 1420.0f)
			{
				miniScaleByWidth = 1420.0f / totalAnswerSlotWidth;
			}
			if (totalAnswerSlotHeight >= 930.0f)
			{
				miniScaleByHeight = 930.0f / totalAnswerSlotHeight;
			}
			
			answerBoardScale = Mathf.Min(miniScaleByWidth, miniScaleByHeight);

			answerBoard.transform.localScale = vector * answerBoardScale;
			answerBoard.transform.localPosition = new Vector3(-Screen.width * 0.175f - totalAnswerSlotWidth * 0.5f * answerBoard.transform.localScale.x, -Screen.height * 0.1025f + totalAnswerSlotHeight * 0.5f * answerBoard.transform.localScale.y, 0.0f);

			// cleared
			endGameElement.transform.localScale = textScale;
			clearedText.transform.localPosition = new Vector3(0.0f, 80.0f, 0.0f);
		}

		UpdateDragableCharacterGroupPositions();
		
		if (currentGameMode == ArcadeGameMode && currentLevel == FirstTutorialLevel)
		{
			ShowTutorialScene();
		}
	}

	private void UpdateDragableCharacterGroupPositions()
	{

	}
	
	public void OnRevealButtonPressed()
	{
		if (won || !GlobalState.allowUserInput)
		{
			return;
		}
		
		FindObjectOfType<AppDirector>().PlaySfx("place", 1.0f);
		
		Player player = FindObjectOfType<Player>();
		// The reveal count is raised first (see NewRevealCount) and saved through Player, and the
		// coroutine then reads it back once syncing is done.
		if (player.CanUseBooster(UseBoosterRevealType))
		{
			player.SaveRevealCount(NewRevealCount(), currentGameMode);
			
			StartCoroutine(WaitForUseBooster(player, UseBoosterRevealType));
		}
		else
		{
			FindObjectOfType<AppDirector>().OpenCoinDialog();
		}
	}

	private int NewRevealCount()
	{
		// Walks the slots in the same round-robin order as UpdateBoosterStates and stops at the
		// first slot that is neither solved nor revealed. Its position becomes the new count. For
		// example, with CAT and DOG where C and D are revealed, A is at position 3.
		int revealIndex = 0;
		bool done = false;
		bool done2 = false;
		int counter = 1;
		do
		{
			done = false;
			for (int i = 0; i < answerStrings.Count; i++)
			{
				string answerString = answerStrings[i];
				
				int firstSlotIndex = firstSlotIndices[i];
				int lastSlotIndex = firstSlotIndex + answerString.Length - 1;
				
				int index = firstSlotIndex + revealIndex;
				
				if (index > lastSlotIndex)
				{
					continue;
				}
				
				GameObject answerSlotGameObject = answerSlots[index];
				AnswerSlot answerSlot = answerSlotGameObject.GetComponent<AnswerSlot>();

				done = true;

				// Solved or already revealed slots are counted and passed over, so the returned
				// position lines up with UpdateBoosterStates' counter.
				if (!answerSlot.IsCorrected())
				{
					if (!answerSlot.IsRevealed())
					{
						done2 = true;
						break;
					}
				}
				// When the break above is taken, this increment is skipped, so counter holds the
				// position of the found slot.
				counter++;
			}
			revealIndex++;
		} while (done && !done2);
		// If every slot is already solved or revealed, the count stays as it was.
		if (done2)
		{
			currentRevealCount = counter;
		}
		return currentRevealCount;
	}
	
	public void OnFreeCoinsButtonPressed()
	{
		if (won || !GlobalState.allowUserInput)
		{
			return;
		}

		FindObjectOfType<AppDirector>().PlaySfx("place", 1.0f);

		// The button text doubles as the state: an ad is offered only when Update has shown the ad
		// offer and a rewarded ad is ready.
		if (freeCoinsButton.GetComponentInChildren<Text>().text == "Ads -> " + RewardCoinsPerWatchedAds + " Coins" && AdsHelper.GetSingleton().IsThereAnyRewardedAdsReady())
		{
			watchRewardAdsCount++;
			if (Analytics.enabled)
			{
				Analytics.CustomEvent("watchRewardedVideo", new Dictionary<string, object>
				                      {
					{ "currentLevel", currentLevel },
					{ "currentReveal", currentRevealCount },
					{ "currentBomb", currentBombCount },
					{ "watchRewardAdsCount", watchRewardAdsCount },
					{ "remainingGold", FindObjectOfType<Player>().gold },
					{ "purchasedGold", FindObjectOfType<Player>().purchased }
				});
			}
			
			FindObjectOfType<AppDirector>().PlaySfx("place", 1.0f);
			// WatchedAdsForFreeCoins is passed as the callback, so the coin claim goes through
			// AdsHelper rather than happening here.
			AdsHelper.GetSingleton().ShowRewardedAds(WatchedAdsForFreeCoins);
		}
		else
		{
			FindObjectOfType<AppDirector>().PlaySfx("pull-back", 1.0f);	
		}
	}
	
	private void WatchedAdsForFreeCoins()
	{
		FindObjectOfType<AppDirector>().ClaimFreeCoins();
	}

	private void UpdateSubLevel()
	{
		int temp = currentSubLevel;
		CheckAnswer();
		
		if (temp != currentSubLevel)
		{
			if (!won)
			{
				FindObjectOfType<Player>().SaveSubLevel(currentGameMode, currentSubLevel);
			}
		}
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		// Processing the first drag event as a move lets the starting touch select a button and
		// begin the line.
		OnDrag(eventData);
	}
	
	public void OnDrag(PointerEventData eventData)
	{
		if (!GlobalState.allowUserInput || won)
		{
			return;
		}

		// A drag replaces any typed word.
		characterButtonsInKey.Clear();
		
		// Pointer position in screen pixels, shifted so that (0, 0) is the screen centre, matching
		// the local positions used for the hit test.
		Vector3 position = new Vector3(-Screen.width * 0.5f + eventData.position.x, -Screen.height * 0.5f + eventData.position.y, 0.0f);
		
		GameObject characterButton = null;
		for (int i = 0; i < characterButtons.Count; i++)
		{
			GameObject charButton = characterButtons[i];
			CharacterButton charButtonScript = charButton.GetComponent<CharacterButton>();
			// Button centre brought into this object's local space, so it can be compared with the
			// centred pointer position.
			Vector3 localPosition = gameObject.transform.InverseTransformPoint(charButton.transform.TransformPoint(Vector3.zero));
			Rect buttonRect = charButtonScript.GetComponent<RectTransform>().rect;

			// Hit box scale: 1.1 while no line exists; after that, 0.8 for 6 or more buttons, 1.0
			// for 5 and 1.1 for fewer.
			float hitScale = 1.1f;
			if (lineRenderer.positionCount == 0)
			{
				hitScale = 1.1f;
			}
			else if (characterButtons.Count >= 6)
			{
				hitScale = 0.8f;
			}
			else if (characterButtons.Count >= 5)
			{
				hitScale = 1.0f;
			}
			
			Rect rectangle = new Rect(localPosition.x, localPosition.y, buttonRect.width * characterTray.transform.localScale.x * hitScale, buttonRect.height * characterTray.transform.localScale.y * hitScale);
			// The rectangle is moved by half its size so it is centred on the button rather than
			// starting at its corner.
			rectangle = new Rect(rectangle.x - rectangle.width * 0.5f, rectangle.y - rectangle.height * 0.5f, rectangle.width, rectangle.height);
			
			if (rectangle.Contains(position))
			{
				characterButton = charButton;
				break;
			}
		}
		
		// With no line yet, a hit starts a two-point line: the button centre and a point that
		// follows the pointer. A miss leaves everything unchanged.
		if (lineRenderer.positionCount == 0)
		{
			if (characterButton != null)
			{
				lineRenderer.positionCount = 2;
				
				Vector3 buttonPosition = gameObject.transform.InverseTransformVector(characterButton.transform.TransformPoint(Vector3.zero));

				lineRenderer.SetPosition(0, new Vector3(buttonPosition.x, buttonPosition.y, 0.0f));
				lineRenderer.SetPosition(1, position);

				characterButtonsInLine.Add(characterButton);

				FindObjectOfType<AppDirector>().PlaySfx("include", 1.0f);
			}
		}
		else
		{
			if (characterButton != null)
			{
				if (characterButtonsInLine.Contains(characterButton))
				{
					// Moving back onto the second-to-last button drops the last button and its
					// line point, which lets the player undo one step. Other repeated buttons are
					// ignored, so no button appears twice.
					if (characterButtonsInLine.IndexOf(characterButton) == characterButtonsInLine.Count - 2)
					{
						lineRenderer.positionCount = lineRenderer.positionCount - 1;
						characterButtonsInLine.RemoveAt(characterButtonsInLine.Count - 1);

						FindObjectOfType<AppDirector>().PlaySfx("exclude", 1.0f);
					}			
				}
				else
				{
					// A new button adds a point: the old trailing point becomes this button's
					// centre, and the new last point follows the pointer.
					lineRenderer.positionCount = lineRenderer.positionCount + 1;
					
					Vector3 buttonPosition = gameObject.transform.InverseTransformVector(characterButton.transform.TransformPoint(Vector3.zero));
					
					lineRenderer.SetPosition(lineRenderer.positionCount - 2, new Vector3(buttonPosition.x, buttonPosition.y, 0.0f));
					
					characterButtonsInLine.Add(characterButton);

					FindObjectOfType<AppDirector>().PlaySfx("include", 1.0f);
				}
			}
			// The last point always tracks the pointer, even when no button is under it.
			lineRenderer.SetPosition(lineRenderer.positionCount - 1, position);

			UpdateTutorialStates();
		}

		string concatCharacters = string.Empty;
		for (int i = 0; i < characterButtonsInLine.Count; i++)
		{
			GameObject charButton = characterButtonsInLine[i];
			CharacterButton charButtonScript = charButton.GetComponent<CharacterButton>();
			concatCharacters += charButtonScript.character;
		}

		currentAnswerText.GetComponent<Text>().text = concatCharacters;
	}
	
	public void OnEndDrag(PointerEventData eventData)
	{
		if (!GlobalState.allowUserInput || won)
		{
			return;
		}

		// The word is checked only if a line was started; a drag that touched no button submits
		// nothing.
		if (lineRenderer.positionCount > 0)
		{
			CheckAnswer();
		}
		
		// Both selections, the line and the displayed word are reset whether or not the word was
		// right, so the next drag starts fresh.
		characterButtonsInLine.Clear();
		characterButtonsInKey.Clear();
		lineRenderer.positionCount = 0;
		
		currentAnswerText.GetComponent<Text>().text = string.Empty;
		
		UpdateTutorialStates();
	}
}
