/*
 * Starts an iTween animation that carries every object matched by the Object socket to a target
 * point at constant speed. DoAction gathers Speed, the targets and the point, which comes from the
 * first object matched by the Target socket, from X, Y and Z, or from the Point vector string,
 * depending on VectorType. When all inputs are usable it registers an ActionDelayObject with zero
 * delay instead of continuing; BeforeDoNext starts one linear MoveTo per object and then continues
 * the chain. When any input is missing, or Speed is zero, the chain continues at once and nothing
 * moves.
 */
using System;
using UnityEngine;

namespace GalvoVo.Actions
{
    /// <summary>
    /// MoveTowardsPoint
    /// </summary>
    public class MoveTowardsPoint: BasicAction
    {
        private const string OBJECT = "Object";
        private const string VECTOR = "Point";
        private const string SPEED = "Speed";
        private const string VECTORTYPE = "VectorType";
        private const string GET_OBJECT = "Target";
        private const string X = "X";
        private const string Y = "Y";
        private const string Z = "Z";

        private GameObject[] _targetObjects;
        /// <summary>
        /// Kept in a field, together with the targets and speed, because BeforeDoNext uses them
        /// after DoAction has set them.
        /// </summary>
        private Vector3? _destination = null;
        private float _speed = 1.0f;

        /// <summary>
        /// DoAction
        /// </summary>
        /// <param name="parentCondition">parentCondition</param>
        public override void DoAction(BasicCondition parentCondition)
        {

            base.DoAction(parentCondition);

            _speed = Expressions.StringToFloat(parameters.GetSocketData(SPEED));

            string socketObject = parameters.GetSocketData(OBJECT, parentCondition);
            _targetObjects = LogicUtilities.GetValidObjects(parentCondition, socketObject);

            _destination = null;
            VectorType vectorType = Expressions.StringToVectorType(parameters.GetSocketData(VECTORTYPE));

            switch (vectorType)
            {
                case VectorType.Object:
                    string objectNameSocket = parameters.GetSocketData(GET_OBJECT, parentCondition);

                    GameObject[] objectObjects = LogicUtilities.GetValidObjects(parentCondition, objectNameSocket);

                    if (objectObjects != null && objectObjects.Length > 0)
                    {
                        _destination = objectObjects[0].transform.position;
                    }
                    break;

                case VectorType.XYZ:
                    float x = Expressions.StringToFloat(parameters.GetSocketData(X));
                    float y = Expressions.StringToFloat(parameters.GetSocketData(Y));
                    float z = Expressions.StringToFloat(parameters.GetSocketData(Z));
                    _destination = new Vector3(x, y, z);
                    break;

                case VectorType.Vector:
                    _destination = Expressions.StringToVector3(parameters.GetSocketData(VECTOR));
                    break;
            }
			Console.Log("Trying to move objects  - " + _destination.ToString() + " - " + _speed.ToString(), this, LogLevel.Everything);
			if (_targetObjects != null && _targetObjects.Length > 0 && _destination.HasValue && _speed != 0.0f)
            {
				ActionDelayObject.Create(this, 0, null);
            }
            else
            {
				DoNext(parentCondition);
            }
				
        }

		/// <summary>
		/// Expects DoAction to have found at least one target and a point, since it indexes
		/// _targetObjects and reads _destination.Value without checks. Each tween is named with
		/// actionId and moves at iTween's speed in units per second, so a distance of 10 at Speed 2
		/// takes 5 seconds.
		/// </summary>
		public override void BeforeDoNext(BasicCondition parentCondition) {
			for (int i = 0; i < _targetObjects.Length; i++)
				{
					Console.Log("Moving Object " + _targetObjects[i].name 
						+ " to pos " + _destination.Value.ToString() + " at speed " + _speed.ToString(), this, LogLevel.Everything);
					iTween.MoveTo(_targetObjects[i],
						iTween.Hash(
							new object[] { "name", actionId, "position", _destination.Value, "speed", _speed, "easetype", iTween.EaseType.linear }));
				}
			DoNext(parentCondition);
		}
    }
}
