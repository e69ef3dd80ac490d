/*
 * Floating message panel: OpenWith finds or opens it, then sets its text and an optional
 * auto-close delay. If the prefab is still loading, OnUIResLoaded writes the text later; if it is
 * already loaded, SetData writes it at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class SysInfoPanel : UI.UIScene
{
	public static void OpenWith(string _desc, float _autoCloseTime = -1)
	{
		var panel = Singleton<UI.UIManager>.Instance.FindOrOpenScene<SysInfoPanel>();
		panel.SetData(_desc, _autoCloseTime);
	}

	public override string PrefabPath
	{
		get { return "UIPanel/SysInfoPanel"; }
	}

	public override UI.SceneGroup Group
	{
		get { return UI.SceneGroup.FLOAT; }
	}

	protected override void OnUIResLoaded()
	{
		rootTransform.Find("TxtDesc").GetComponent<Text>().text = desc;
	}

	private void SetData(string _desc, float _autoCloseTime)
	{
		desc = _desc;
		autoCloseTime = _autoCloseTime;
		if (HasLoaded)
		{
			rootTransform.Find("TxtDesc").GetComponent<Text>().text = desc;
		}
	}

	private void Update()
	{
		// A delay of zero or less, such as the default -1, keeps the panel open until it is closed
		// elsewhere; OnClose sets the delay back to -1.
		if (autoCloseTime > 0)
		{
			autoCloseTime -= Time.deltaTime;
			if (autoCloseTime <= 0)
			{
				Singleton<UI.UIManager>.Instance.CloseScene(this);
			}
		}
	}

	protected override void OnClose()
	{
		autoCloseTime = -1;
	}

	private string desc;
	private float autoCloseTime;
}
