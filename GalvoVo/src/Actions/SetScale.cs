/*
 * Sets the local scale of every object matched by the Object socket to a fixed vector. The vector
 * is the local scale of the first object matched by GetObject, three numbers from X, Y and Z, or
 * the Scale vector string, chosen by VectorType. Running iTween ScaleTo and ScaleBy tweens are
 * stopped on each target first, and the chain continues with mainEvent in every case.
 */
using System;
using UnityEngine;

namespace GalvoVo.Actions
{
    /// <summary>
    /// SetScale
    /// </summary>
    public class SetScale : BasicAction
    {
        private const string OBJECT = "Object";
        private const string VECTORTYPE = "VectorType";
        private const string X = "X";
        private const string Y = "Y";
        private const string Z = "Z";
        private const string VECTOR = "Scale";
        private const string GET_OBJECT = "GetObject";

        private GameObject[] _targetObjects;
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
				case VectorType.Object:
					string objectNameSocket = parameters.GetSocketData(GET_OBJECT, parentCondition);

					GameObject[] objectObjects = LogicUtilities.GetValidObjects(parentCondition, objectNameSocket);

					if (objectObjects != null && objectObjects.Length > 0)
					{
							// Only local scale is copied, so if the two objects' parents differ in
							// scale the objects will differ in size on screen.
							_destination = objectObjects[0].transform.localScale;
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

            if (_targetObjects != null && _targetObjects.Length > 0 && _destination.HasValue)
            {
                for (int i = 0; i < _targetObjects.Length; i++)
                {
					if (_targetObjects[i].GetComponent<iTween>() != null) {
						iTween.Stop(_targetObjects[i], "ScaleTo");
						iTween.Stop(_targetObjects[i], "ScaleBy");
					}
						 // Unlike ScaleBy, this replaces the scale outright: a target at (2,2,2)
						 // given (1,3,1) ends at (1,3,1).
						 _targetObjects[i].transform.localScale = _destination.Value;
   
                }
            }

            DoNext(mainEvent);
        }
    }
}
