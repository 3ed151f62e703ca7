/*
 * Appends a line of text to every object resolved from the Object socket, then continues the
 * chain. DoAction looks up targets through the parent condition and records each one as
 * referenced. It then passes each target to DoAddLine, which tries the 2D text component first and
 * the 3D one second. An empty or missing Line value skips all targets, but DoNext still runs.
 */
using System;
using UnityEngine;

namespace GalvoVo.Actions
{
	public class AddLine : BasicAction 
	{
		private const string OBJECT = "Object";
        private const string TEXT = "Line";

        GameObject[] _targetObjects;

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);
			string _socket = parameters.GetSocketData(OBJECT, parentCondition);
			_targetObjects = LogicUtilities.GetValidObjects(parentCondition, _socket);

            string _text = parameters.GetSocketData(TEXT);

            if(_targetObjects != null && !string.IsNullOrEmpty(_text))
            {
                for(int i = 0; i < _targetObjects.Length; ++i)
                {
                    LogicUtilities.AddReferencedObject(parentCondition, _targetObjects[i]);
                    DoAddLine(_targetObjects[i], _text);
                }
            }

			DoNext(mainEvent);
		}

        private void DoAddLine(GameObject obj, string text)
        {
            var o2d = obj.GetComponent<Text2DObject>();

            // Because of the early return, the 2D component wins when an object carries both text
            // components.
            if(o2d != null)
            {
                obj.GetComponent<Text2DObject>().AddLine(text);
                return;
            }

            var o3d = obj.GetComponent<Text3DObject>();

            if(o3d != null)
            {
                obj.GetComponent<Text3DObject>().AddLine(text);
                return;
            }

            Console.Log("Assigned object is not a text object.", this);
        }
	}
}
