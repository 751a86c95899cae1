/*
 * Reveals fog of war for the team that owns it and destroys itself on the second end-turn event.
 * On waking, it marks as visible any enemy submersible ship that is surfaced and lies within the
 * revealer's outer range. It also switches its revealer on or off whenever the current team
 * changes.
 */
using UnityEngine;

public class ReconManager : MonoBehaviour 
{
	public int teamOwner;
	
	private FOWRevealer myFOWRevealer;
	private int turnsUntilInactive;
	
	void Awake()
	{
		myFOWRevealer = GetComponent<FOWRevealer>();
		turnsUntilInactive = 2;
		myFOWRevealer.isActive = true;

		// Only colliders on the object layer are tested, and range.y serves as the search radius.
		int mask = 1 << SingletonPersistent<Globals>.Instance.layerObject;
		
		Collider[] otherObjectsInRange = Physics.OverlapSphere(transform.position, myFOWRevealer.range.y, mask);
		for(int i = 0; i < otherObjectsInRange.Length; i++)
		{
			if(otherObjectsInRange[i].CompareTag("Ship"))
			{
				// The collider may sit on a child, so the ObjectManager is read from the root.
				ObjectManager om = otherObjectsInRange[i].transform.root.GetComponent<ObjectManager>();
				if(om != null)
				{
					if(om.myObjectStatus != ObjectStatusType.Destroyed && om.myObjectStatus != ObjectStatusType.LeftBattle && om.myObjectStats.objectType == ObjectType.Ship && om.myObjectStats.objectIsSubmersible && om.submergedStatus != SubmergedStatusType.Submerged && SingletonPersistent<Globals>.Instance.playerList[om.myObjectStats.objectOwnerIndex].playerTeam != Singleton<BattleManager>.Instance.currentTeamIndex)
					{
						om.SendMessage("UpdateObjectVisibility", true, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
	}
	
	void OnEnable()
	{
		// These subscriptions are removed in OnDisable, so a destroyed recon stops receiving both
		// events.
		BattleManager.endTurnActivated += EndTurnCleanup;
		BattleManager.currentTeamChanged += CurrentTeamChanged;
	}
	
	void OnDisable()
	{
		BattleManager.endTurnActivated -= EndTurnCleanup;
		BattleManager.currentTeamChanged -= CurrentTeamChanged;
	}
	
	void EndTurnCleanup(bool endTurn)
	{
		// The counter starts at 2, so the object is destroyed on the second end-turn event after
		// it wakes.
		turnsUntilInactive--;
		
		if(turnsUntilInactive <= 0)
		{
			Destroy(gameObject);
		}
	}
	
	void CurrentTeamChanged()
	{
		if(teamOwner == Singleton<BattleManager>.Instance.currentTeamIndex)
		{
			myFOWRevealer.isActive = true;
		}
		else
		{
			myFOWRevealer.isActive = false;
		}
		// Rebuild runs on both branches, after isActive has been changed.
		myFOWRevealer.Rebuild();
	}
}
