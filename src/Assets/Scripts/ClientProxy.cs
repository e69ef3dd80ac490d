/*
 * Creates one persistent GameObject that drives the per-frame loop. Start sets a 15 fps target,
 * keeps the screen awake and initialises ads. Update passes a capped delta to the command queue
 * and the UI manager. OnDestroy saves player data.
 */
using UnityEngine;

public class ClientProxy : MonoBehaviour
{
	static private ClientProxy _inst;

	static public void Create()
	{
		if(_inst != null)
			return;

		GameObject go = new GameObject("[ClientProxy]");
		DontDestroyOnLoad(go);

		_inst = go.AddComponent<ClientProxy>();
	}

	void Start()
	{
		Application.targetFrameRate = 15;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		AdMobUtil.Init();
	}

	void Update()
	{
		float delta = Time.deltaTime;
		// A long frame, such as 0.2 s, still advances commands and UI by only 0.033 s.
		if(delta > 0.033f)//30帧
			delta = 0.033f;

		CmdManager.Instance.Update(delta);

		UI.UIManager.Instance.Tick(delta);
	}

	void OnDestroy()
	{
		Singleton<GameManager>.Instance.SaveData();
	}
}
