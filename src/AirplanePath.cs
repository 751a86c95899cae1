using UnityEngine;

/// <summary>
/// One plane's flight: the path's children are its points, in order. AircraftManager adds the path
/// under the plane object and sets the plane (its "Plane" model) and the speed; StartPath shows the
/// plane again (a plane shot down in the last flight was hidden), puts it on the first point and
/// flies it through the others at that speed.
/// </summary>
public class AirplanePath : MonoBehaviour
{
    public Transform plane;
    public float speed;

    public void StartPath()
    {
        // The points in the plane's parent space, where the plane's local position is.
        Vector3[] points = new Vector3[transform.childCount];
        for (int i = 0; i < points.Length; i++)
            points[i] = plane.parent.InverseTransformPoint(transform.GetChild(i).position);

        iTween.Stop(plane.gameObject);
        plane.gameObject.SetActive(true);
        if (points.Length == 0)
            return;
        plane.localPosition = points[0];
        iTween.MoveTo(plane.gameObject, iTween.Hash("path", points, "islocal", true, "speed", speed, "easetype", "linear", "orienttopath", true));
    }
}
