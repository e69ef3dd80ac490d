/*
 * Game-over panel for the board game. On load it shows which colour won, read from
 * WuziMain.isBlackWin. Its button closes the panel, restarts the board and, on every third press,
 * tries to show an interstitial ad, showing a one-second notice when none is loaded.
 */
using UnityEngine;
using UnityEngine.UI;

public class FinishPanel : UI.UIScene
{
	public override string PrefabPath
	{
		get { return "UIPanel/Finish"; }
	}

	public override UI.SceneGroup Group
	{
		get { return UI.SceneGroup.FIRST; }
	}

	protected override void OnUIResLoaded()
	{
		rootTransform.sizeDelta = new Vector2(750, Mathf.Max(1334, Singleton<UI.UIManager>.Instance.fullScreenSize.y));

		rootTransform.Find("Image/btn").GetComponent<Button>().onClick.AddListener(BtnClick);

        var txt = rootTransform.Find("Image/Text").GetComponent<Text>();
            var wuziScene = Singleton<UI.UIManager>.Instance.FindScene<WuziMain>();
        txt.text = wuziScene.isBlackWin ? "黑棋获胜，\n白棋不服！" : "白棋获胜，\n黑棋不服！";

    }

    //---------------event logic start--------------------
    private static int AdCount = 0;

    private void BtnClick()
	{
		SoundSystem.Instance.PlayUI("btn");

		Singleton<UI.UIManager>.Instance.CloseScene(this);

		var wuziScene = Singleton<UI.UIManager>.Instance.FindScene<WuziMain>();
		if (wuziScene)
		{
			wuziScene.ReStart();
		}

		AdCount += 1;
		if (AdCount >= 3)
		{
			// AdCount is static, so it keeps counting across panel instances and resets only when
			// an ad attempt is made.
			AdCount = 0;
			if(!AdMobUtil.ShowInterstitialAds())
			{
				SysInfoPanel.OpenWith("广告未加载成功！", 1f);
			}
		}
	}
	//----------------event logic end---------------------
}
