/*
 * Checks panels on the shared game: a timed toast, the yes/no confirm, the notice's close button
 * and flying item icons. It also covers UIManager's scene groups and pointer queries, sprite
 * caching, and the reward ad answering when none is loaded.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PanelTests
{
	public PanelTests() { Game.Start(); }

	static string Text<T>(string path) where T : UIScene { return Game.Node<T>(path).GetComponent<Text>().text; }

	[Fact]
	public void ToastClosesItselfAfterItsTime()
	{
		SysInfoPanel.OpenWith("hello", 0.5f);
		Assert.Equal("hello", Text<SysInfoPanel>("TxtDesc"));
		// A 0.5 s toast is gone after 0.6 s, while one opened without a time still shows after 2
		// s.
		Player.RunSeconds(0.6f);
		Assert.Null(UIManager.Instance.FindScene<SysInfoPanel>());

		SysInfoPanel.OpenWith("stays");
		Player.RunSeconds(2);
		Assert.Equal("stays", Text<SysInfoPanel>("TxtDesc"));
		UIManager.Instance.CloseScene<SysInfoPanel>();
	}

	[Fact]
	public void ConfirmCallsBackYesOrNoAndCloses()
	{
		var answers = new List<bool>();
		ConfirmPanel.OpenWith("first?", answers.Add);
		ConfirmPanel panel = UIManager.Instance.FindScene<ConfirmPanel>();
		ConfirmPanel.OpenWith("sure?", answers.Add);
		// A second OpenWith reuses the open panel and swaps its text. The replaced question's
		// callback is never called, so only true and false get recorded.
		Assert.Same(panel, UIManager.Instance.FindScene<ConfirmPanel>());
		Assert.Equal("sure?", Text<ConfirmPanel>("TxtDesc"));
		Game.Tap<ConfirmPanel>("BtnYes");
		Assert.Null(UIManager.Instance.FindScene<ConfirmPanel>());

		ConfirmPanel.OpenWith("really?", answers.Add);
		Game.Tap<ConfirmPanel>("BtnNo");
		Assert.Null(UIManager.Instance.FindScene<ConfirmPanel>());
		Assert.Equal(new[] { true, false }, answers);
	}

	[Fact]
	public void NoticeCloseButtonClosesItWithItsSound()
	{
		UIManager.Instance.FindOrOpenScene<NoticePanel>();
		Game.Tap<NoticePanel>("CloseBtn");
		Assert.Null(UIManager.Instance.FindScene<NoticePanel>());
		Assert.True(Game.IsPlaying("button_02"));
	}

	[Fact]
	public void FlyingItemGoesToItsCornerAndIsReused()
	{
		ItemFlyPanel panel = UIManager.Instance.FindOrOpenScene<ItemFlyPanel>();
		Transform root = panel.transform.GetChild(0);
		panel.AddFly(1, 5, new Vector2(100, 200));
		// The first flying item is child 1 of the view.
		Transform item = root.GetChild(1);
		Assert.True(item.gameObject.activeSelf);
		Assert.Equal(new Vector2(100, 200), (Vector2)item.position);
		Assert.NotNull(item.GetComponent<Image>().overrideSprite);

		Player.RunSeconds(3);
		Assert.False(item.gameObject.activeSelf);
		// Kind 1 ends hidden at (680, 1304), which is 70 and 30 in from the top right of the 750
		// by 1334 screen.
		Assert.Equal(new Vector2(750 - 70, 1334 - 30), (Vector2)item.position);

		panel.AddFly(1, 5, new Vector2(300, 300));
		// The hidden item is reused, so no child is added. Kind 3 needs a new one, which ends at
		// (700, 140).
		Assert.Equal(2, root.childCount);
		Assert.True(item.gameObject.activeSelf);
		panel.AddFly(3, 1, new Vector2(300, 300));
		Player.RunSeconds(3);
		Assert.Equal(new Vector2(750 - 50, 140), (Vector2)root.GetChild(2).position);
		UIManager.Instance.CloseScene(panel);
	}

	[Fact]
	public void UIManagerKeepsOneSceneATypeInItsGroup()
	{
		UIManager ui = UIManager.Instance;
		MainPanel main = ui.FindScene<MainPanel>();
		Assert.Same(main, ui.FindOrOpenScene<MainPanel>());
		Assert.Equal("MAIN", main.transform.parent.name);

		var notice = ui.FindOrOpenScene<NoticePanel>();
		var board = ui.FindOrOpenScene<WuziMain>();
		Assert.Equal("FIRST", board.transform.parent.name);
		ui.FindOrOpenScene<NoticePanel>();
		// Reopening the notice moves it last in FIRST, above the board.
		Assert.Same(notice.transform, board.transform.parent.GetChild(1));
		ui.FindOrOpenScene<WuziMain>(true, true);
		// With both flags true, reopening the board closes the other panel in its group, while
		// MAIN's panel stays.
		Assert.Null(ui.FindScene<NoticePanel>());
		Assert.NotNull(ui.FindScene<MainPanel>());
		ui.CloseScene<WuziMain>();
		Assert.Null(ui.FindScene<WuziMain>());

		Vector2 btn = Game.Node<MainPanel>("Btn").position, empty = new Vector2(20, 20);
		// Only Btn is a raycast target at its point, and (20, 20) hits nothing.
		Assert.Equal(1, ui.GetOverUICount(btn));
		Assert.Equal("Btn", ui.GetOverUITargets(btn)[0].gameObject.name);
		Assert.Equal(0, ui.GetOverUICount(empty));
		Input.mousePosition = btn;
		Assert.True(ui.isPointerOverUI);
		Input.mousePosition = empty;
		Assert.False(ui.isPointerOverUI);

		ui.CloseAll();
		Assert.Null(ui.FindScene<MainPanel>());
		// CloseAll destroys the main panel, so it is reopened for the tests that follow.
		Assert.False(main);
		ui.FindOrOpenScene<MainPanel>();
	}

	[Fact]
	public void SpriteIsLoadedOnceThenCached()
	{
		ResManager res = Singleton<ResManager>.Instance;
		Sprite box = res.GetSprite("ActorImg/Box2");
		Assert.NotNull(box);
		Assert.Same(box, res.GetSprite("ActorImg/Box2"));
	}

	[Fact]
	public void AdsAnswerFalseWithNoneLoadedAndLoadFailuresAreHandled()
	{
		// none loaded: one is asked for, and its failed load is shown
		Assert.False(AdMobUtil.ShowRewardAds());
		// The failed load's message shows in the toast, which is then closed.
		Assert.StartsWith("Load Fail: ", Text<SysInfoPanel>("TxtDesc"));
		UIManager.Instance.CloseScene<SysInfoPanel>();
	}
}
