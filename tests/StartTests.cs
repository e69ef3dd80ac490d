/*
 * Checks game startup with xUnit: the constructor calls Game.Start, and the tests then check the
 * frame rate, loaded config tables, scene objects and saved data. One test writes a changed value
 * to the prefs file by reloading the scene and running a frame, reads it back, then resets it.
 * Another tears down and reloads the config manager, including under a decimal-comma culture. The
 * last checks that a queued command runs exactly once.
 */
using System.Globalization;
using System.IO;
using Config;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
	/// <summary>
	/// xUnit creates a new instance for each test, so Game.Start runs before every test.
	/// </summary>
	public StartTests() { Game.Start(); }

	[Fact]
	public void StartLoadsEverythingThenTheMainSceneWithItsPanel()
	{
		Assert.Equal(15, Application.targetFrameRate);
		Assert.False(AdMobUtil.ShowInterstitialAds());
		Assert.True(Singleton<ConfigManager>.Instance.hasInit);
		Assert.Equal(2, CfgMonster.listAll.Count);
		Assert.NotNull(SoundSystem.emptyAudioClip);
		Assert.Empty(Object.FindObjectsOfType(typeof(StartScene)));
		Assert.Single(Object.FindObjectsOfType(typeof(MainScene)));
		Assert.Single(Object.FindObjectsOfType(typeof(ClientProxy)));
		Assert.NotNull(UIManager.Instance.FindScene<MainPanel>());
	}

	[Fact]
	public void SavedDataIsReadAtStartAndSavedWhenTheSceneGoes()
	{
		GameManager data = Singleton<GameManager>.Instance;
		Assert.Equal(42, data.goldNum);
		Assert.Equal(0, data.guideStep);

		data.goldNum = 43;
		SceneManager.LoadScene("Main");
		// The file is checked only after this frame, so the save happens when the scene change is
		// processed.
		Player.RunFrame();
		Assert.Contains("goldNum=43", File.ReadAllLines(Game.PrefsFile));
		data.goldNum = 0;
		data.InitData();
		Assert.Equal(43, data.goldNum);
		// Puts the gold back to the value asserted at the top of this test.
		data.goldNum = 42;
	}

	[Fact]
	public void ConfigTablesAreParsedAndLookedUp()
	{
		Assert.Equal("火焰弹", CfgBullet.Get(2).name);
		Assert.Equal(2.5f, CfgBullet.Get(2).growth);
		Assert.Equal(200, CfgBullet.Get(2).unlock_cost);
		Assert.Equal("1:10", CfgItem.Get(1).drop);
		Assert.Equal(300, CfgMonster.Get(2).hp);
		Assert.Null(CfgMonster.Get(9));
		Assert.Equal("第三关", CfgLevel.Get(3).name);
		Assert.Equal(new[] { 2, 1, 0, 0, 0 }, CfgLevel.GetStepMonster(1, 2));
		// Both a step past those filled in for level 1 and a step of level 2 return five zero
		// counts, not null.
		Assert.Equal(new int[5], CfgLevel.GetStepMonster(1, 4));
		Assert.Equal(new int[5], CfgLevel.GetStepMonster(2, 1));
		Assert.Equal(3, CfgLevel.GetMaxId());

		ConfigManager configs = Singleton<ConfigManager>.Instance;
		configs.UnInitialize();
		Assert.False(configs.hasInit);
		Assert.Null(CfgLevel.listAll);
		// stopped while loading: the next Update loads nothing
		configs.Initialize();
		configs.UnInitialize();
		configs.Update();
		Assert.Null(CfgBullet.listAll);
		// a locale with a decimal comma still reads the tables' dots
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		configs.Initialize();
		// After four Update calls, loading has finished here.
		for (int i = 0; i < 4; i++)
			configs.Update();
		CultureInfo.CurrentCulture = culture;
		Assert.True(configs.hasInit);
		Assert.Equal(2, CfgItem.listAll.Count);
		Assert.Equal(2.5f, CfgBullet.Get(2).growth);
	}

	class CountCmd : BaseCmd
	{
		public int count;
		public override void Execute(float delta) { count++; }
	}

	[Fact]
	public void CommandRunsOnceOnTheNextFrame()
	{
		var cmd = new CountCmd();
		CmdManager.Instance.AddCmd(cmd);
		Assert.Equal(0, cmd.count);
		Player.RunFrame();
		Assert.Equal(1, cmd.count);
		Player.RunFrame();
		Assert.Equal(1, cmd.count);
	}
}
