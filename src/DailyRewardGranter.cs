/*
 * Adds a coin reward when the saved day of year differs from today's; a missing key reads 0, so
 * the first call always grants.
 */
using System;
using UnityEngine;

public class DailyRewardGranter : MonoBehaviour
{
	public int reward = 5000;
	
	public void TryGrant()
	{
		int lastDay = PlayerPrefs.GetInt("lastDailyReward");
		if (lastDay != DateTime.Now.DayOfYear)
		{
			PlayerPrefs.SetInt("lastDailyReward", DateTime.Now.DayOfYear);
			int t = PlayerPrefs.GetInt("coins") + reward;
			PlayerPrefs.SetInt("coins", t);
			
			MenuSceneLogic.CurrentInstance.UpdateCoins();
		}
	}
}
