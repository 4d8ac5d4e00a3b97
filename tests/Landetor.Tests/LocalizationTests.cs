/*
 * Checks the localizer across fresh boots. Switching to German reloads the strings, raises
 * OnReloaded exactly once, and is still in effect after a reboot on the same data path. Lookups
 * fall back from the key to a LocID's own text, then to a fixed message.
 */
using UnityEngine;
using Xunit;

namespace Landetor.Tests
{
	public class LocalizationTests
	{
		[Fact]
		public void ALanguageChangeReloadsTheLocDBAndIsKeptInTheConfig()
		{
			string data = TestGame.NewDataPath();
			TestGame.Boot(data);
			Localizer localizer = Localizer.instance;
			LocID play = "UI_PLAY";
			Assert.Equal(Localizer.LanguageType.English, localizer.Language);
			Assert.Equal("Play", localizer.GetLocString(play));

			int reloads = 0;
			System.Action counter = () => reloads++;
			// The counter is removed again before the assertions, so a later reload in this test
			// cannot change the count.
			localizer.OnReloaded += counter;
			GameData.Instance.SetLanguage((int)Localizer.LanguageType.German);
			localizer.Load((Localizer.LanguageType)GameData.Instance.Language);
			localizer.OnReloaded -= counter;
			Assert.Equal(1, reloads);
			Assert.Equal("Spielen", localizer.GetLocString(play));
			TestGame.Quit();

			// Booting again on the same data path proves the language was written to the config,
			// not just held in memory.
			TestGame.Boot(data);
			Assert.Equal(Localizer.LanguageType.German, Localizer.instance.Language);
			Assert.Equal("Spielen", Localizer.instance.GetLocString(play));
		}

		[Fact]
		public void AMissingKeyFallsBackToItsTextThenToMissingLoc()
		{
			TestGame.Boot();
			Localizer localizer = Localizer.instance;
			// This LocID has no entry under its key. It reads back as the key in English and as
			// its own text once German is loaded.
			LocID jump = JsonUtility.FromJson<LocID>("{ \"m_key\": \"Jump\", \"m_text\": { \"mValue\": \"Sprung\" } }");
			Assert.Equal("Jump", localizer.GetLocString(jump));
			localizer.Load(Localizer.LanguageType.German);
			Assert.Equal("Sprung", localizer.GetLocString(jump));
			Assert.Equal("NO_SUCH_KEY", localizer.GetLocString("NO_SUCH_KEY"));
			Assert.Equal("Missing Loc!", localizer.GetLocString(new LocID(12345)));
			Assert.Equal(string.Empty, localizer.GetLocString(Localizer.InvalidLocID));
		}
	}
}
