/*
 * Computes world-space bounds that enclose every renderer under a model, and fits a collider
 * preview object to those bounds. Both SetColliderPreview overloads clear the model's rotation and
 * scale first. They then measure and place the preview, parent it to the model, and restore the
 * model's rotation and scale so the preview follows the model.
 */
using UnityEngine;

public static class BoundsManager
{
   /// <summary>
   /// Makes previews for colliders consistent when placed into games.
   /// </summary>
   public static Bounds CalculateBounds(GameObject model)
   {
      Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);
      // Starting from the first renderer's bounds keeps the world origin out of the result. With
      // no renderers, the result is a zero-size box at the model's position.
      Bounds bounds = renderers.Length > 0 ? renderers[0].bounds : new Bounds(model.transform.position, Vector3.zero);
      for (int i = 1; i < renderers.Length; i++)
      {
         bounds.Encapsulate(renderers[i].bounds);
      }
      return bounds;
   }

   public static void SetColliderPreview(GameObject model, GameObject colliderPreview, Vector3 scale)
   {
      // Solves problems where collider.bounds scale is wrong.
      Quaternion original = model.transform.rotation;
      Vector3 modelScaleOriginal = model.transform.localScale;

      model.transform.rotation = Quaternion.identity;
      model.transform.localScale = Vector3.one;

      // Detaching the preview means its local scale equals its world scale while it is sized.
      // Reparenting keeps its world pose. At that moment the model has identity rotation and unit
      // scale, so the restore afterwards carries the preview along.
      colliderPreview.transform.SetParent( null );
      Bounds bounds = CalculateBounds(model);
      colliderPreview.transform.position = bounds.center;
      colliderPreview.transform.localScale = bounds.size.MultiplyVectors( scale );
      colliderPreview.transform.SetParent(model.transform);
      colliderPreview.transform.rotation = Quaternion.identity;

      model.transform.rotation = original;
      model.transform.localScale = modelScaleOriginal;
   }

   public static void SetColliderPreview(GameObject model, GameObject colliderPreview, float radius)
   {
      // Solves problems where collider.bounds scale is wrong.
      Quaternion original = model.transform.rotation;
      Vector3 modelScaleOriginal = model.transform.localScale;

      model.transform.rotation = Quaternion.identity;
      model.transform.localScale = Vector3.one;

      colliderPreview.transform.SetParent(null);
      Bounds bounds = CalculateBounds(model);
      colliderPreview.transform.position = bounds.center;
      // Only the bounds centre is used here; the size comes from the radius. For example, a radius
      // of 0.5 gives a scale of 1 on each axis.
      colliderPreview.transform.localScale = new Vector3(radius * 2f, radius * 2f, radius * 2f);
      colliderPreview.transform.SetParent(model.transform);
      colliderPreview.transform.rotation = Quaternion.identity;

      model.transform.rotation = original;
      model.transform.localScale = modelScaleOriginal;
   }
}
