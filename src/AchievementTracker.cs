/*
 * Runs one configured achievement action when a chosen condition happens to this object. Unity's
 * collision and trigger callbacks, the per-frame camera check and the linked messages
 * (disassemble, touch, crash) each check the condition field first. They then call DoAction, which
 * increments a stat or unlocks an achievement named by achievementName on
 * AchievementManager.Instance. When conditionParam is set, it limits the collision, trigger and
 * crash conditions to that one GameObject. OnAchievementTracker must supply the Disassemble before
 * LinkedDisassemble can fire.
 */
using UnityEngine;

public enum AchievementCondition
{
	LinkedDisassemble,
	CollisionEnter,
	TriggerEnter,
	CameraEnter,
	LinkedTouch,
	LinkedCrash
};

public enum AchievementAction
{
	Achieve,
	Increment
};

public class AchievementTracker : MonoBehaviour 
{
	public AchievementCondition condition;
	public GameObject conditionParam;
	public AchievementAction action;
	public string achievementName;
	private bool actionDone = false;
	Disassemble dis;

    // Use this for initialization
    void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (condition == AchievementCondition.CameraEnter && !actionDone)
		{
			// Tests each frame whether the main camera's position lies inside this collider's
			// bounds; once it does, actionDone stops further checks.
			if (GetComponent<Collider>().bounds.Contains(Camera.main.transform.position))
				DoAction();
		}
	}

	public void OnAchievementTracker(Disassemble dis)
	{
		this.dis = dis;
	}

	public void OnLinkedDisassemble(DisassembleState distate)
	{
		if (condition == AchievementCondition.LinkedDisassemble)
		{
			if (distate == DisassembleState.Disassembled)
			{
				// A disassembly that happened through an explosion does not count.
				if (dis && !dis.isExploded)
					DoAction();				
			}
		}
	}
	

	public void OnTriggerEnter(Collider collider)
	{
		if (condition != AchievementCondition.TriggerEnter)
			return;		
		if (conditionParam)
		{
			if (conditionParam == collider.gameObject)
				DoAction();
		}
		else
			DoAction();
	}

	public void OnLinkedCrash(GameObject other)
	{
		if (condition != AchievementCondition.LinkedCrash)
			return;
		if (conditionParam)
		{ 
			if (conditionParam == other)
				DoAction();
		}
		else
			DoAction();
	}

	public void OnLinkedTouch(bool isOn) {
		if (condition != AchievementCondition.LinkedTouch)
			return;		
		DoAction();
	}
	
	public void OnCollisionEnter(Collision collision)
	{
		if (condition != AchievementCondition.CollisionEnter)
			return;
		if (conditionParam) {
			if (conditionParam == collision.gameObject) {
				if (!actionDone)
					DoAction();
			}
		}
		else
			if (!actionDone) {
				DoAction();
			}
	}
	
	private void DoAction()
	{
		if (action == AchievementAction.Increment)		
			AchievementManager.Instance.IncrementStat(achievementName, 1);
		else if (action == AchievementAction.Achieve)			
			AchievementManager.Instance.UnlockAchievement(achievementName);

		// Only the CameraEnter and CollisionEnter paths read actionDone; the trigger, touch, crash
		// and disassemble handlers can run the action again.
		actionDone = true;
	}
}
