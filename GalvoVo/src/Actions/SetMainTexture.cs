/*
 * Sets the main texture of the material named in "MaterialName" to the asset in "AssetId". This is
 * done on each MeshObject among the objects resolved from "Object", and control then continues
 * along mainEvent.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class SetMainTexture : BasicAction
    {
        #region inputs
        private const string ASSET = "AssetId";
        private const string OBJECT = "Object";
        private const string MATERIAL = "MaterialName";

        #endregion

		#region outputs
        #endregion

        private GameObject[] _targetObjects;

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);
			
			string assetID = parameters.GetSocketData(ASSET);
			
			// An empty or null id stops the action before any objects are looked up, but control
			// still passes on to mainEvent.
			if(string.IsNullOrEmpty(assetID))
			{
				Console.Log("invalid assetID", this, LogLevel.Everything);
				DoNext(mainEvent);
				return;
			}
			
            string _material = parameters.GetSocketData(MATERIAL);
            string _inputCollection = parameters.GetSocketData(OBJECT, parentCondition);
            _targetObjects = LogicUtilities.GetValidObjects(parentCondition, _inputCollection);

            if (_targetObjects != null)
            {
                for (int i = 0; i < _targetObjects.Length; i++)
                {
                    if (_targetObjects[i].GetComponent<MeshObject>() != null)
                    {
                        MeshObject meshObject = _targetObjects[i].GetComponent<MeshObject>();
                        // Unlike SetCustomTexture, the id is passed as read, without lowercasing,
                        // and no ProjectItem is registered.
                        meshObject.SetMainTexture(_material, assetID);
                    }
                }
            }

            DoNext(mainEvent);
        }
    }
}
