/*
 * Boots the game from its first scene and checks the start path through logo, loading and menu
 * into play, together with the save files it writes and reads. Save files are found in DataDir's
 * files folder under SaveGameManager's complete names and read back with its decryption key. A
 * file counts as encrypted when the root element name of its decrypted XML does not appear in its
 * raw text.
 */
using System.IO;
using System.Security.Cryptography;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

/// <summary>What the start does, each part run from the first scene as the host runs it.</summary>
public class StartTests : GameTest
{
	private static readonly string[] SaveFiles = { "Manager", "GlobalObjects", "SpecificObjects_kFarm", "Local" };

	/// <summary>
	/// The complete file name is appended by plain concatenation rather than Path.Combine, so any
	/// separator comes from that name.
	/// </summary>
	private string SaveFile(string name) { return Path.Combine(DataDir, "files") + SaveGameManager.GetCompleteFileName(name); }

	/// <summary>A save file as SaveGameManager writes it: DES-encrypted XML.</summary>
	private static string Decrypt(string path)
	{
		using (FileStream file = File.OpenRead(path))
		using (CryptoStream plain = new CryptoStream(file, SaveGameManager.GetDecryptionKey(), CryptoStreamMode.Read))
		using (StreamReader reader = new StreamReader(plain))
			return reader.ReadToEnd();
	}

	private void AssertEncryptedSaves()
	{
		foreach (string name in SaveFiles)
		{
			string root = XDocument.Parse(Decrypt(SaveFile(name))).Root.Name.LocalName;
			// If the file were plain XML, its root name would appear in the raw text.
			Assert.DoesNotContain(root, File.ReadAllText(SaveFile(name)));
		}
	}

	private void DeleteSaves()
	{
		foreach (string name in SaveFiles) File.Delete(SaveFile(name));
	}

	[Fact]
	public void The_start_shows_logo_loading_and_menu_and_Play_reaches_the_game_with_the_HUD()
	{
		Boot.Start();
		Assert.True(Logged(LogType.Log, "Loading SceneAnimations took"));
		Assert.True(Logged(LogType.Log, "Finished loading"));
		Assert.True(Logged(LogType.Log, "state Loading -> Menu"));
		Assert.True(GlobalGameObjects.ShopHud.IsShopMovedOutOfScreen());

		Boot.TapToGame();
		Assert.Equal(StateHandler.State.Game, Boot.State);
		Assert.False(GlobalGameObjects.ShopHud.IsShopMovedOutOfScreen());
		Assert.True(GlobalGameObjects.PauseButtonController.transform.lossyScale.x > 0f);
		Assert.Empty(Log.FindAll(l => l.Key == LogType.Exception || l.Key == LogType.Error));
	}

	[Fact]
	public void The_autosave_and_the_save_on_quit_write_the_encrypted_save_files()
	{
		Boot.Start();
		Boot.TapToGame();
		// Deleted first, so the check below sees only files the autosave wrote during the run.
		DeleteSaves();
		// 61 seconds of play is the span this test expects to hold an autosave.
		StandIn.Run(61f);
		AssertEncryptedSaves();

		DeleteSaves();
		Application.Quit();
		AssertEncryptedSaves();
	}

	[Fact]
	public void A_second_start_on_the_same_folder_goes_on_from_the_saved_play_time()
	{
		Boot.Start();
		Boot.TapToGame();
		StandIn.Run(20f);
		Application.Quit();
		// Play time is read after the quit, at the point it was saved.
		float played = GlobalGameObjects.PlayerStats.TimePlayed;

		// A new player on the same folder, so the second start finds the first one's saves.
		NewPlayer();
		Boot.Start();
		Assert.True(Logged(LogType.Log, "Started loading from savegame"));
		// The loaded time is at least the saved time and at most that plus the time the run has
		// lasted.
		Assert.InRange(GlobalGameObjects.PlayerStats.TimePlayed, played, played + Time.realtimeSinceStartup);
	}

	[Fact]
	public void A_start_on_an_empty_folder_begins_a_new_game_from_the_default_saves()
	{
		Boot.Start();
		Assert.True(Logged(LogType.Log, "Started loading new game"));
		Assert.InRange(GlobalGameObjects.PlayerStats.TimePlayed, 0f, Time.realtimeSinceStartup);
		foreach (Environments environment in new[] { Environments.kFarm, Environments.kWinter, Environments.kPirate, Environments.kWildWest })
		{
			string name = "SpecificObjects_" + environment;
			// For each environment, the decrypted save must equal the default save exactly.
			Assert.Equal(File.ReadAllText(Path.Combine(StandIn.AssetsRoot, "Resources", "DefaultSaveGames") + SaveGameManager.GetCompleteFileName(name)), Decrypt(SaveFile(name)));
		}
	}
}
