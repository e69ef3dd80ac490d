/*
 * A yes/no pop-up. OpenWith reuses or opens the panel and sets its text and callback. The text is
 * applied at once if the UI is loaded, or later in OnUIResLoaded otherwise. Each button passes
 * true or false to the callback and then closes the panel, and OnClose drops the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UI;

public class ConfirmPanel : UIScene
{
	private string desc;
	Action<bool> callbackAction;

	public static void OpenWith(string _desc, Action<bool> _callbackAction)
	{
		ConfirmPanel confirm = UIManager.Instance.FindOrOpenScene<ConfirmPanel>();
		confirm.SetData(_desc, _callbackAction);
	}

	public override string PrefabPath
	{
		get { return "UI/Panel/Common/ConfirmPanel"; }
	}
	public override SceneGroup Group
	{
		get { return SceneGroup.POP; }
	}

	protected override void OnUIResLoaded()
	{
		rootTransform.Find("BtnYes").GetComponent<Button>().onClick.AddListener(BtnYesClick);
		rootTransform.Find("BtnNo").GetComponent<Button>().onClick.AddListener(BtnNoClick);
		rootTransform.Find("TxtDesc").GetComponent<Text>().text = desc;
	}

	/// <summary>
	/// Before loading finishes, desc is only stored, and OnUIResLoaded writes it to the label.
	/// After loading, it is written here directly.
	/// </summary>
	void SetData(string _desc, Action<bool> _callbackAction = null)
	{
		callbackAction = _callbackAction;
		desc = _desc;
		if(HasLoaded)
		{
			rootTransform.Find("TxtDesc").GetComponent<Text>().text = desc;
		}
	}

	/// <summary>
	/// The callback runs before CloseScene, while the panel is still open.
	/// </summary>
	void BtnYesClick()
	{
		if(callbackAction != null)
			callbackAction(true);
		UIManager.Instance.CloseScene(this);
	}
	void BtnNoClick()
	{
		if(callbackAction != null)
			callbackAction(false);
		UIManager.Instance.CloseScene(this);
	}

	protected override void OnClose()
	{
		callbackAction = null;
	}
}
