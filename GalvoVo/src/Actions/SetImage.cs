/*
 * Loads an image asset into each PictureObject among the objects resolved from "Object". An empty
 * "AssetId" logs and goes straight to mainEvent. Otherwise each picture starts its DoLoadTexture
 * coroutine and then calls SetTexture, and control continues along mainEvent.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class SetImage : BasicAction
    {
        #region inputs
        private const string ASSET = "AssetId";
        private const string OBJECT = "Object";
        #endregion
        #region outputs
        #endregion

        private GameObject[] _targetObjects;

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

			string assetID = parameters.GetSocketData(ASSET);

			if(string.IsNullOrEmpty(assetID))
			{
				Console.Log("invalid assetID", this, LogLevel.Everything);
				DoNext(mainEvent);
				return;
			}
			
            string _inputCollection = parameters.GetSocketData(OBJECT, parentCondition);
            _targetObjects = LogicUtilities.GetValidObjects(parentCondition, _inputCollection);

            if (_targetObjects != null)
            {
                for (int i = 0; i < _targetObjects.Length; i++)
                {
                    if (_targetObjects[i].GetComponent<PictureObject>() != null)
                    {
                        PictureObject pictureObject = _targetObjects[i].GetComponent<PictureObject>();
						// StartCoroutine returns once the coroutine first yields, so SetTexture
						// runs before any later part of the load.
						pictureObject.StartCoroutine(pictureObject.DoLoadTexture(assetID));
						pictureObject.SetTexture();
                    }
                }
            }

            DoNext(mainEvent);
        }
    }
}
