/*
 * Turns damage on an island into a terrain crater scaled by the damage amount.
 */
using UnityEngine;

public class IslandManager : MonoBehaviour {
	private TerrainDeformer deformer;
	
	private void Start () {
		deformer = GetComponent<TerrainDeformer>();
	}
	
	public void ReceiveDamage(DamagePackage package) {
		if(deformer != null) {
			float damage = (int)package.damageAmount;
			
			// Hits below 20 lose 5 but stay at least 1, so 12 becomes 7 and 3 becomes 1. A
			// 30-damage torpedo halves to 15, giving crater size 105 and strength 30.
			if(damage < 20 && damage > 0) {
				damage = Mathf.Max(1, damage - 5);
			}
			
			if(package.shellType == ShellType.Torpedo || package.shellType == ShellType.DepthCharge) {
				damage /= 2;
			}
			
			deformer.craterSize = Mathf.Min(200f, damage * 7f);
			deformer.Damage(package.damagePosition, Mathf.Min(40, damage * 2f));
		}
		else {
			Debug.LogWarning("No deformer script on island " + gameObject.name);
		}
	}
}
