using UnityEngine;
using UI;

public class MainScene : MonoBehaviour
{
	// Use this for initialization
	void Start () {
		Singleton<UIManager>.Instance.FindOrOpenScene<MainPanel>();
	}
	
	// Update is called once per frame
	void Update () {
		float delta = Time.deltaTime;
		Singleton<VFXManager>.Instance.Update(delta);
	}

	private void OnDestroy()
	{
		// Saves game data whenever this object is destroyed, including when the scene unloads.
		Singleton<GameManager>.Instance.SaveData();
	}
}
