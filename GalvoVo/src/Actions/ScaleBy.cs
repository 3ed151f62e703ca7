/*
 * Changes the local scale of every object matched by the Object socket, in one of two ways chosen
 * by VectorType. Scalar mode multiplies each object's current scale by the Scalar value on all
 * axes; XYZ and Vector modes add the given vector to the current scale. Any running iTween scale
 * tween is stopped on each object before the change, and the chain continues with mainEvent.
 */
using System;
using UnityEngine;

namespace GalvoVo.Actions
{
    /// <summary>
    /// ScaleBy
    /// </summary>
    public class ScaleBy:BasicAction
    {
        private const string OBJECT = "Object";
        private const string VECTOR = "Scale";
        private const string X = "X";
        private const string Y = "Y";
        private const string Z = "Z";
        private const string SCALAR = "Scalar";
        private const string VECTORTYPE = "VectorType";

        private GameObject[] _targetObjects;
        private float _scalar = 1.0f;
        private Vector3? _destination = null;

        /// <summary>
        /// DoAction
        /// </summary>
        /// <param name="parentCondition">parentCondition</param>
        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            string socketObject = parameters.GetSocketData(OBJECT, parentCondition);
            _targetObjects = LogicUtilities.GetValidObjects(parentCondition, socketObject);

            _destination = null;
            VectorType vectorType = Expressions.StringToVectorType(parameters.GetSocketData(VECTORTYPE));

            switch (vectorType)
            {
                // The vector built here only marks that a value was found; the scale actually
                // applied is recomputed per object in the loop below.
                case VectorType.Scalar:
                    _scalar = Expressions.StringToFloat(parameters.GetSocketData(SCALAR, parentCondition));
                    _destination = new Vector3(_scalar, _scalar, _scalar);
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

            if (_targetObjects != null && _targetObjects.Length > 0 && _destination.HasValue)
            {
                for (int i = 0; i < _targetObjects.Length; i++)
                {
					if (_targetObjects[i].GetComponent<iTween>() != null) {
						iTween.Stop(_targetObjects[i], VECTOR);

					}                  
					if (vectorType != VectorType.Scalar) {
						// Additive: a scale of (1,1,1) plus (0.5,0,0) becomes (1.5,1,1), and
						// negative components shrink the object.
						_targetObjects[i].transform.localScale += _destination.Value;
					}
					else {
						// Multiplicative: a scale of (2,1,1) with Scalar 3 becomes (6,3,3).
						// _destination is overwritten for each object, so after the loop it holds
						// the last object's new scale.
						_destination = new Vector3(_targetObjects[i].transform.localScale.x*_scalar
							, _targetObjects[i].transform.localScale.y*_scalar
							, _targetObjects[i].transform.localScale.z*_scalar); 							

						_targetObjects[i].transform.localScale = _destination.Value;						
					}
                }

            }

            DoNext(mainEvent);
        }
    }
}
