/*
 * Copies the text of the first object resolved from the Source socket into Text. It prefers the 2D
 * text component over the 3D one. The object is recorded as referenced only when it holds text.
 * Otherwise the action logs the object's name and leaves Text as it was. The OBJECT constant names
 * the "Source" socket.
 */
using System;
using UnityEngine;

namespace GalvoVo.Actions
{
	public class GetText : BasicAction 
	{
		private const string OBJECT = "Source";
        private const string TEXT = "Text";

        GameObject[] _targetObjects;

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);
			string _socket = parameters.GetSocketData(OBJECT, parentCondition);
			_targetObjects = LogicUtilities.GetValidObjects(parentCondition, _socket);

            if(_targetObjects != null)
            {
                // Only index 0 is examined; any further resolved objects are ignored.
                if(_targetObjects[0].GetComponent<Text2DObject>() != null)
                {
                    LogicUtilities.AddReferencedObject(parentCondition, _targetObjects[0]);
                    parameters.SetSocketData(TEXT, _targetObjects[0].GetComponent<Text2DObject>().GetText());
                }
                else if(_targetObjects[0].GetComponent<Text3DObject>() != null)
                {
                    LogicUtilities.AddReferencedObject(parentCondition, _targetObjects[0]);
                    parameters.SetSocketData(TEXT, _targetObjects[0].GetComponent<Text3DObject>().GetText());
                }
                else
                {
                    Console.Log(_targetObjects[0].gameObject.name + " is not a text object", this);
                }
            }

			DoNext(mainEvent);
		}
	}
}
