/*
 * Plays five-in-a-row through screen taps on the one shared game. Each test opens the board first
 * and afterwards closes it and any finish panel, so the next test starts on an empty board with
 * black to move. Stones and turn markers are read back from the board's view nodes.
 */
using System;
using System.Linq;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// each test opens the board from the main panel's Btn and closes what it opened
public class BoardTests : IDisposable
{
	public BoardTests()
	{
		Game.Start();
		Game.Tap<MainPanel>("Btn");
	}

	public void Dispose()
	{
		UIManager.Instance.CloseScene<FinishPanel>();
		UIManager.Instance.CloseScene<WuziMain>();
	}

	static Vector2 Point(int row, int col)
	{
		// The two template stones sit on the grid's corners, (0,0) and (14,14), so a point is
		// interpolated in 14 steps: with corners at x 100 and 660, column 7 lies at 100 + 560 / 14
		// * 7 = 380. Rows run downward as y falls.
		Vector3 first = Game.Node<WuziMain>("ImgCell/GroupBlack/Chess").position, last = Game.Node<WuziMain>("ImgCell/GroupWhite/Chess").position;
		return new Vector2(first.x + (last.x - first.x) / 14 * col, first.y - (first.y - last.y) / 14 * row);
	}

	// a stone on a point, then the fade-in
	static void Place(int row, int col)
	{
		Game.Tap(Point(row, col));
		// The 0.6 s wait lets the stone's fade-in end before the next tap.
		Player.RunSeconds(0.6f);
	}

	// the stones shown, as screen points
	static Vector2[] Stones(string group)
	{
		Transform g = Game.Node<WuziMain>("ImgCell/" + group);
		// Child 0 of each group is the hidden template, so the first stone placed is child 1, and
		// an empty board yields no points.
		return Enumerable.Range(0, g.childCount).Select(g.GetChild).Where(t => t.gameObject.activeSelf).Select(t => (Vector2)t.position).ToArray();
	}

	// the turn marker of the side to play shows, the other's is hidden
	static void AssertTurn(bool black)
	{
		Assert.Equal(black, Game.Node<WuziMain>("ImgBlack").gameObject.activeSelf);
		Assert.Equal(!black, Game.Node<WuziMain>("ImgWhite").gameObject.activeSelf);
	}

	[Fact]
	public void MainPanelButtonOpensTheBoardWithItsSound()
	{
		Assert.NotNull(UIManager.Instance.FindScene<WuziMain>());
		Assert.True(Game.IsPlaying("btn"));
		AssertTurn(true);
		Assert.Empty(Stones("GroupBlack"));
	}

	[Fact]
	public void StonesGoWhereTappedInTurnFadingIn()
	{
		Game.Tap(Point(7, 7));
		Image stone = Game.Node<WuziMain>("ImgCell/GroupBlack").GetChild(1).GetComponent<Image>();
		Assert.Equal(new[] { Point(7, 7) }, Stones("GroupBlack"));
		Assert.True(stone.color.a < 1);
		Assert.Equal(Point(7, 7), (Vector2)Game.Node<WuziMain>("ImgCell/Now").position);
		AssertTurn(false);
		Assert.True(Game.IsPlaying("moves"));

		// A tap during black's fade-in places no white stone yet.
		Game.Tap(Point(7, 8));
		Assert.Empty(Stones("GroupWhite"));
		Player.RunSeconds(0.6f);
		Assert.Equal(1, stone.color.a);

		Place(7, 8);
		Assert.Equal(new[] { Point(7, 8) }, Stones("GroupWhite"));
		AssertTurn(true);
	}

	[Fact]
	public void TapOnATakenPointOrOffTheGridDoesNothing()
	{
		Place(0, 0);
		Place(0, 0);
		// offGrid is 40 left of and 40 above the top-left corner. Because the second Place lands
		// on a taken point, black keeps one stone and white is still to move.
		Vector2 corner = Point(0, 0), offGrid = corner - new Vector2(40, -40);
		Game.Tap(offGrid);
		Player.RunSeconds(0.6f);
		Assert.Equal(new[] { corner }, Stones("GroupBlack"));
		Assert.Empty(Stones("GroupWhite"));
		AssertTurn(false);
	}

	[Theory]
	[InlineData(0, 1, "黑棋获胜")]
	[InlineData(1, 0, "黑棋获胜")]
	[InlineData(1, 1, "黑棋获胜")]
	[InlineData(-1, 1, "黑棋获胜")]
	[InlineData(1, 1, "白棋获胜")]
	public void FiveInARowWinsInEveryDirection(int dirRow, int dirCol, string winner)
	{
		// the winner builds the line from (7,5) outwards, the other plays on row 0 or 14
		int[] order = { 0, 1, -1, 2, -2 };
		// For a white win, black opens at (14,14); black's later stones at row 14, columns 9 to
		// 12, leave a gap at 13. With direction (1,1), the order puts the winner on (7,5), (8,6),
		// (6,4), (9,7) and (5,3).
		bool white = winner == "白棋获胜";
		if (white)
			Place(14, 14);
		for (int i = 0; i < 5; i++)
		{
			Assert.Null(UIManager.Instance.FindScene<FinishPanel>());
			Place(7 + dirRow * order[i], 5 + dirCol * order[i]);
			if (i < 4)
				Place(white ? 14 : 0, white ? 9 + i : i);
		}
		Assert.StartsWith(winner, Game.Node<FinishPanel>("Image/Text").GetComponent<Text>().text);
		Assert.True(Game.IsPlaying("Finish"));
	}

	[Fact]
	public void FourInARowOrFiveWithAGapDoNotWin()
	{
		// Each side gets four in a row plus a gap at column 5. Black's (3,0) then completes
		// columns 0 to 4.
		foreach (int col in new[] { 1, 2, 3, 4, 6 })
		{
			Place(3, col);
			Place(10, col);
		}
		Assert.Null(UIManager.Instance.FindScene<FinishPanel>());
		Place(3, 0);
		Assert.NotNull(UIManager.Instance.FindScene<FinishPanel>());
	}

	[Fact]
	public void FinishButtonRestartsAndEveryThirdTimeTellsTheAdDidNotLoad()
	{
		int toasts = 0;
		for (int round = 0; round < 3; round++)
		{
			// Black wins on row 0, columns 0 to 4, while white fills row 1, columns 0 to 3.
			for (int col = 0; col < 5; col++)
			{
				Place(0, col);
				if (col < 4)
					Place(1, col);
			}
			Game.Tap<FinishPanel>("Image/btn");
			Assert.Null(UIManager.Instance.FindScene<FinishPanel>());
			Assert.Empty(Stones("GroupBlack"));
			AssertTurn(true);
			SysInfoPanel toast = UIManager.Instance.FindScene<SysInfoPanel>();
			if (toast)
			{
				toasts++;
				Assert.Equal("广告未加载成功！", Game.Node<SysInfoPanel>("TxtDesc").GetComponent<Text>().text);
				Player.RunSeconds(1.1f);
				Assert.Null(UIManager.Instance.FindScene<SysInfoPanel>());
			}
		}
		// Across three restarts the toast appears exactly once and is gone within 1.1 s.
		Assert.Equal(1, toasts);
	}

	[Fact]
	public void UndoTakesBackTheLastStone()
	{
		Game.Tap<WuziMain>("btnBack2");
		Assert.False(Game.Node<WuziMain>("btnBack2").GetComponent<Button>().interactable);
		Place(5, 5);
		Place(5, 6);
		// Undo removes only white's last stone, so white is to move again.
		Game.Tap<WuziMain>("btnBack2");
		Assert.Empty(Stones("GroupWhite"));
		Assert.Equal(new[] { Point(5, 5) }, Stones("GroupBlack"));
		AssertTurn(false);
		Place(5, 6);
		Assert.Equal(new[] { Point(5, 6) }, Stones("GroupWhite"));
	}

	[Fact]
	public void RestartClearsTheBoard()
	{
		Place(5, 5);
		Place(5, 6);
		Place(6, 6);
		Game.Tap<WuziMain>("btnBack1");
		Assert.Empty(Stones("GroupBlack"));
		Assert.Empty(Stones("GroupWhite"));
		AssertTurn(true);
		Place(5, 6);
		Assert.Equal(new[] { Point(5, 6) }, Stones("GroupBlack"));
	}

	[Fact]
	public void BackClosesTheBoard()
	{
		Game.Tap<WuziMain>("btnBackToMain");
		Assert.Null(UIManager.Instance.FindScene<WuziMain>());
		Assert.Equal(15, Application.targetFrameRate);
		Assert.NotNull(UIManager.Instance.FindScene<MainPanel>());
	}
}
