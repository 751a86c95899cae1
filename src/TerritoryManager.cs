/*
 * Holds one campaign map territory: who owns it, its base and scene data, the ships and ground
 * forces in it, and how it looks on the map. CreateOutline draws a closed 3D line through the
 * tagged child points, and ChangeColor and FleetSetup then use that line, so it must run before
 * them. While enabled, the territory listens to the campaign's fleet-setup event, hiding its
 * outline and becoming unselectable in that mode.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Vectrosity;
using DarkTonic.MasterAudio;
using System.Linq;

public class TerritoryManager : MonoBehaviour
{
  // Who owns this territory.
  public int ownerIndex;
  // Does this territory have a base?
  public bool hasBase = false;
  
  // The ID of this base.
  public int ID;
  
  // Name of the scene we load when a mission is started.
  public string sceneName;
  // The build index of the scene we load when a mission is started.
  public int sceneIndex;
  public string[] availableSceneNames = new string[4] {"MapOcean", "MapIwoJima", "MapOkinawa", "MapMinamiio"};
  
  // Name of the territory as found on the map.
  public string territoryName;
  // The team index of this base.
  public int teamIndex;
  // The ship cap per team per this territory.
  public int prestigeValue;
  
  // List of all the territories that are our neighbors.
  public int[] neighbors;  

  public TerritoryStats             myTerritoryStats;
  public List<ObjectStats>          shipsInTerritory;
  public List<ObjectStats>          groundForcesInTerritory;
  public GameObject                 statsObject;

  /// <summary>
  /// Outline corner positions in drawing order, rebuilt on each CreateOutline call.
  /// </summary>
  List<Vector3>                     vectorPointList;
  List<Transform>                   vectorPointObjectList;

  VectorLine                        myLine;
  Material                          myMaterial;
  Color                             myColor;
  protected HighlightableObject    highlight;

  Transform myTransform;
  float territoryMaterialAlphaValue = 0.25f;


  /// <summary>
  /// Caches the transform and this renderer's own material instance, and adds the highlight
  /// component that Selected flashes.
  /// </summary>
  private void Awake()
  {
    myTransform = transform;

    myMaterial = renderer.material;
    highlight = gameObject.AddComponent<HighlightableObject>();
  }

  /// <summary>
  /// Subscribed only while enabled, and OnDisable unsubscribes so a disabled territory does not
  /// react to fleet setup.
  /// </summary>
  private void OnEnable()
  {
    CampaignManager.fleetSetupShown += FleetSetup;
  }

  private void OnDisable() 
  {
    CampaignManager.fleetSetupShown -= FleetSetup;
  }

  public void CreateOutline()
  {
    vectorPointObjectList = new List<Transform>();
    
    Transform[] allChildren = gameObject.GetComponentsInChildren<Transform>();
        
    for (int i = 0; i < allChildren.Length; i++)
    {
      if (allChildren[i].CompareTag("VectorLinePoint"))
      {
        vectorPointObjectList.Add(allChildren[i]);
      }
    }

    // Sorted by name as strings, so "Point10" comes before "Point2". Child names must sort in
    // outline order.
    vectorPointObjectList = vectorPointObjectList.OrderBy(x => x.name).ToList();

    vectorPointList = new List<Vector3>();

    foreach (Transform point in vectorPointObjectList)
    {
      vectorPointList.Add(point.position);
    }

    // Repeating the first point closes the loop, which needs at least one tagged child.
    vectorPointList.Add(vectorPointObjectList[0].position);

    // Drawn green with width 16 until ChangeColor sets another color.
    myLine = new VectorLine(myTerritoryStats.territoryName, vectorPointList.ToArray(), Color.green, CampaignManager.Instance.territoryOutlineMaterial, 16.0f);
    myLine.Draw3D();
  }

  public void ChangeColor(Color newColor)
  {
    myLine.SetColor(newColor);
    // Stored for the flash highlight and the material tints.
    myColor = newColor;
  }

  public void Selected(bool isSelected)
  {
    MasterAudio.PlaySound("ButtonSound");

    CampaignUIManager.Instance.TerritorySelected(isSelected, this, statsObject);

    CampaignUIManager.Instance.ShowTerritoryObjectList(isSelected, this);

    if (isSelected)
    {
      highlight.FlashingOn(Color.clear, myColor, 1F);
    }
    else
    {
      highlight.FlashingOff();
    }
  }
  
  public void HighlightAsDestination(bool show)
  {
    if (show)
    {
      // Only the alpha differs: half visible as a destination, fully transparent otherwise.
      myMaterial.color = new Color(myColor.r, myColor.g, myColor.b, 0.5F);
    }
    else
    {
      myMaterial.color = new Color(myColor.r, myColor.g, myColor.b, 0F);
    }
  }

  public void UpdateColor(float newValue)
  {
    Color tintColor = new Color(myColor.r, myColor.g, myColor.b, newValue);
    // Sets the shader's _TintColor rather than the main color used by HighlightAsDestination, with
    // the alpha taken from the caller.
    myMaterial.SetColor("_TintColor", tintColor);
  }
  
  private void EndTurnCleanup()
  {
    // Clears the per-turn flags: reconnaissance for the territory and the moved-in-campaign flag
    // for each ship in it.
    myTerritoryStats.territoryHasBeenReconed = false;

    for (int i = 0; i < shipsInTerritory.Count; i++)
    {
      shipsInTerritory[i].shipHasMovedInCampaign = false;
    }
    
  }
  
  private void FleetSetup(bool isFleetSetupMode)
  {
    // In fleet setup the outline moves to the hidden layer and the territory to an unselectable
    // one. Leaving fleet setup restores the object and selector layers.
    if (isFleetSetupMode)
    {
      highlight.FlashingOff();
      myLine.layer = SingletonPersistent<Globals>.Instance.layerHidden;
      gameObject.layer = SingletonPersistent<Globals>.Instance.layerUnselectable;
    }
    else
    {
      myLine.layer = SingletonPersistent<Globals>.Instance.layerObject;
      gameObject.layer = SingletonPersistent<Globals>.Instance.layerObjectSelector;
    }
  }
}
