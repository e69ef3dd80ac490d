/*
 * Start sets up the client proxy, config, sound and game data; Update pumps the config manager
 * and, once hasInit is true, loads the Main scene on the second such frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartScene : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		ClientProxy.Create();

		Singleton<Config.ConfigManager>.Instance.Initialize();

		SoundSystem.Instance.Initialize();

		Singleton<GameManager>.Instance.InitData();
	}

	// Update is called once per frame
	void Update ()
	{
		Singleton<Config.ConfigManager>.Instance.Update();
		if (!Singleton<Config.ConfigManager>.Instance.hasInit)
		{
			return;
		}

		frameDelay--;
		if (frameDelay <= 0)
		{
			SceneManager.LoadScene("Main");
		}
	}

	int frameDelay = 2;
}
