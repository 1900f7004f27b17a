// The engine's part, as Unity would play it: builds the scene and the prefabs (what the scene file would hold)
// with the stand-in, runs frames, hands over a line of the player's input and prints the screen as text.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Text;

public static class GameHost
{
	/// <summary>
	/// One simulated frame lasts a thirtieth of a second, so 30 frames advance Time.time by one
	/// second.
	/// </summary>
	private const float FrameTime = 1.0f / 30.0f;

	/// <summary>
	/// After each input line, 120 frames run, which is four simulated seconds. Coroutine waits
	/// shorter than that finish before the screen is printed.
	/// </summary>
	private const int FramesPerLine = 120;

	/// <summary>
	/// The scene, director and top bar that Load builds. Play and Show read them, so Load must run
	/// first.
	/// </summary>
	public static GamePlayScene scene;

	public static AppDirector appDirector;

	public static TopBar topBar;

	/// <summary>
	/// Prints the screen once after loading, then plays each line from standard input and prints
	/// again. This stops when input ends or the game quits; after a quit nothing more is printed.
	/// </summary>
	public static void Main(string[] args)
	{
		// The optional first argument is width and height joined by a lowercase x, as in 750x1334.
		// Without it the default portrait size is used.
		string[] size = (args.Length > 0 ? args[0] : "1242x2208").Split('x');
		Screen.SetResolution(int.Parse(size[0]), int.Parse(size[1]), true);
		Load();
		Console.Write(Show());
		string line;
		while (!Engine.quit && (line = Console.ReadLine()) != null)
		{
			Play(line);
			Console.Write(Engine.quit ? string.Empty : Show());
		}
	}

	public static void Load()
	{
		// LoadScene empties the engine's object, prefab and coroutine lists and drops cached
		// PlayerPrefs. Everything made below is therefore the whole scene, and saved data is read
		// again.
		Engine.LoadScene();
		Application.identifier = "com.wordgame.puzzle";

		GameObject root = new GameObject("GamePlayScene");
		scene = root.AddComponent<GamePlayScene>();
		scene.background = Child("Background", root);
		scene.background.AddComponent<Image>();
		scene.foreground = Child("Foreground", root);
		scene.foreground.AddComponent<Image>();
		scene.answerBoard = Child("AnswerBoard", root);
		scene.characterTray = Child("CharacterTray", root);
		((RectTransform)scene.characterTray.transform).sizeDelta = new Vector2(1242.0f, 800.0f);
		scene.characterTray.transform.localPosition = new Vector3(0.0f, -704.0f, 0.0f);
		scene.characterButtonArea = Child("CharacterButtonArea", scene.characterTray);
		scene.characterButtonArea.transform.localPosition = new Vector3(0.0f, -64.0f, 0.0f);
		// A true third argument gives the child a Text component, which Show and the game read.
		scene.currentAnswerText = Child("CurrentAnswerText", root, true);
		scene.syncText = Child("SyncText", root, true);
		scene.endGameElement = Child("EndGameElement", root);
		scene.clearedText = Child("ClearedText", scene.endGameElement, true);
		scene.continueButton = Child("ContinueButton", scene.endGameElement);
		scene.shareButton = Child("ShareButton", root);
		scene.shuffleButton = Child("ShuffleButton", root);
		scene.revealButton = Child("RevealButton", root);
		scene.rateButton = Child("RateButton", root);
		scene.likeButton = Child("LikeButton", root);
		scene.freeCoinsButton = Child("FreeCoinsButton", root);
		Child("Text", scene.freeCoinsButton, true);
		scene.tutorialHand = Child("TutorialHand", root);
		scene.lineRendererObject = Child("LineRenderer", root);
		scene.lineRendererObject.AddComponent<LineRenderer>();

		GameObject director = new GameObject("AppDirector");
		appDirector = director.AddComponent<AppDirector>();
		director.AddComponent<AudioSource>();
		appDirector.coinDialog = Child("CoinDialog", director);
		appDirector.rateDialog = Child("RateDialog", director);
		// Both dialogs start hidden; Show mentions each only while it is active.
		appDirector.coinDialog.SetActive(false);
		appDirector.rateDialog.SetActive(false);
		appDirector.loadingScene = Child("LoadingScene", director);
		new GameObject("Player").AddComponent<Player>();
		GameObject bar = new GameObject("TopBar");
		topBar = bar.AddComponent<TopBar>();
		topBar.levelText = Child("LevelText", bar, true);
		topBar.goldText = Child("GoldText", bar, true);
		topBar.boosterButtons = Child("BoosterButtons", bar);

		// Prefab templates get no parent. RegisterPrefab takes each out of the scene list, so its
		// behaviours get no Awake, Start or Update and FindObjectsOfType skips it, while
		// Resources.Load returns it by path.
		GameObject characterButton = Child("CharacterButton", null);
		((RectTransform)characterButton.transform).sizeDelta = new Vector2(150.0f, 150.0f);
		characterButton.AddComponent<Image>();
		characterButton.AddComponent<CharacterButton>();
		Child("Text", characterButton, true);
		Engine.RegisterPrefab("Prefabs/CharacterButton", characterButton);
		GameObject answerSlot = Child("AnswerSlot", null);
		answerSlot.AddComponent<Image>();
		answerSlot.AddComponent<AnswerSlot>();
		Child("Text", answerSlot, true);
		Engine.RegisterPrefab("Prefabs/AnswerSlot", answerSlot);
		// Carries a UrlButton, which the /define command looks for under the answer board.
		GameObject correctAnswerText = Child("CorrectAnswerText", null, true);
		((RectTransform)correctAnswerText.transform).sizeDelta = new Vector2(400.0f, 100.0f);
		correctAnswerText.AddComponent<UrlButton>();
		Engine.RegisterPrefab("Prefabs/CorrectAnswerText", correctAnswerText);
		GameObject stars = Child("StarsYellow", null);
		stars.AddComponent<ParticleSystem>();
		Engine.RegisterPrefab("Prefabs/StarsYellow", stars);

		// A quarter of FramesPerLine is 30 frames, one simulated second. The first frame calls
		// every Awake before any Start, so Player has loaded its saved state before
		// AppDirector.Start enters a game.
		RunFrames(FramesPerLine / 4);
	}

	private static GameObject Child(string name, GameObject parent, bool withText = false)
	{
		GameObject child = new GameObject(name);
		if (parent != null)
		{
			// With worldPositionStays false the child keeps its local position, still zero,
			// instead of being moved to keep its world position.
			child.transform.SetParent(parent.transform, false);
		}
		if (withText)
		{
			child.AddComponent<Text>();
		}
		return child;
	}

	public static void RunFrames(int frames)
	{
		// Stops early once the game has quit, so no frame runs after Application.Quit.
		for (int i = 0; i < frames && !Engine.quit; i++)
		{
			Engine.RunFrame(FrameTime);
		}
	}

	public static void Play(string line)
	{
		// The first word is the command, and the second, upper-cased, is its argument; it is empty
		// when there is none. Words after the second are ignored.
		string[] words = line.Split(' ');
		string argument = words.Length > 1 ? words[1].ToUpper() : string.Empty;
		switch (words[0])
		{
			case "/swipe":
				Swipe(argument);
				break;
			case "/back":
				// Escape is only set here. The next frame's AppDirector.Update sees it and quits
				// if the scene allows, and RunFrame then clears it.
				Engine.SetInput(string.Empty, KeyCode.Escape);
				break;
			case "/screen":
				// The argument was upper-cased, so the separator is a capital X: 750x1334 becomes
				// 750X1334, then 750 and 1334.
				string[] size = argument.Split('X');
				Screen.SetResolution(int.Parse(size[0]), int.Parse(size[1]), true);
				break;
			case "/continue":
				scene.OnContinueButtonPressed();
				break;
			case "/shuffle":
				scene.OnShuffleButtonPressed();
				break;
			case "/reveal":
				scene.OnRevealButtonPressed();
				break;
			case "/rate":
				scene.OnRateButtonPressed();
				break;
			case "/like":
				scene.OnLikeButtonPressed();
				break;
			case "/share":
				scene.OnShareButtonPressed();
				break;
			case "/free":
				scene.OnFreeCoinsButtonPressed();
				break;
			case "/booster":
				scene.ConfirmUsingBooster(int.Parse(argument));
				break;
			case "/arcade":
				scene.EnterGame(1);
				break;
			case "/random":
				scene.EnterGame(2);
				break;
			case "/close":
				appDirector.CloseDialog();
				break;
			case "/define":
				// Finds an active definition text under the answer board whose text equals the
				// upper-cased word, and clicks it. With no match nothing happens.
				GameObject found = scene.answerBoard.GetComponentsInChildren<UrlButton>().Select(button => button.gameObject).FirstOrDefault(text => text.activeSelf && text.GetComponent<Text>().text == argument);
				if (found != null)
				{
					found.GetComponent<UrlButton>().OnPointerClick(new PointerEventData());
				}
				break;
			default:
				// Any other line is typed. One frame lets AppDirector.Update feed each character
				// to the scene, and the typed word is printed. The newline set afterwards is
				// handled as the return key in the first frame of RunFrames below, because
				// RunFrame clears input only at the end of a frame.
				Engine.SetInput(line);
				Engine.RunFrame(FrameTime);
				Console.WriteLine("[typed] " + scene.currentAnswerText.GetComponent<Text>().text);
				Engine.SetInput("\n");
				break;
		}
		// Every command, typed or not, is followed by FramesPerLine frames before the screen is
		// shown.
		RunFrames(FramesPerLine);
	}

	// Drags a finger from letter to letter, centre to centre: to a button of that letter not yet on the line, else one on it.
	private static void Swipe(string letters)
	{
		LineRenderer line = scene.lineRendererObject.GetComponent<LineRenderer>();
		CharacterButton[] buttons = scene.characterButtonArea.GetComponentsInChildren<CharacterButton>();
		for (int i = 0; i < letters.Length; i++)
		{
			// All buttons showing this letter; a letter with none is skipped below.
			CharacterButton[] matching = buttons.Where(button => button.character == letters[i].ToString()).ToArray();
			CharacterButton target = matching.FirstOrDefault(button => !ButtonsOnLine(line, buttons).Contains(button));
			// When every matching button is already on the line, the first of them is taken, so
			// the drag returns to a used letter.
			target = target != null ? target : matching.FirstOrDefault();
			if (target == null)
			{
				continue;
			}
			PointerEventData eventData = new PointerEventData();
			// Half the screen size is added to the button's world position: a button at (0, -704)
			// on a 1242x2208 screen is pressed at (621, 400).
			eventData.position = new Vector2(target.transform.position.x + Screen.width * 0.5f, target.transform.position.y + Screen.height * 0.5f);
			// An empty line means no drag is under way, so the first matched letter begins one and
			// later letters extend it.
			if (line.positionCount == 0)
			{
				scene.OnBeginDrag(eventData);
			}
			else
			{
				scene.OnDrag(eventData);
			}
			string points = string.Concat(ButtonsOnLine(line, buttons).Select(button => button.character));
			Console.WriteLine("[swipe] line " + points + " word " + scene.currentAnswerText.GetComponent<Text>().text);
		}
		// The drag is always ended, even when no letter matched and it never began.
		scene.OnEndDrag(new PointerEventData());
	}

	// The line's points but the last (the finger) are the centres of the buttons on it, in order.
	private static CharacterButton[] ButtonsOnLine(LineRenderer line, CharacterButton[] buttons)
	{
		// With zero or one point the range is empty. A point matches a button whose centre lies
		// within half a unit on both axes, and First throws if a point matches none.
		return Enumerable.Range(0, Math.Max(0, line.positionCount - 1)).Select(i => line.GetPosition(i)).Select(point => buttons.First(button => Math.Abs(button.transform.position.x - point.x) < 0.5f && Math.Abs(button.transform.position.y - point.y) < 0.5f)).ToArray();
	}

	public static string Show()
	{
		StringBuilder screen = new StringBuilder();
		// The header shows the level text, the coins text and the current screen size.
		screen.AppendLine("==== " + topBar.levelText.GetComponent<Text>().text + "    coins " + topBar.goldText.GetComponent<Text>().text + "    screen " + Screen.width + "x" + Screen.height);
		screen.AppendLine("letters: " + string.Join("  ", scene.characterButtonArea.GetComponentsInChildren<CharacterButton>().Select(button => button.character + Place(button.gameObject))));
		for (int i = 0; i < scene.answerBoard.transform.childCount; i++)
		{
			GameObject row = scene.answerBoard.transform.GetChild(i).gameObject;
			// The first child of each row is read as the row's word text, printed after the slots
			// only while active.
			GameObject word = row.transform.GetChild(0).gameObject;
			// PadLeft(1, '_') turns an empty slot into an underscore and leaves a filled one as
			// its letter.
			string slots = string.Join(" ", row.GetComponentsInChildren<AnswerSlot>().Select(slot => slot.gameObject.GetComponentInChildren<Text>().text.PadLeft(1, '_')));
			screen.AppendLine("row: " + slots + (word.activeSelf ? "   " + word.GetComponent<Text>().text : string.Empty) + Place(row));
		}
		screen.AppendLine("word: " + scene.currentAnswerText.GetComponent<Text>().text);
		if (scene.endGameElement.activeSelf)
		{
			// Blank lines in the cleared text become one space so the message fits on one line.
			screen.AppendLine(scene.clearedText.GetComponent<Text>().text.Replace("\n\n", " ") + (scene.continueButton.activeSelf ? "    [continue]" : string.Empty));
		}
		screen.AppendLine("free coins: " + scene.freeCoinsButton.GetComponentInChildren<Text>().text + (scene.rateButton.activeSelf ? "    [rate]" : string.Empty));
		screen.Append(scene.tutorialHand.activeSelf ? "tutorial hand" + Place(scene.tutorialHand) + "\n" : string.Empty);
		screen.Append(appDirector.coinDialog.activeSelf ? "dialog: not enough coins\n" : string.Empty);
		screen.Append(appDirector.rateDialog.activeSelf ? "dialog: rate the game?\n" : string.Empty);
		return screen.ToString();
	}

	private static string Place(GameObject gameObject)
	{
		// World position rounded to whole units, as (x,y).
		return "(" + Math.Round(gameObject.transform.position.x) + "," + Math.Round(gameObject.transform.position.y) + ")";
	}
}
