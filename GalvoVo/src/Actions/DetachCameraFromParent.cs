/*
 * Moves the camera from CameraUtilities.GetCamera to the scene root by clearing its transform
 * parent, then continues along mainEvent.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class DetachCameraFromParent : BasicAction
    {
        #region inputs
        #endregion

        #region outputs
        #endregion

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            CameraUtilities.GetCamera().transform.SetParent(null);

            DoNext(mainEvent);
        }
    }
}
