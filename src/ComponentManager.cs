using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class ComponentManager : MonoBehaviour {
	
	#region Public Variables
	/// <summary>
	/// Cached in Awake so callers avoid repeated transform lookups.
	/// </summary>
	[HideInInspector]
	public Transform myTransform;
	
	public ComponentStats myComponentStats;	
	public GameObject customExplosion;
	public GameObject damageSmokePrefab;
    #endregion
	
	#region Private Variables
	private GameObject currentDamageSmoke;
    #endregion
	
	void Awake(){
		myTransform = transform;
		// The starting health in the inspector becomes the maximum, so set it to full health.
		myComponentStats.componentHealthMax = myComponentStats.componentHealth;		
	}
	
	void OnEnable(){
		// Subscribing in OnEnable and removing in OnDisable keeps disabled components off the
		// static event.
		BattleManager.endTurnActivated+=EndTurnCleanup;
	}
	
	void OnDisable(){	
		BattleManager.endTurnActivated-=EndTurnCleanup;
	}
	
	void ReceiveDamage( DamagePackage package ){
		// A destroyed component ignores further hits, so its destruction effects and secondary
		// damage happen only once.
		if( myComponentStats.componentStatus == ComponentStatus.Destroyed ){
			return;
		}

		ObscuredInt damageAmount = package.damageAmount;
		
		myComponentStats.componentHealth = myComponentStats.componentHealth - damageAmount;
		
		if( myComponentStats.componentHealth <= 0 ){
			// Health is clamped to zero so overkill damage never leaves it negative.
			myComponentStats.componentHealth = 0;
			myComponentStats.componentStatus = ComponentStatus.Destroyed;
			
			// Spawn the custom explosion
			if( customExplosion != null ){
				SpawnUtility.Spawn(customExplosion.transform, new Vector3( myTransform.position.x, myTransform.position.y + 10, myTransform.position.z ), Quaternion.identity );
			}
				
			// Do the secondaryDamage if it exists
			if( myComponentStats.secondaryDamage != 0 ){
				// Create a damageMessage to send here
				DamagePackage secondaryPackage = new DamagePackage();
				secondaryPackage.damageAmount = myComponentStats.secondaryDamage;
				secondaryPackage.damagePosition = myTransform.position;
				secondaryPackage.damageObject = myTransform.root.gameObject;
				secondaryPackage.damagedBasicType = BasicType.Objects;
				secondaryPackage.allowDamageMessage = true;
				secondaryPackage.allowDamageSmoke = true;
				BattleManager.Instance.SendDamage( secondaryPackage );
			}
			
			if( package.allowDamageMessage == true ){
				string componentText = string.Empty;
				
				// Check if turret or component
				if( myComponentStats.componentType == ComponentTypes.Turret ){
					TurretStats stats = GetComponent<TurretManager>().myTurretStats;
					// Localization keys are built from enum names, so renaming an enum value
					// breaks the text lookup.
					componentText = Mvvm.LocalizationService.Instance.Get( "turret" + stats.turretClass.ToString() );
				}
				else{
					componentText = Mvvm.LocalizationService.Instance.Get( "component" + myComponentStats.componentType.ToString() );
				}
				
				HUDManager.Instance.ShowDamageText( componentText + " " + Mvvm.LocalizationService.Instance.Get( "damageDestroyed" ), myTransform.root.gameObject ); 
			}
			
			// Damage smoke
			if( damageSmokePrefab != null && package.allowDamageSmoke ){
				currentDamageSmoke = (GameObject)GameObject.Instantiate(damageSmokePrefab);
				currentDamageSmoke.transform.position = myTransform.position;
				currentDamageSmoke.transform.rotation = Quaternion.identity;
				currentDamageSmoke.transform.parent = myTransform;
			}
		}
		else{ // Received damage, but not destroyed
			if( package.allowDamageMessage == true ){
				
				string componentText = string.Empty;
				
				// Check if turret or component
				if( myComponentStats.componentType == ComponentTypes.Turret ){
					TurretStats stats = GetComponent<TurretManager>().myTurretStats;
					componentText = Mvvm.LocalizationService.Instance.Get( "turret" + stats.turretClass.ToString() );
				}
				else{
					componentText = Mvvm.LocalizationService.Instance.Get( "component" + myComponentStats.componentType.ToString() );
				}
				
				HUDManager.Instance.ShowDamageText( componentText + " " + Mvvm.LocalizationService.Instance.Get( "damageDamaged" ), myTransform.root.gameObject );
			}
		}
	} // End of ReceiveDamage
	
	void ParentObjectDestroyed(){
		// Stop the smoke emission
		if( currentDamageSmoke != null ){
			// Emission is stopped rather than the object destroyed, so existing smoke can fade
			// out.
			ParticleSystem[] smokeArray = currentDamageSmoke.GetComponentsInChildren<ParticleSystem>();
			foreach( ParticleSystem myComponent in smokeArray ){
				myComponent.enableEmission = false;
			}
		}
	} // End of ParentObjectDestroyed
	
	#region End Turn Cleanup
	/*! \brief Listens for EndTurnActivated and sets up temporary variables to be reset at the end of the round.
	 * 
	 * @param bool endTurn : used to determine if the variables are to be revered back or not, usually bool will be true.
	 */
	public virtual void EndTurnCleanup( bool endTurn ){
		
	} // End of EndTurnCleanup
    #endregion
}
