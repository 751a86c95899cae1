/*
 * Chooses between a low and a high resolution water surface and sea-floor texture from the global
 * water quality setting, and styles the chosen water's shared material. The chosen surface is
 * stored as activeWater, which the ocean-grid event and the water.toggle console command later
 * show or hide. The water.cycle command instead steps through availableWatersObjects, separately
 * from activeWater. The event and command registrations are added in OnEnable and removed in
 * OnDisable.
 */
using Simple;
using UnityEngine;

public class WaterManager : MonoBehaviour
{
	public GameObject lowResWater;

	public GameObject highResWater;

	public Material seaFloorMaterial;

	public Texture lowResSeaFloor;

	public Texture highResSeaFloor;

	public GameObject[] availableWatersObjects;

	public int activeWaterIndex;

	private GameObject activeWater;

	private Transform activeWaterTransform;

	private Color waterTopColor = new Color(0f, 0.2f, 0.33f, 0f);

	private int specularRatio = 250;

	private float waveScale = 0.005f;

	private void Start()
	{
		GameObject seaFloor = GameObject.Find("SeaFloor");
		if (seaFloor != null)
		{
			// Renderer.material gives this renderer its own material copy, so the texture swap
			// below affects only the sea floor.
			seaFloorMaterial = seaFloor.GetComponent<Renderer>().material;
		}
		// A quality of 1 selects high resolution; any other value falls back to low resolution.
		if (SingletonPersistent<Globals>.Instance.waterQuality == 1)
		{
			if (lowResWater != null)
			{
				lowResWater.SetActive(false);
			}
			if (highResWater != null)
			{
				highResWater.SetActive(true);
				activeWater = highResWater;
				Renderer highResRenderer = highResWater.GetComponentInChildren<Renderer>();
				highResRenderer.castShadows = false;
				// sharedMaterial edits the material asset itself, so every renderer using it gets
				// the same colour, specular ratio and tiling.
				highResRenderer.sharedMaterial.SetColor("_TopColor", waterTopColor);
				highResRenderer.sharedMaterial.SetInt("_SpecularRatio", specularRatio);
				highResRenderer.sharedMaterial.SetFloat("_Tiling", waveScale);
			}
			if (seaFloor != null)
			{
				seaFloorMaterial.mainTexture = highResSeaFloor;
			}
		}
		else
		{
			if (lowResWater != null)
			{
				lowResWater.SetActive(true);
				Renderer lowResRenderer = lowResWater.GetComponentInChildren<Renderer>();
				lowResRenderer.castShadows = false;
				lowResRenderer.sharedMaterial.SetColor("_TopColor", waterTopColor);
				lowResRenderer.sharedMaterial.SetInt("_SpecularRatio", specularRatio);
				lowResRenderer.sharedMaterial.SetFloat("_Tiling", waveScale);
				activeWater = lowResWater;
			}
			if (highResWater != null)
			{
				highResWater.SetActive(false);
			}
		}
		activeWaterTransform = activeWater.transform;
	}

	private void OnEnable()
	{
		OceanGridController.onOceanGridToggle += OceanGridToggled;
		SimpleConsole.AddDebugCommand("water.cycle", "Shows the next water type", ConsoleCycleWaterTypes);
		SimpleConsole.AddDebugCommand("water.toggle", "Shows or hides the water", ConsoleToggleWater);
	}

	private void OnDisable()
	{
		OceanGridController.onOceanGridToggle -= OceanGridToggled;
		SimpleConsole.RemoveCommand("water.cycle");
		SimpleConsole.RemoveCommand("water.toggle");
	}

	private void OceanGridToggled(bool gridIsActive)
	{
		// The water is hidden while the grid is shown and shown again when the grid is hidden.
		activeWater.SetActive(!gridIsActive);
	}

	private string ConsoleCycleWaterTypes(SimpleContainer args)
	{
		return CycleWaterTypes();
	}

	private string CycleWaterTypes()
	{
		activeWaterIndex++;
		// The index wraps to the first entry: with three objects, an index of 2 becomes 3 and then
		// 0. Exactly one object is active after the loop.
		if (activeWaterIndex >= availableWatersObjects.Length)
		{
			activeWaterIndex = 0;
		}
		for (int i = 0; i < availableWatersObjects.Length; i++)
		{
			if (i == activeWaterIndex)
			{
				availableWatersObjects[i].SetActive(true);
			}
			else
			{
				availableWatersObjects[i].SetActive(false);
			}
		}
		return FOWSystem.instance.enabled.ToString();
	}

	private string ConsoleToggleWater(SimpleContainer args)
	{
		return ToggleWater();
	}

	private string ToggleWater()
	{
		// Flips the surface chosen in Start and returns its new state as True or False.
		activeWater.SetActive(!activeWater.activeSelf);
		return activeWater.activeSelf.ToString();
	}
}
