/*
 * Notice panel that sizes its root to 750 by at least 1334 units, or the screen height if larger,
 * and closes itself with a click sound when its close button is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoticePanel : UI.UIScene
{
	public override string PrefabPath
	{
		get { return "UI/Panel/Main/NoticePanel"; }
	}

	public override UI.SceneGroup Group
	{
		get { return UI.SceneGroup.FIRST; }
	}

	protected override void OnUIResLoaded()
	{
		rootTransform.sizeDelta = new Vector2(750, Mathf.Max(1334, Singleton<UI.UIManager>.Instance.fullScreenSize.y));
		rootTransform.Find("CloseBtn").GetComponent<Button>().onClick.AddListener(BtnCloseClick);
	}

	private void BtnCloseClick()
	{
		Singleton<UI.UIManager>.Instance.CloseScene(this);
		SoundSystem.Instance.PlayUI("button_02");
	}

	protected override void OnClose()
	{
		base.OnClose();
	}
}
