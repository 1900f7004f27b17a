/*
 * Holds the player's gold, rating choice, free-coin timer and progress in the arcade and random
 * modes. Awake loads all of it from PlayerPrefs, and every method that changes a value calls Save,
 * which writes all keys at once. Booster types map to prices; UseBooster and the other spending
 * methods subtract gold without checking it, so callers check CanUseBooster first. Awake needs
 * WebLevel when no random level has been picked yet.
 */
using UnityEngine;
using System;

public class Player : MonoBehaviour
{
	private const int ArcadeGameMode = 1;

	private const int UseBoosterRevealType = 1;

	private const int UseBoosterAutoCorrectType = 2;

	private const int UseBoosterSkipLevelType = 3;

	private const int RevealPrice = 20;

	private const int AutoCorrectPrice = 40;

	private const int SkipLevelPrice = 80;

	private const int AnswerPrice = 30;

	private const int StartGold = 200;

	private const int WonLevelGold = 10;

	private const int RateTypeLater = 1;

	/// <summary>
	/// One hour in milliseconds.
	/// </summary>
	private const long FreeGoldRegenTime = 3600000;

	public int playerId;

	public string dbMode = "mobile";

	public int gold;

	public int purchased;

	public int rateMode;

	/// <summary>
	/// Unix time in milliseconds at which free coins are next available. It is saved as a string
	/// because it does not fit an int.
	/// </summary>
	public long freeGoldRegenCounter;

	public int currentArcadeLevel;

	public int currentArcadeSubLevel;

	public int currentArcadeBombCount;

	public int currentArcadeRevealCount;

	public int currentRandomLevel;

	public int currentRandomSubLevel;

	public int currentRandomBombCount;

	public int currentRandomRevealCount;

	private void Awake()
	{
		gold = PlayerPrefs.GetInt("gold", StartGold);
		purchased = PlayerPrefs.GetInt("purchased", 0);
		rateMode = PlayerPrefs.GetInt("rateMode", RateTypeLater);
		// Absent on first run, so "0" parses to zero.
		freeGoldRegenCounter = long.Parse(PlayerPrefs.GetString("freeGoldRegenCounter", "0"));
		currentArcadeLevel = PlayerPrefs.GetInt("currentArcadeLevel", 1);
		currentArcadeSubLevel = PlayerPrefs.GetInt("currentArcadeSubLevel", 0);
		currentArcadeBombCount = PlayerPrefs.GetInt("currentArcadeBombCount", 0);
		currentArcadeRevealCount = PlayerPrefs.GetInt("currentArcadeRevealCount", 0);
		currentRandomLevel = PlayerPrefs.GetInt("currentRandomLevel", 0);
		currentRandomSubLevel = PlayerPrefs.GetInt("currentRandomSubLevel", 0);
		currentRandomBombCount = PlayerPrefs.GetInt("currentRandomBombCount", 0);
		currentRandomRevealCount = PlayerPrefs.GetInt("currentRandomRevealCount", 0);

		// Zero means no random level has been picked yet, so one is chosen and saved.
		if (currentRandomLevel == 0)
		{
			startRandomLevel();
		}
	}

	private void Save()
	{
		PlayerPrefs.SetInt("gold", gold);
		PlayerPrefs.SetInt("purchased", purchased);
		PlayerPrefs.SetInt("rateMode", rateMode);
		PlayerPrefs.SetString("freeGoldRegenCounter", freeGoldRegenCounter.ToString());
		PlayerPrefs.SetInt("currentArcadeLevel", currentArcadeLevel);
		PlayerPrefs.SetInt("currentArcadeSubLevel", currentArcadeSubLevel);
		PlayerPrefs.SetInt("currentArcadeBombCount", currentArcadeBombCount);
		PlayerPrefs.SetInt("currentArcadeRevealCount", currentArcadeRevealCount);
		PlayerPrefs.SetInt("currentRandomLevel", currentRandomLevel);
		PlayerPrefs.SetInt("currentRandomSubLevel", currentRandomSubLevel);
		PlayerPrefs.SetInt("currentRandomBombCount", currentRandomBombCount);
		PlayerPrefs.SetInt("currentRandomRevealCount", currentRandomRevealCount);
		PlayerPrefs.Save();
	}

	public bool IsSyncing()
	{
		// Always false here.
		return false;
	}

	public bool GotSyncError()
	{
		return false;
	}

	private int GetBoosterPrice(int type)
	{
		if (type == UseBoosterRevealType)
		{
			return RevealPrice;
		}
		else if (type == UseBoosterAutoCorrectType)
		{
			return AutoCorrectPrice;
		}
		else if (type == UseBoosterSkipLevelType)
		{
			return SkipLevelPrice;
		}
		// Any type other than 1, 2 or 3 costs the answer price of 30.
		return AnswerPrice;
	}

	public bool CanUseBooster(int type)
	{
		// With 25 gold, a reveal at 20 is allowed and an auto-correct at 40 is not.
		return gold >= GetBoosterPrice(type);
	}

	public void UseBooster(int type, int gameMode)
	{
		gold -= GetBoosterPrice(type);
		// Reveals are counted per mode. Every other type, auto-correct and skip included, counts
		// as a bomb.
		if (type == UseBoosterRevealType && gameMode == ArcadeGameMode)
		{
			currentArcadeRevealCount++;
		}
		else if (type == UseBoosterRevealType)
		{
			currentRandomRevealCount++;
		}
		else if (gameMode == ArcadeGameMode)
		{
			currentArcadeBombCount++;
		}
		else
		{
			currentRandomBombCount++;
		}
		Save();
	}

	public void SaveRevealCount(int count, int gameMode)
	{
		// Charges one reveal and stores the given total rather than adding to it.
		gold -= RevealPrice;
		if (gameMode == ArcadeGameMode)
		{
			currentArcadeRevealCount = count;
		}
		else
		{
			currentRandomRevealCount = count;
		}
		Save();
	}

	public void SkipLevel(int gameMode, int count)
	{
		gold -= SkipLevelPrice;
		Save();
	}

	public void BuySubLevel(int gameMode, int subLevel)
	{
		gold -= AnswerPrice;
		// Charges the answer price, then stores and saves the new sub-level.
		SaveSubLevel(gameMode, subLevel);
	}

	public void SaveSubLevel(int gameMode, int subLevel)
	{
		if (gameMode == ArcadeGameMode)
		{
			currentArcadeSubLevel = subLevel;
		}
		else
		{
			currentRandomSubLevel = subLevel;
		}
		Save();
	}

	public void SaveRateMode(int inrateMode)
	{
		rateMode = inrateMode;
		Save();
	}

	public void ClaimFreeCoins(int coins)
	{
		gold += coins;
		// Free coins are due again one hour after this claim.
		freeGoldRegenCounter = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + FreeGoldRegenTime;
		Save();
	}

	/// <summary>
	/// Moves to the next arcade level, clears that level's sub-level and booster counts, and pays
	/// 10 gold.
	/// </summary>
	public void wonArcade()
	{
		currentArcadeLevel++;
		currentArcadeSubLevel = 0;
		currentArcadeBombCount = 0;
		currentArcadeRevealCount = 0;
		gold += WonLevelGold;
		Save();
	}

	public void startRandomLevel()
	{
		// Range excludes its upper bound, so with 50 levels the pick is 1 to 50.
		currentRandomLevel = UnityEngine.Random.Range(1, WebLevel.GetSingleton().getNumberOfLevels() + 1);
		currentRandomSubLevel = 0;
		currentRandomBombCount = 0;
		currentRandomRevealCount = 0;
		Save();
	}
}
