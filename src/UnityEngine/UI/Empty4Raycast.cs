/*
 * A UI Graphic that draws no geometry but, being a Graphic, can still be hit by UI raycasts.
 */
using UnityEngine;
namespace UnityEngine.UI
{
public class Empty4Raycast: Graphic
  {
    protected Empty4Raycast()
    {
      base.useLegacyMeshGeneration = false;
    }

    /// <summary>
    /// The empty override means no material rebuild is queued.
    /// </summary>
    public override void SetMaterialDirty()
    {
    }

    public override void SetVerticesDirty()
    {
    }

    protected override void OnPopulateMesh(VertexHelper toFill)
    {
      // Clearing leaves an empty mesh, so nothing is drawn.
      toFill.Clear();
    }
  }
}
