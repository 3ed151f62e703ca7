/*
 * Reparents the camera returned by CameraUtilities.GetCamera under the first object resolved from
 * the "Parent" socket. Control continues along mainEvent whether or not an object was found.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class AttachCameraAsChild : BasicAction
    {
        #region inputs
        private const string INPUT = "Parent";
        #endregion

        #region outputs
        #endregion

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            string _inputCollection = parameters.GetSocketData(INPUT, parentCondition);
            // The socket text is read with the parent condition and resolved into game objects by
            // LogicUtilities.GetValidObjects.
            GameObject[] _targetObjects = LogicUtilities.GetValidObjects(parentCondition, _inputCollection);

            Console.Log("Attempting to find parent object for camera attachment " + _inputCollection, this, LogLevel.Everything);

            // Only index 0 is used and extra matches are ignored. A null or empty result leaves
            // the camera where it is.
            if (_targetObjects != null && _targetObjects.Length > 0)
            {
                Console.Log("Attaching camera to parent", this, LogLevel.Everything);
                CameraUtilities.GetCamera().transform.SetParent(_targetObjects[0].transform);
            }

            DoNext(mainEvent);
        }
    }
}
