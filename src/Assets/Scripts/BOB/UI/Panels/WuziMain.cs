/*
 * Runs a two-player five-in-a-row game on a 15x15 board. OnCellClick maps a tap to a grid cell,
 * stores the stone in arrCellData and listTurnData, shows a pooled stone image and sets currState
 * to 1. Tick then fades that stone in over half a second, returns to state 0 and checks for five
 * in a line through the last move; on a win it switches to state 2 and opens FinishPanel. GoBack
 * undoes the last move and ReStart clears the board, and both keep stone images and turn records
 * for reuse instead of destroying them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WuziMain : UI.UIScene
{
	/// <summary>
	/// One placed stone; type is 1 for black or 2 for white, the same codes used in arrCellData.
	/// </summary>
	class TurnData
	{
		public int row;
		public int col;
		public int type;
	}

	private const int ROW_NUM = 15;
	private const int COL_NUM = 15;

	private GameObject goBlackChess;
	private GameObject goWhiteChess;
	private GameObject goImgBlack;
	private GameObject goImgWhite;
	private Transform transChessNow;

	private bool isBlackTurn = true;
	/// <summary>
	/// Indexed [row][col]; 0 means empty, 1 black, 2 white.
	/// </summary>
	private int[][] arrCellData;
    private int currTurnIndex;
    /// <summary>
    /// State 1 lasts while the newest stone fades in and state 2 follows a win; taps and undo work
    /// only in state 0.
    /// </summary>
    private int currState; // 0可放置
    /// <summary>
    /// Entries at or beyond currTurnIndex are stale records that undo leaves behind, and the next
    /// moves overwrite them.
    /// </summary>
    private List<TurnData> listTurnData = new List<TurnData>();

    private Vector3 imgCellPos;
    private Vector3 blackChessPos;
    /// <summary>
    /// Stone images are pooled per colour: black moves first, so the move with turn index t uses
    /// element t / 2 of its colour's list.
    /// </summary>
    private List<Image> listBlackChess = new List<Image>();
    private List<Image> listWhiteChess = new List<Image>();
    private Image currEffectChess;

    /// <summary>
    /// chessAlphaTime counts down from 0.5 during the fade, and chessAlpha is derived from it.
    /// </summary>
    private float chessAlpha = 1;
    private float chessAlphaTime = 1;

    private float cellWidth;
    private float cellHeight;

    private Button btnBack1;
    private Button btnBack2;
    public bool isBlackWin;

    public override string PrefabPath
    {
	    get { return "UIPanel/WuziMain"; }
    }

    public override UI.SceneGroup Group
    {
	    get { return UI.SceneGroup.FIRST; }
    }

    protected override void OnUIResLoaded()
    {
	    // The game idles at 10 fps; Tick raises the rate to 30 only while a stone fades in.
	    Application.targetFrameRate = 10;
				rootTransform.sizeDelta = new Vector2(750, Mathf.Max(1334, Singleton<UI.UIManager>.Instance.fullScreenSize.y));
				btnBack1 = rootTransform.Find("btnBack1").GetComponent<Button>();
				btnBack1.onClick.AddListener(OnBtnBack1Click);

				btnBack2 = rootTransform.Find("btnBack2").GetComponent<Button>();
				btnBack2.onClick.AddListener(OnBtnBack2Click);

				rootTransform.Find("btnBackToMain").GetComponent<Button>().onClick.AddListener(OnBtnBackToMainClick);

				rootTransform.Find("ImgCell").GetComponent<Button>().onClick.AddListener(OnCellClick);

				imgCellPos = rootTransform.Find("ImgCell").localPosition;
				goBlackChess = rootTransform.Find("ImgCell/GroupBlack/Chess").gameObject;
				goBlackChess.SetActive(false);
				goWhiteChess = rootTransform.Find("ImgCell/GroupWhite/Chess").gameObject;
				goWhiteChess.SetActive(false);

				goImgBlack = rootTransform.Find("ImgBlack").gameObject;
				goImgWhite = rootTransform.Find("ImgWhite").gameObject;

				transChessNow = rootTransform.Find("ImgCell/Now");
				// The last-move marker is parked at 9999 on each axis, far outside the board, to
				// hide it.
				transChessNow.localPosition = Vector3.one * 9999;

				blackChessPos = goBlackChess.transform.localPosition;
				var _whiteChessPos = goWhiteChess.transform.localPosition;
				// The two template stones' local positions are taken as cells (0,0) and (14,14),
				// so each span covers 14 cell gaps.
				cellWidth = (_whiteChessPos.x - blackChessPos.x)/14;
				cellHeight = (blackChessPos.y - _whiteChessPos.y)/14;

				arrCellData = new int[ROW_NUM][];
				for (int i = 0; i < ROW_NUM; i++)
				{
					arrCellData[i] = new int[COL_NUM];
				}
				UpdateShowState();
    }

   

    private void OnBtnBack1Click()
    {
	    SoundSystem.Instance.PlayUI("btn");
	    // A full restart is offered only after at least one move.
	    if (currTurnIndex > 0)
	    {
		    ReStart();
	    }
    }

    private void OnBtnBack2Click()
    {
	    SoundSystem.Instance.PlayUI("btn");
	    if (currState == 0)
	    {
		    GoBack();
	    }
    }

    private void OnBtnBackToMainClick()
    {
	    SoundSystem.Instance.PlayUI("btn");
		Singleton<UI.UIManager>.Instance.CloseScene(this);
    }

    private void UpdateShowState()
    {
	    // Undo is enabled only when there is a move to take back.
	    btnBack2.interactable = currTurnIndex > 0;

			goImgBlack.SetActive(isBlackTurn);
			goImgWhite.SetActive(!isBlackTurn);
		}

		private void GoBack()
		{
			if (currTurnIndex <= 0 || currState != 0)
			{
				return;
			}

			SoundSystem.Instance.PlayUI("btn");
			var _data = listTurnData[currTurnIndex - 1];
			// The move with turn index t uses pool element t / 2; e.g. the fourth move (index 3,
			// white) uses white stone 1.
			var _turnIndex = (currTurnIndex - 1) / 2;
			var _list = _data.type == 1 ? listBlackChess : listWhiteChess;
			_list[_turnIndex].gameObject.SetActive(false);
			
			// Only the cell, the counter and the turn flag roll back; the record stays in
			// listTurnData until the next move overwrites it.
			arrCellData[_data.row][_data.col] = 0;
			currTurnIndex -= 1;
			transChessNow.localPosition = Vector3.one * 9999;
			isBlackTurn = !isBlackTurn;

			UpdateShowState();
		}

		public void ReStart()
    {
	    for (int i = 0; i < listBlackChess.Count; i++)
	    {
		    listBlackChess[i].gameObject.SetActive(false);
	    }
	    for (int i = 0; i < listWhiteChess.Count; i++)
	    {
		    listWhiteChess[i].gameObject.SetActive(false);
	    }

	    for (int i = 0; i < ROW_NUM; i++)
	    {
		    for (int j = 0; j < COL_NUM; j++)
		    {
			    arrCellData[i][j] = 0;
		    }
	    }
	    currTurnIndex = 0;
	    isBlackTurn = true;
	    transChessNow.localPosition = Vector3.one * 9999;
	    currState = 0;
	    UpdateShowState();
    }

    private void OnCellClick()
	{
		if(currState != 0)
		{
			return;
		}

		// Converts the mouse position to UI units relative to the screen centre, then to an offset
		// from cell (0,0).
		var _pos = (Input.mousePosition - new Vector3(Screen.width * 0.5f, Screen.height * 0.5f)) * Singleton<UI.UIManager>.Instance.ratioWithScreen;
		_pos = _pos - blackChessPos - imgCellPos;
		int col = (int)Math.Round(_pos.x / cellWidth);
		// Rows grow downward, hence the negated y; e.g. an offset of (2.4, -3.6) cell sizes rounds
		// to col 2, row 4.
		int row = -(int)Math.Round(_pos.y / cellHeight);
        // Taps outside the board or on an occupied cell are ignored.
        if (col >= 0 && row >= 0 && col < COL_NUM && row < ROW_NUM && arrCellData[row][col] == 0)
		{
			arrCellData[row][col] = isBlackTurn ? 1 : 2;

			AddChess(row, col, arrCellData[row][col]);
			AddTurnRecord(row, col, arrCellData[row][col]);
			isBlackTurn = !isBlackTurn;
			chessAlphaTime = 0.5f;
			UpdateShowState();
			currState = 1;
			transChessNow.localPosition = currEffectChess.transform.localPosition;

			SoundSystem.Instance.PlayUI("moves");
        }
    }

    public override void Tick(float delta)
    {
	    switch (currState)
	    {
		    case 0:
			    break;

		    case 1:
			    // Alpha is 1 minus the time left, so the stone fades from about 0.5 to 1 over half
			    // a second, not from 0.
			    if (chessAlphaTime > 0)
			    {
				    Application.targetFrameRate = 30;
				    chessAlphaTime -= delta;
				    chessAlpha = 1 - chessAlphaTime;
				    currEffectChess.color = new Color(1, 1, 1, chessAlpha);
					}
				    else
			    {
				    Application.targetFrameRate = 10;
				    currState = 0;
				    chessAlpha = 1;
				    currEffectChess.color = new Color(1, 1, 1, chessAlpha);

				    // The win check runs only after the fade ends, and only through the last move.
				    if (CheckOver())
				    {
					    currState = 2;
					    // isBlackTurn was flipped when the stone was placed, so it names the
					    // player to move next; the winner is the other one.
					    isBlackWin = !isBlackTurn;
					    UpdateShowState();
					    Singleton<UI.UIManager>.Instance.FindOrOpenScene<FinishPanel>();
					    SoundSystem.Instance.PlayUI("Finish");
				    }
			    }

			    break;
	    }
    }

    /// <summary>
    /// Checks the four lines through the last stone: row (0,1), column (1,0) and both diagonals.
    /// </summary>
    private bool CheckOver()
    {
	    if(IsDirOver(0, 1))
	    {
		    return true;
	    }

	    if (IsDirOver(1, 0))
	    {
		    return true;
	    }

	    if (IsDirOver(1, 1))
	    {
		    return true;
	    }

	    if (IsDirOver(-1, 1))
	    {
		    return true;
	    }

	    return false;
    }

    /// <summary>
    /// Counts same-coloured stones on a line through the last move, stepping outward in both
    /// directions at once. Each side stops at the board edge or the first different cell, and the
    /// loop ends when both sides have stopped. E.g. stones at cols 3-7 with the last at col 5 give
    /// 1 + 2 + 2 = 5. It needs at least one recorded move, which holds because it runs only after a
    /// placement.
    /// </summary>
    private bool IsDirOver(int dirRow, int dirCol)
    {
	    var count = 1;
	    var _data = listTurnData[currTurnIndex - 1];
	    int _forwardRow = _data.row;
	    int _forwardCol = _data.col;
	    int _backRow = _data.row;
	    int _backCol = _data.col;
	    var _forwardEnd = false;
	    var _backEnd = false;
	    do
	    {
		    _forwardRow += dirRow;
		    _forwardCol += dirCol;
		    if (!_forwardEnd && _forwardRow < ROW_NUM && _forwardRow >= 0 && _forwardCol < COL_NUM && _forwardCol >= 0 && arrCellData[_forwardRow][_forwardCol] == _data.type)
		    {
			    count++;
		    }
		    else
		    {
			    _forwardEnd = true;
		    }
		    _backRow -= dirRow;
		    _backCol -= dirCol;
		    if (!_backEnd && _backRow < ROW_NUM && _backRow >= 0 && _backCol < COL_NUM && _backCol >= 0 && arrCellData[_backRow][_backCol] == _data.type)
		    {
			    count++;
		    }
		    else
		    {
			    _backEnd = true;
		    }

	    } while (!_forwardEnd || !_backEnd);

	    return count >= 5;
    }

    /// <summary>
    /// Takes the pooled image for this move and clones the colour's template into the same parent
    /// only when the pool is too short. It then places the image whole cell steps away from cell
    /// (0,0). It must run before AddTurnRecord, which increments currTurnIndex.
    /// </summary>
    private void AddChess(int row, int col, int type)
    {
	    int _turnIndex = (currTurnIndex / 2);
	    var _list = type == 1 ? listBlackChess : listWhiteChess;
	    if (_list.Count <= _turnIndex)
	    {
		    GameObject _template = type == 1 ? goBlackChess : goWhiteChess;
		    var _go = Instantiate(_template);
		    _go.transform.SetParent(_template.transform.parent);
		    _go.transform.localScale = Vector3.one;
		    _list.Add(_go.GetComponent<Image>());
	    }
	    currEffectChess = _list[_turnIndex];
		currEffectChess.gameObject.SetActive(true);
		currEffectChess.rectTransform.anchoredPosition3D = new Vector3(blackChessPos.x + col * cellWidth, blackChessPos.y - row * cellHeight, 0);

	}

    /// <summary>
    /// Overwrites a stale record left by undo when one exists at currTurnIndex; otherwise appends a
    /// new one.
    /// </summary>
    private void AddTurnRecord(int row, int col, int type)
    {
	    if (listTurnData.Count <= currTurnIndex)
	    {
		    listTurnData.Add(new TurnData());
	    }
	    var _data = listTurnData[currTurnIndex];
	    _data.row = row;
	    _data.col = col;
	    _data.type = type;
	    currTurnIndex++;
    }

    protected override void OnClose()
    {
	    // Leaving the board sets the frame rate to 15.
	    Application.targetFrameRate = 15;
    }
}
