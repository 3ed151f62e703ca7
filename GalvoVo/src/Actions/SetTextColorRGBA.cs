/*
 * Sets one colour on the text of every object resolved from the Object socket. The colour is built
 * from the separate R, G, B and A sockets. Each target is recorded as referenced, then DoSetColor
 * applies the colour to its 2D text component. It falls back to the 3D component, or logs when
 * neither exists. The chain continues whether or not any target resolves.
 */
using System;
using UnityEngine;

namespace GalvoVo.Actions
{
	public class SetTextColorRGBA : BasicAction 
	{
		private const string OBJECT = "Object";
        private const string RED = "R";
        private const string GREEN = "G";
        private const string BLUE = "B";
        private const string ALPHA = "A";

        GameObject[] _targetObjects;

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);

			string _socket = parameters.GetSocketData(OBJECT, parentCondition);
			_targetObjects = LogicUtilities.GetValidObjects(parentCondition, _socket);

            // The channels are joined with semicolons, in red, green, blue, alpha order; for
            // example "1", "0", "0" and "1" become "1;0;0;1".
            string _colString = 
            parameters.GetSocketData(RED) + ";" + 
            parameters.GetSocketData(GREEN) + ";" + 
            parameters.GetSocketData(BLUE) + ";" + 
            parameters.GetSocketData(ALPHA);
            
			// The colour is parsed once, before the loop, so every target receives the identical
			// value.
			var c = Expressions.NoUnityStringToColor(_colString);

			if(_targetObjects != null)
            {
                for(int i = 0; i < _targetObjects.Length; ++i)
                {
                    LogicUtilities.AddReferencedObject(parentCondition, _targetObjects[i]);
                    DoSetColor(_targetObjects[i], c);
                }
            }

			DoNext(mainEvent);
		}

        private void DoSetColor(GameObject obj, Color c)
        {
            var o2d = obj.GetComponent<Text2DObject>();

            if(o2d != null)
            {
                obj.GetComponent<Text2DObject>().SetTextColor(c);
                return;
            }

            var o3d = obj.GetComponent<Text3DObject>();

            if(o3d != null)
            {
                obj.GetComponent<Text3DObject>().SetTextColor(c);
                return;
            }

            Console.Log("Assigned object is not a text object.", this);
        }
	}
}
