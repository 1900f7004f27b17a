/*
 * Tests that drive the game end to end, one per behaviour and then the rules those behaviours rest
 * on. Each test calls NewGame to reset the saved preferences and load a fresh scene, then passes
 * input lines to Play. Play records everything printed while those lines run, followed by the
 * current screen text. The assertions then look for markers in that text, such as [sfx], [url],
 * [ad], row: and dialog:. Some tests also check the saved preferences or the fields of the Player
 * directly.
 */
using UnityEngine;
using System;
using System.IO;
using Xunit;

// One test a job of the game, then the rules they rest on; each plays the scene that the example builds, as the example does.
public class GameTests
{
	private static Player NewGame(int arcadeLevel = 1, int gold = 200)
	{
		// Clears everything saved by earlier tests, so the game starts only from the two values
		// set below.
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetInt("currentArcadeLevel", arcadeLevel);
		PlayerPrefs.SetInt("gold", gold);
		// The values must be saved before GameHost.Load, because loading is what reads them into
		// the Player.
		PlayerPrefs.Save();
		// A static flag keeps its value across tests, so it is reset here in case an earlier test
		// left input blocked.
		GlobalState.allowUserInput = true;
		// The letter coordinates asserted below depend on this portrait size. The screen-turning
		// test swaps it to landscape.
		Screen.SetResolution(1242, 2208, true);
		// A fixed seed gives every test the same random state, so shuffles and random picks repeat
		// from run to run.
		UnityEngine.Random.InitState(7);
		GameHost.Load();
		return UnityEngine.Object.FindObjectOfType<Player>();
	}

	// What the player sees and hears: what was printed while the lines were played, then the screen.
	private static string Play(params string[] lines)
	{
		StringWriter output = new StringWriter();
		// Redirects the console so that the lines printed by analytics, ads and sounds are
		// captured.
		Console.SetOut(output);
		foreach (string line in lines)
		{
			GameHost.Play(line);
		}
		// Concatenating the StringWriter uses its ToString, so the text printed during play comes
		// before the screen.
		return output + GameHost.Show();
	}

	[Fact]
	public void StartsTheArcadeGameAtTheTutorial()
	{
		NewGame();
		string screen = Play();
		Assert.Contains("LEVEL 1 ", screen);
		Assert.Contains("letters: B(0,-595)  O(220,-941)  X(-220,-941)", screen);
		Assert.Contains("row: _ _(", screen);
		Assert.Contains("row: _ _ _(", screen);
		Assert.Contains("tutorial hand", screen);
	}

	[Fact]
	public void RandomModePlaysRandomLevelsAndArcadeGoesBack()
	{
		Player player = NewGame();
		Assert.Contains("LEVEL " + player.currentRandomLevel + " ", Play("/random"));
		string screen = Play(WebLevel.GetSingleton().getAnswersOfLevel(player.currentRandomLevel).ToArray());
		Assert.Contains("RANDOM LEVEL CLEARED!", screen);
		Assert.Equal(1, player.currentArcadeLevel);
		Assert.Equal(0, PlayerPrefs.GetInt("currentRandomSubLevel", -1));
		Assert.Contains("LEVEL " + player.currentRandomLevel + " ", Play("/continue"));
		Assert.Contains("LEVEL 1 ", Play("/arcade"));
	}

	[Fact]
	public void SwipingFormsTheWordGoesBackAndChecksOnRelease()
	{
		NewGame();
		// The swipe runs over B, O and X and then back onto O. This removes X and leaves BO, which
		// is not a word, so it is pulled back on release.
		string screen = Play("/swipe BOXO");
		Assert.Contains("[swipe] line BOX word BOX\n[sfx] exclude 1\n[swipe] line BO word BO\n[sfx] pull-back", screen);
		Assert.Contains("row: B O X   BOX", Play("/swipe BOX"));
	}

	[Fact]
	public void TypingFormsTheWordWithBackspaceAndChecksOnReturn()
	{
		NewGame();
		// The backspace removes the X, so the typed word becomes BOX.
		string screen = Play("BX\bOX");
		Assert.Contains("[typed] BOX", screen);
		Assert.Contains("row: B O X   BOX", screen);
	}

	[Fact]
	public void RightWordFillsItsRowAndIsSaved()
	{
		NewGame();
		string screen = Play("OX");
		Assert.Contains("[sfx] correct 1", screen);
		Assert.Contains("row: O X   OX", screen);
		Assert.Equal(1, PlayerPrefs.GetInt("currentArcadeSubLevel", 0));
	}

	[Fact]
	public void WrongOrAlreadyFoundWordIsPulledBack()
	{
		Player player = NewGame();
		Play("OX");
		// XO is not a word, and OX has already been found. Both are pulled back, and the saved
		// sub-level stays at 1.
		Assert.Contains("[sfx] pull-back", Play("XO"));
		Assert.Contains("[sfx] pull-back", Play("OX"));
		Assert.Contains("row: _ _ _(", GameHost.Show());
		Assert.Equal(1, player.currentArcadeSubLevel);
	}

	[Fact]
	public void ClearingALevelSavesTheNextAndEarnsCoins()
	{
		Player player = NewGame();
		string screen = Play("OX", "BOX");
		Assert.Contains("[sfx] correct2", screen);
		Assert.Contains("[sfx] victory", screen);
		Assert.Contains("LEVEL 1 CLEARED!    [continue]", screen);
		Assert.Equal(2, PlayerPrefs.GetInt("currentArcadeLevel", 0));
		Assert.Equal(210, player.gold);
		Assert.True(GlobalState.allowUserInput);
	}

	[Fact]
	public void SpaceContinuesToTheNextLevel()
	{
		NewGame();
		Play("OX", "BOX");
		string screen = Play(" ");
		Assert.Contains("LEVEL 2 ", screen);
		Assert.Contains("letters: C", screen);
		Assert.DoesNotContain("CLEARED", screen);
	}

	[Fact]
	public void ShuffleMovesTheLetters()
	{
		NewGame();
		// Compares the second line of the screen before and after the shuffle.
		string before = GameHost.Show().Split('\n')[1];
		Play("/shuffle");
		Assert.NotEqual(before, GameHost.Show().Split('\n')[1]);
	}

	[Fact]
	public void RevealShowsTheNextLettersAndAFullyRevealedWordCountsAsFound()
	{
		Player player = NewGame();
		Assert.Contains("row: O _(", Play("/reveal"));
		string screen = Play("/reveal", "/reveal");
		Assert.Contains("row: O X   OX", screen);
		Assert.Contains("row: B _ _(", screen);
		// The three reveals together took 60 of the 200 coins.
		Assert.Equal(140, player.gold);
		Assert.Equal(1, player.currentArcadeSubLevel);
	}

	[Fact]
	public void RevealSkipsTheLettersOfFoundWords()
	{
		NewGame();
		Play("OX");
		Assert.Contains("row: B _ _(", Play("/reveal"));
	}

	[Fact]
	public void BoostersAreChargedAndBuyingTheLastWordClearsTheLevel()
	{
		Player player = NewGame();
		Play("/booster 2", "/booster 4");
		Assert.Equal(1, player.currentArcadeBombCount);
		Assert.Contains("row: O X   OX", GameHost.Show());
		Assert.Contains("LEVEL 1 CLEARED!", Play("/booster 5"));
		// Three boosters cost 40, 30 and 30, and clearing the level earns 10, leaving 110.
		Assert.Equal(200 - 40 - 30 - 30 + 10, player.gold);
	}

	[Fact]
	public void SkippingALevelRevealsAndClearsIt()
	{
		Player player = NewGame();
		string screen = Play("/booster 3");
		Assert.Contains("row: B O X   BOX", screen);
		Assert.Contains("LEVEL 1 CLEARED!", screen);
		Assert.Equal(2, player.currentArcadeLevel);
		// Clearing earns 10, so skipping cost 80: 200 - 80 + 10 = 130. With 79 coins the next test
		// is one coin short.
		Assert.Equal(130, player.gold);
	}

	[Fact]
	public void BoostersWithoutTheCoinsOpenTheCoinDialog()
	{
		Player player = NewGame(1, 79);
		Assert.Contains("dialog: not enough coins", Play("/booster 3"));
		Assert.Equal(79, player.gold);
		Assert.Equal(1, player.currentArcadeLevel);
	}

	[Fact]
	public void DialogHoldsInputUntilClosed()
	{
		NewGame(1, 0);
		// While the dialog is open, the typed OX is ignored, and its row stays empty until the
		// dialog is closed.
		Assert.Contains("dialog: not enough coins", Play("/reveal", "OX"));
		Assert.Contains("row: _ _(", GameHost.Show());
		string screen = Play("/close", "OX");
		Assert.DoesNotContain("dialog", screen);
		Assert.Contains("row: O X   OX", screen);
	}

	[Fact]
	public void RateAndLikeOpenTheStoreOnceAndHideTheRateButton()
	{
		Player player = NewGame();
		Assert.Contains("[rate]", GameHost.Show());
		string screen = Play("/rate");
		Assert.Contains("[url] market://details?id=com.wordgame.puzzle", screen);
		Assert.DoesNotContain("[rate]", screen);
		Assert.Equal(2, PlayerPrefs.GetInt("rateMode", 0));
		// NewGame deletes the saved rateMode, so the rate button is back before /like hides it
		// again.
		player = NewGame();
		Assert.DoesNotContain("[rate]", Play("/like"));
		Assert.Equal(2, player.rateMode);
	}

	[Fact]
	public void ShareOpensALinkNamingTheLevel()
	{
		NewGame();
		string screen = Play("/share");
		Assert.Contains("[url] https://www.facebook.com/sharer/sharer.php?u=", screen);
		Assert.Contains("level%201", screen);
	}

	[Fact]
	public void FreeCoinsPlayARewardedAdThenCountDown()
	{
		Player player = NewGame();
		Assert.Contains("free coins: Ads -> 60 Coins", GameHost.Show());
		// The ad stub reports the ad as finished straight away, so the 60 coins are added at once
		// and the countdown starts.
		string screen = Play("/free");
		Assert.Contains("[ad] rewardedVideo", screen);
		Assert.Contains("free coins: 00:59:5", screen);
		Assert.Equal(260, player.gold);
		// A second request during the countdown is pulled back without paying.
		Assert.Contains("[sfx] pull-back", Play("/free"));
		Assert.Equal(260, player.gold);
	}

	[Fact]
	public void FoundWordIsLookedUp()
	{
		NewGame();
		Assert.Contains("[url] https://www.google.co.th/#q=define+ox", Play("OX", "/define OX"));
	}

	[Fact]
	public void TurningTheScreenLaysItOutAgain()
	{
		NewGame();
		string screen = Play("/screen 2208x1242");
		Assert.Contains("letters: B(718,18)  O(938,-328)  X(498,-328)", screen);
	}

	[Fact]
	public void BackQuitsExceptWhileALevelIsBeingCleared()
	{
		NewGame();
		// Back is pressed on the cleared screen, and the game does not quit.
		Play("OX", "BOX", "/back");
		Assert.False(Engine.quit);
		Play("/continue", "/back");
		Assert.True(Engine.quit);
	}

	[Fact]
	public void ProgressIsRestoredAtTheNextStart()
	{
		NewGame();
		Play("OX", "/reveal", "/rate", "/free");
		// Loads again without NewGame, so the saved preferences carry over into the new scene.
		GameHost.Load();
		string screen = Play();
		Assert.Contains("LEVEL 1    coins 240 ", screen);
		Assert.Contains("row: O X   OX", screen);
		Assert.Contains("row: B _ _(", screen);
		Assert.Contains("free coins: 00:59:", screen);
		Assert.DoesNotContain("[rate]", screen);
	}

	[Fact]
	public void RateDialogAndInterstitialFollowTheirCounters()
	{
		// Each skip with booster 3 clears one level. The asserts track the effect of four clears
		// in turn: nothing, then the rate dialog, then a video ad, then nothing.
		NewGame(8, 1000);
		string screen = Play("/booster 3", "/continue");
		Assert.DoesNotContain("dialog", screen);
		screen = Play("/booster 3", "/continue");
		Assert.Contains("dialog: rate the game?", screen);
		Assert.DoesNotContain("[ad]", screen);
		Assert.Contains("[ad] video", Play("/close", "/booster 3", "/continue"));
		Assert.DoesNotContain("[ad]", Play("/booster 3", "/continue"));
	}

	[Fact]
	public void ArcadeIsRefusedPastTheLastLevel()
	{
		// The saved arcade level is one past the last level, so the screen shows the random level
		// instead.
		Player player = NewGame(WebLevel.GetSingleton().getNumberOfLevels() + 1);
		Assert.Contains("LEVEL " + player.currentRandomLevel + " ", GameHost.Show());
		Assert.False(GameHost.scene.EnterGame(1));
	}
}
