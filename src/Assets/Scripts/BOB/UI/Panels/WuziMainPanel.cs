/*
 * Main menu panel: sizes its root to 750 wide and at least 1334 tall, or the full screen height if
 * taller; its button plays a click and opens the board game panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainPanel : UI.UIScene
{
	public override string PrefabPath
	{
		get { return "UIPanel/MainPanel"; }
	}

	public override UI.SceneGroup Group
	{
		get { return UI.SceneGroup.MAIN; }
	}

	protected override void OnUIResLoaded()
	{
		rootTransform.sizeDelta = new Vector2(750, Mathf.Max(1334, Singleton<UI.UIManager>.Instance.fullScreenSize.y));

		rootTransform.Find("Btn").GetComponent<Button>().onClick.AddListener(BtnWuziClick);
	}

	public void UpdateInfo()
	{
	}

	private void BtnWuziClick()
	{
		SoundSystem.Instance.PlayUI("btn");
		Singleton<UI.UIManager>.Instance.FindOrOpenScene<WuziMain>();
	}

	protected override void OnClose()
	{
	}
}
