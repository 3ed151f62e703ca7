using System.Collections.Generic;
using UnityEngine;
using GalvoVo;

// Builds one child object per data-set point (point mesh, coloured point material, sphere collider routed to the owning scene object).
// Global namespace: used by both the player (GalvoVo.BiObject) and the Creator (ZenneTra.Creator.Widget3DPointCloud).
public class PointCloudMaker : MonoBehaviour
{
    private List<GameObject> _points = new List<GameObject>();

    /// <summary>
    /// Replaces any earlier cloud: the old point objects are destroyed first, so calling this again
    /// with a new list rebuilds the cloud rather than adding to it.
    /// </summary>
    public void CreatePointCloud(List<WAPointCloud> points)
    {
        // Destroy only takes effect at the end of the frame, so old points stay in the scene until
        // then.
        foreach (GameObject old in _points)
            Destroy(old);
        _points.Clear();
        if (ResourcesUtilities.pointMaterial == null)
            ResourcesUtilities.LoadResources(); // the Creator has no PlatformManager to load them

        // Can be null. Points then get no MeshObjectCollider and route hits to no scene object.
        BasicObject owner = GetComponent<BasicObject>();
        foreach (WAPointCloud data in points)
        {
            GameObject point = new GameObject(data.name);
            point.layer = gameObject.layer;
            point.transform.SetParent(transform, false);
            point.transform.localPosition = data.position;
            point.transform.localScale = Vector3.one * data.size;

            point.AddComponent<MeshFilter>().sharedMesh = ResourcesUtilities.pointMesh;
            MeshRenderer pointRenderer = point.AddComponent<MeshRenderer>();
            // Each point gets its own copy of pointMaterial, so setting one point's colour does
            // not tint every other point.
            pointRenderer.material = new Material(ResourcesUtilities.pointMaterial);
            pointRenderer.material.color = data.color;
            point.AddComponent<SphereCollider>();

            // the Creator's widget has no scene object
            if (owner != null)
                point.AddComponent<MeshObjectCollider>().parentObject = owner;

            _points.Add(point);
        }
    }
}
