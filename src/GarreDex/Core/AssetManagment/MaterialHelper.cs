/*
 * Helpers for URP materials. They switch a material between opaque and transparent rendering and
 * read that mode back. They create Lit or Simple Lit materials, apply one material across a
 * GameObject hierarchy, and set a color that picks the surface mode from its alpha. GetSurfaceType
 * reads the same _Surface property that SetSurfaceType writes, and ChangeColor calls
 * SetSurfaceType.
 */
using UnityEngine;
using GarreDex.Core.Components;

namespace GarreDex.Core.AssetManagment
{
  public static class MaterialHelper
  {
    public enum SurfaceType
    {
      Opaque,
      Transparent
    }

    /// <summary>
    /// Both branches write the same six settings: surface flag, keyword, render queue, depth write,
    /// and source and destination blend. Switching either way therefore leaves no value from the
    /// other mode.
    /// </summary>
    public static void SetSurfaceType(Material mat, SurfaceType surfaceType)
    {
      if (surfaceType == SurfaceType.Opaque)
      {
        mat.SetFloat("_Surface", 0);
        mat.DisableKeyword("_SURFACE_TYPE_TRANSPARENT");
        mat.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Geometry;
        mat.SetInt("_ZWrite", 1);
        mat.SetFloat("_SrcBlend", (float)UnityEngine.Rendering.BlendMode.One);
        mat.SetFloat("_DstBlend", (float)UnityEngine.Rendering.BlendMode.Zero);
      }
      else if (surfaceType == SurfaceType.Transparent)
      {
        mat.SetFloat("_Surface", 1);
        mat.EnableKeyword("_SURFACE_TYPE_TRANSPARENT");
        mat.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent;
        mat.SetInt("_ZWrite", 0);
        mat.SetFloat("_SrcBlend", (float)UnityEngine.Rendering.BlendMode.SrcAlpha);
        mat.SetFloat("_DstBlend", (float)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
      }
    }

    public static SurfaceType GetSurfaceType(Material mat)
    {
      // Any non-zero _Surface counts as transparent.
      bool isTransparent = mat.GetFloat("_Surface") != 0;
      if (isTransparent)
      {
        return SurfaceType.Transparent;
      }
      return SurfaceType.Opaque;
    }

    public static Material CreateURPLitMaterial()
    {
      return new Material(Shader.Find("Universal Render Pipeline/Lit"));
    }

    public static Material CreateURPSimpleLitMaterial()
    {
      return new Material(Shader.Find("Universal Render Pipeline/Simple Lit"));
    }

    /// <summary>
    /// Replaces every material slot on each renderer in the hierarchy. Below the root, inactive
    /// objects and objects with ObjectIdentifierData are skipped together with their children. An
    /// object with TriggerZoneData is skipped at any level, root included.
    /// </summary>
    public static void ApplyMaterialRecursively(Material material, GameObject go, bool isRoot = true)
    {
      if (!isRoot && !go.activeInHierarchy)
        return;
      
      var isTriggerZone = go.GetComponent<TriggerZoneData>();
      if (isTriggerZone != null) return;
      
      var isObject = go.GetComponent<ObjectIdentifierData>();
      if (isObject != null && !isRoot) return;
      
      Renderer tmpMeshRenderer = go.GetComponent<Renderer>();
      if (tmpMeshRenderer != null)
      {
        // Renderer.materials returns an array that has to be assigned back for the replacement to
        // take effect.
        Material[] tempMaterials = tmpMeshRenderer.materials;
        for (int i = 0; i < tmpMeshRenderer.materials.Length; ++i) 
        {
          tempMaterials[i] = material;
        }
        tmpMeshRenderer.materials = tempMaterials;
      }

      foreach (Transform child in go.transform)
      {
        ApplyMaterialRecursively(material, child.gameObject, false);
      }
    }

    public static void ChangeColor(Material material, Color color)
    {
      // The mode picked by the other overload is discarded here.
      var dummyRef = SurfaceType.Opaque;
      ChangeColor(material, color, ref dummyRef);
    }

    public static void ChangeColor(Material material, Color color, ref SurfaceType surfaceType)
    {
      if (material == null)
        return;

      material.color = color;
      // Reads back material.color, so alpha below 1, such as 0.5, switches to transparent, and
      // exactly 1 switches to opaque.
      if (material.color.a < 1)
      {
        SetSurfaceType(material, SurfaceType.Transparent);
        surfaceType = SurfaceType.Transparent;
      }
      else
      {
        SetSurfaceType(material, SurfaceType.Opaque);
        surfaceType = SurfaceType.Opaque;
      }
    }
  }
}
