/*
 * Keeps gold and guide step in memory. InitData loads them from PlayerPrefs, with missing keys
 * reading as 0, and SaveData writes them back and flushes to disk.
 */
using UnityEngine;

public class GameManager : Singleton<GameManager>
{
	public int goldNum; //金币数量
	public int guideStep; //引导步骤

	public GameManager()
	{
		
	}

	public void InitData()
	{
		goldNum = PlayerPrefs.GetInt("goldNum", 0);
		guideStep = PlayerPrefs.GetInt("guideStep", 0);
	}

	public void SaveData()
	{
		PlayerPrefs.SetInt("goldNum", goldNum);
		PlayerPrefs.SetInt("guideStep", guideStep);
		PlayerPrefs.Save();
	}
}
