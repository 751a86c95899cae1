using System;
using UnityEngine;

/// <summary>
/// The ocean grid: shown in place of the water (WaterManager follows onOceanGridToggle). The grid
/// is the grid object given, or a child "Grid" made in Awake; it starts hidden.
/// </summary>
public class OceanGridController : MonoBehaviour
{
    public static Action<bool> onOceanGridToggle;
    public GameObject grid;

    public bool GridShown
    {
        get { return grid != null && grid.activeSelf; }
    }

    private void Awake()
    {
        if (grid == null)
        {
            grid = new GameObject("Grid");
            grid.transform.parent = transform;
        }
        grid.SetActive(false);
    }

    public void ShowGrid(bool show)
    {
        grid.SetActive(show);
        if (onOceanGridToggle != null)
            onOceanGridToggle(show);
    }

    public void ToggleGrid()
    {
        ShowGrid(!GridShown);
    }
}
