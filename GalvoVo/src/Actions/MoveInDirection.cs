/*
 * Moves every object matched by the Object socket a set distance along a direction, in world or
 * local axes per the WorldSpace socket. The direction comes from X, Y and Z or from the Direction
 * vector string; only its direction counts, because it is normalised before being multiplied by
 * Speed. Smooth mode scales the step by Time.deltaTime, Immidiate applies it whole. Running iTween
 * moves are stopped on each object before the step.
 */
using System;
using UnityEngine;

namespace GalvoVo.Actions
{
    /// <summary>
    /// MoveInDirection
    /// </summary>
    public class MoveInDirection : BasicAction
    {
        private const string OBJECT = "Object";
        private const string VECTOR = "Direction";
        private const string SPEED = "Speed";
        private const string X = "X";
        private const string Y = "Y";
        private const string Z = "Z";
        private const string VECTORTYPE = "VectorType";
        private const string WORLDSPACE = "WorldSpace";
        private const string MOVETYPE = "MovementType";

        private GameObject[] _targetObjects;
        private Vector3? _destination = null;
        /// <summary>
        /// Starts true and keeps its last value when MovementType is neither "Smooth" nor
        /// "Immidiate".
        /// </summary>
        private bool _useDeltaTime = true;
        private float _speed = 1.0f;
        

        /// <summary>
        /// DoAction
        /// </summary>
        /// <param name="parentCondition">parentCondition</param>
        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);			

			// A Speed of zero skips the move entirely in the check further down.
			_speed = Expressions.StringToFloat(parameters.GetSocketData(SPEED));

			string moveType = parameters.GetSocketData(MOVETYPE);
			switch (moveType)
			{
				case "Smooth":
					_useDeltaTime = true;
					break;
				case "Immidiate":
					_useDeltaTime = false;
					break;
			}

            string socketObject = parameters.GetSocketData(OBJECT, parentCondition);
            _targetObjects = LogicUtilities.GetValidObjects(parentCondition, socketObject);

            _destination = null;

            Space worldSpace = Expressions.StringToWorldSpace(parameters.GetSocketData(WORLDSPACE));
            VectorType vectorType = Expressions.StringToVectorType(parameters.GetSocketData(VECTORTYPE));

            switch (vectorType)
            {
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

			if (_targetObjects != null && _targetObjects.Length > 0 && _destination.HasValue && _speed != 0.0f)
            {
                for (int i = 0; i < _targetObjects.Length; i++)
                {
					if (_targetObjects[i].GetComponent<iTween>() != null) {
						iTween.Stop(_targetObjects[i], "Move");
					}

					if (_useDeltaTime) {
						// Example: direction (3,0,4) normalises to (0.6,0,0.8); with Speed 5 and a
						// 0.02 second frame the object moves (0.06,0,0.08). A zero direction
						// normalises to zero and so does not move.
						_targetObjects[i].transform.Translate(_destination.Value.normalized * _speed * Time.deltaTime, worldSpace);
					}
					else {
						// In Immidiate mode the same inputs move the object by (3,0,4), the full
						// Speed of 5 units.
						_targetObjects[i].transform.Translate(_destination.Value.normalized * _speed, worldSpace);
					}
				}
                    
            }

            DoNext(mainEvent);
        }
    }
}
