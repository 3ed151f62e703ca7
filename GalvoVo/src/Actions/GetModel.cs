/*
 * For each MeshObject among the objects resolved from "Object", writes GetModel() to "AssetId" and
 * whether its assetID is non-empty to "Result", then continues along mainEvent.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class GetModel : BasicAction
    {
        #region inputs
        private const string ASSET = "AssetId";
		private const string OBJECT = "Object";
        #endregion
        #region outputs
        private const string RESULT = "Result";
        #endregion

        private GameObject[] _targetObjects;
        private bool _result;

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            _result = false;

            string _inputCollection = parameters.GetSocketData(OBJECT, parentCondition);
            _targetObjects = LogicUtilities.GetValidObjects(parentCondition, _inputCollection);

            // The last MeshObject in the array decides both outputs. When there is none, or the
            // lookup is null, neither socket is written in this run.
            if (_targetObjects != null)
            {
                for (int i = 0; i < _targetObjects.Length; i++)
                {
                    if (_targetObjects[i].GetComponent<MeshObject>() != null)
                    {
                        MeshObject meshObject = _targetObjects[i].GetComponent<MeshObject>();
						if(!string.IsNullOrEmpty(meshObject.assetID))
							_result = true;
						else
							_result = false;
						
						parameters.SetSocketData(ASSET, meshObject.GetModel());
                        parameters.SetSocketData(RESULT, _result.ToString());
                    }
                }
            }

            DoNext(mainEvent);
        }

    }
}
