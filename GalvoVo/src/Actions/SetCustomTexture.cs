/*
 * Applies a locally stored texture. It lowercases "AssetId", looks up a PlayerPrefs entry keyed by
 * the target project's id plus "_" plus that id, and appends the stored value to
 * Application.persistentDataPath. That path is registered as a ProjectItem in
 * PlatformManager.projectData, then each MeshObject resolved from "Object" gets SetMainTexture for
 * "MaterialName". Control continues along mainEvent.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class SetCustomTexture : BasicAction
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

			string _assetID = parameters.GetSocketData(ASSET).ToLower();

            string _material = parameters.GetSocketData(MATERIAL);

            string _inputCollection = parameters.GetSocketData(OBJECT, parentCondition);
            _targetObjects = LogicUtilities.GetValidObjects(parentCondition, _inputCollection);
			
			
			// For example, project "p1" and asset "Tex" give the key "p1_tex". Without that key,
			// nothing is registered or changed.
			if(!PlayerPrefs.HasKey(OMap.Get<PlatformManager>().targetProject.projectId + "_" + _assetID))
			{
				DoNext(mainEvent);
				return;
			}
			
			// This is plain string concatenation, and no separator is inserted between the two
			// parts.
			string storageLink = Application.persistentDataPath + PlayerPrefs.GetString(OMap.Get<PlatformManager>().targetProject.projectId + "_" + _assetID);
			
			ProjectItem temp = new ProjectItem();
			temp.itemID = _assetID;
			temp.projectId = OMap.Get<PlatformManager>().targetProject.projectId;
			temp.storageLink = storageLink;
            // The item is added before any mesh is updated, and it is added even when no
            // MeshObject is found.
            PlatformManager.projectData.AddItem(temp);

            if (_targetObjects != null)
            {
                for (int i = 0; i < _targetObjects.Length; i++)
                {
                    if (_targetObjects[i].GetComponent<MeshObject>() != null)
                    {
                        MeshObject meshObject = _targetObjects[i].GetComponent<MeshObject>();
						meshObject.SetMainTexture(_material, _assetID);
                    }
                }
            }
            DoNext(mainEvent);
        }
    }
}
