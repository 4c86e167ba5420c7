using UnityEngine;

namespace GarreDex.Core.AssetManagment
{
  /// <summary>
  /// Post-processing for an instantiated glTF import: flatten a single wrapper node, add colliders,
  /// then strip the importer's helper nodes.
  /// </summary>
  public static class Model3DHelper
  {
    public static void AdjustInstantiatedGltfImport(GameObject go)
    {
      // Order matters: colliders are added before pivots are centred, and CenterMeshPivot later
      // reassigns each collider's mesh to the shifted one.
      Rechild(go.transform);
      AddMeshColliders(go.transform);
      RemoveAssimpFbxNodes(go.transform);
    }

    /// <summary>
    /// Only collapses when the parent has exactly one child that itself has children; the wrapper
    /// is then destroyed, which takes effect at end of frame.
    /// </summary>
    private static void Rechild(Transform parent)
    {
      if (parent.childCount != 1)
      { 
        return;
      }

      var child = parent.GetChild(0).gameObject;
      if (child.transform.childCount == 0)
      {
        return;
      }

      while (child.transform.childCount > 0)
      {
        // Always take index 0 because reparenting removes the child from the list; world
        // transforms are kept.
        child.transform.GetChild(0).SetParent(parent, true);
      }
      
      Object.Destroy(child); 
    }

    private static void AddMeshColliders(Transform parent)
    {
      MeshFilter[] meshFilters = parent.GetComponentsInChildren<MeshFilter>();

      foreach (var meshFilter in meshFilters)
      {
        var meshCollider = meshFilter.gameObject.AddComponent<MeshCollider>();
        meshCollider.sharedMesh = meshFilter.sharedMesh;
      }
    }

    /// <summary>
    /// Children are visited last-to-first so removing a node during recursion does not shift the
    /// indices still to visit.
    /// </summary>
    private static void RemoveAssimpFbxNodes(Transform node)
    {
      CenterMeshPivot(node);

      for (int i = node.childCount - 1; i >= 0; i--)
      {
        RemoveAssimpFbxNodes(node.GetChild(i));
      }

      if (node.name.Contains("$AssimpFbx$"))
      {
        Transform parentNode = node.parent;

        while (node.childCount > 0)
        {
          Transform child = node.GetChild(0);

          // Get child's world position, rotation and scale
          Vector3 childLocalPosition = child.position;
          Quaternion childLocalRotation = child.rotation;
          Vector3 childLocalScale = child.lossyScale;

          // Reparent child
          child.SetParent(parentNode, false);  // Do not preserve world position, rotation and scale yet

          // Restore child's world position and rotation
          child.position = childLocalPosition;
          child.rotation = childLocalRotation;

          // Adjust child's local scale based on parent's scale
          child.localScale = new Vector3(
            childLocalScale.x / parentNode.lossyScale.x,
            childLocalScale.y / parentNode.lossyScale.y,
            childLocalScale.z / parentNode.lossyScale.z);
        }

        Object.Destroy(node.gameObject);
      }
    }

    /// <summary>
    /// Moves the vertices so their average sits at the pivot and moves the transform by the same
    /// amount, leaving the mesh visually in place.
    /// </summary>
    private static void CenterMeshPivot(Transform obj)
    {
      var meshFilter = obj.GetComponent<MeshFilter>();

      // Accessing meshFilter.mesh creates a per-instance copy, so the shared mesh is left
      // untouched.
      if (meshFilter != null && meshFilter.mesh != null)
      {
        Mesh mesh = meshFilter.mesh;
        Vector3[] vertices = mesh.vertices;

        // Calculate the center of the mesh
        Vector3 centerOfMesh = Vector3.zero;

        foreach (Vector3 vertex in vertices)
        {
          centerOfMesh += vertex;
        }

        // An empty vertex array divides by zero here and yields NaN.
        centerOfMesh /= vertices.Length;

        // Move the mesh vertices so that they are centered around the transform's pivot
        for (int i = 0; i < vertices.Length; i++)
        {
          vertices[i] -= centerOfMesh;
        }

        // Update the mesh with the new vertices
        mesh.vertices = vertices;
        mesh.RecalculateBounds();

        // Update the GameObject's position by the calculated center
        Vector3 meshOffset = obj.TransformPoint(centerOfMesh);
        obj.position = meshOffset;

        // Update child objects' positions to make sure they are not moved
        for (int i = 0; i < obj.childCount; i++)
        {
          Transform child = obj.GetChild(i);
          // Children are shifted back so they stay where they were in world space.
          child.position += obj.TransformVector(-centerOfMesh);
        }

        var meshCollider = obj.GetComponent<MeshCollider>();

        if (meshCollider == null)
        {
          meshCollider = obj.gameObject.AddComponent<MeshCollider>();
        }

        meshCollider.sharedMesh = mesh;
      }
    }
  }
}
