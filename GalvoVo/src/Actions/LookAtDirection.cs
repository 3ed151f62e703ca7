/*
 * Turns every object resolved from Eye so that its forward axis follows the direction given by
 * Target. The parent's up axis is used as the up hint, and world up is used for objects without a
 * parent.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
	public class LookAtDirection : BasicAction 
	{
		private const string EYE = "Eye";
        private const string TARGET = "Target";

        private Vector3? _destination = null;
        private GameObject[] _targetObjects;

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);

			string a = parameters.GetSocketData(TARGET);
			// Target is treated as a direction, not a point, and it is normalised before use; for
			// example (0, 0, 5) becomes (0, 0, 1).
			_destination = Expressions.StringToVector3(a);

			string _socket = parameters.GetSocketData(EYE, parentCondition);
			_targetObjects = LogicUtilities.GetValidObjects(parentCondition, _socket);

			if(_targetObjects != null && _destination != null)
			{
				for(int i = 0; i < _targetObjects.Length; ++i)
				{
					Vector3 up = Vector3.up;

					if(_targetObjects[i].transform.parent != null)
					{
						up = _targetObjects[i].transform.parent.transform.up;
					}

					// The result is assigned to localRotation, so the direction is applied
					// relative to the parent's space.
					_targetObjects[i].transform.localRotation = Quaternion.LookRotation(_destination.Value.normalized, up);
				}
			}

			DoNext (mainEvent);
		}
	}
}
