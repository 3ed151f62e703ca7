/*
 * Shifts every object matched by the Object socket by an offset vector, along world or local axes
 * as chosen by the WorldSpace socket. The offset comes either from X, Y and Z or from the Move
 * vector string, depending on VectorType. In Smooth mode the offset is scaled by Time.deltaTime,
 * so it acts as units per second; in Immidiate mode the full offset is applied at once. Any
 * running iTween move on an object is stopped first so the two do not compete.
 */
using System;
using UnityEngine;

namespace GalvoVo.Actions
{
    /// <summary>
    /// MoveBy
    /// </summary>
    public class MoveBy: BasicAction
    {
        private const string OBJECT = "Object";
        private const string VECTORTYPE = "VectorType";
        private const string WORLDSPACE = "WorldSpace";
        private const string VECTOR = "Move";
        private const string X = "X";
        private const string Y = "Y";
        private const string Z = "Z";
        private const string MOVETYPE = "MovementType";

        private GameObject[] _targetObjects;
        private Vector3? _destination = null;
        /// <summary>
        /// Starts true and only changes when MovementType is exactly "Smooth" or "Immidiate"; any
        /// other value keeps the setting from the previous run of this instance.
        /// </summary>
        private bool _useDeltaTime = true;

        /// <summary>
        /// DoAction
        /// </summary>
        /// <param name="parentCondition">parentCondition</param>
        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            string socketObject = parameters.GetSocketData(OBJECT, parentCondition);
            _targetObjects = LogicUtilities.GetValidObjects(parentCondition, socketObject);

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

            // Reset each run; with any VectorType other than XYZ or Vector it stays null and no
            // object moves.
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

            if (_targetObjects != null && _targetObjects.Length > 0 && _destination.HasValue)
            {
                for (int i = 0; i < _targetObjects.Length; i++)
                {
					if (_targetObjects[i].GetComponent<iTween>() != null) {
						iTween.Stop(_targetObjects[i], VECTOR);
					}
					// Example: an offset of (0,0,2) with a frame time of 0.02 seconds moves the
					// object 0.04 units along Z in Smooth mode, but 2 units in Immidiate mode.
					if (_useDeltaTime)
						_targetObjects[i].transform.Translate(_destination.Value * Time.deltaTime, worldSpace);
					else
						_targetObjects[i].transform.Translate(_destination.Value, worldSpace);
                }

            }
            
            
            DoNext(mainEvent);
        }
    }
}
