/*
 * Keeps a single persistent AchievementManager and takes stat increments and achievement unlocks
 * by name. The Instance getter returns the stored instance or creates a GameObject with this
 * component, whose Awake registers it right away and keeps it across scene loads. IncrementStat
 * adds to one of three counters by name only while m_bStatsValid is set; both it and
 * UnlockAchievement set m_bStoreStats.
 */
using UnityEngine;
using System.Collections.Generic;
using AOT;

public class AchievementManager:MonoBehaviour
{
	private static AchievementManager s_instance;

	private bool m_bRequestedStats = false;
	private bool m_bStatsValid = false;
	private bool m_bStoreStats = false;
	int totalScrewsCount = 0;
	int totalPartsCount = 0;
	int totalBombCount = 0;

	protected Dictionary<string, Leaderboard> leaderboards = new Dictionary<string, Leaderboard>();
	protected class Leaderboard
	{
		public string name;
		public int score;
		public bool valid;
		public Leaderboard(string name, int score)
		{
			this.name = name;
			this.score = score;
		}
	};	
	
	// singleton
	public static AchievementManager Instance {
		get {
			return s_instance ?? new GameObject("AchievementManager").AddComponent<AchievementManager>();
		}
	}
	private void Awake()
	{
		// A later copy, such as one placed in a new scene, destroys its own GameObject so that
		// s_instance keeps pointing at the first.
		if (s_instance != null)
		{
			Destroy(gameObject);
			return;
		}
		
		s_instance = this;
		DontDestroyOnLoad(gameObject);
	}
	
	// re-initialize everything
	void OnEnable()
	{
		if (s_instance == null) {
			s_instance = this;
		}
		m_bRequestedStats = false;
		m_bStatsValid = false;
	}
	
	// clean up singletons
	void OnDestroy()
	{
		// Only the registered instance clears s_instance, so a duplicate destroyed in Awake leaves
		// the live singleton in place.
		if (s_instance != this)
			return;
		
		s_instance = null;
	}
	
	public void RequestStats()
	{
		m_bRequestedStats = false;
	}

	public void ResetAllStats()
	{
	}

	// accumulates local stats snapshot without storing it at steam
	public void IncrementStat(string statName, int incValue)
	{
		if (!m_bStatsValid)
			return;
		// Names other than these three are ignored, but they still set m_bStoreStats.
		if (statName == "screw")		
			totalScrewsCount	+= incValue;
		if (statName == "part")		
			totalPartsCount	+= incValue;
		if (statName == "bomb")		
			totalBombCount	+= incValue;
		m_bStoreStats = true;
	}
	
	// Unlocks an achievement locally
	public void UnlockAchievement(string achName)
	{
		print ("Achievement unlocked: " + achName);
		m_bStoreStats = true;
	}

	public void UpdateLeaderboard(string boardName, int score)
	{
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
