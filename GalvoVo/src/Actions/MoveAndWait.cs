/*
 * Moves one or more target objects to a destination at a set speed, and holds the action chain
 * while they travel. DoAction reads the speed, the targets and the destination from the parameter
 * sockets, and the vector type decides where the destination comes from. If there are no targets,
 * no destination or a zero speed, it goes straight on through the "+" selector; otherwise it calls
 * ActionDelayObject.Create(this). BeforeDoNext starts an iTween move for each target that is not
 * yet at the destination, and gives each one a DelayHelperGlobal with its own condition.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GalvoVo.Actions
{
	public class MoveAndWait : BasicAction
	{
		const string OBJECT = "Target";
		const string VECTORTYPE = "VectorType";
		const string POINT = "Position";
		const string GET_OBJECT = "GetObject";

		const string X = "X";
		const string Y = "Y";
		const string Z = "Z";

		const string SPEED = "Speed";

		/// <summary>
		/// Nullable so that "no destination resolved" is not confused with Vector3.zero.
		/// </summary>
		Vector3? _destination = null;
		float _speed = 1;
		
		GameObject[] _targetObjects;

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);
			_speed = Expressions.StringToFloat (parameters.GetSocketData (SPEED, null));

			string pObject = parameters.GetSocketData (OBJECT, parentCondition);

			_targetObjects = LogicUtilities.GetValidObjects (parentCondition, pObject);
			
			// Reset on every run, so a destination from an earlier run is not reused when the
			// chosen source finds nothing.
			_destination = null;

			VectorType pType = Expressions.StringToVectorType (parameters.GetSocketData (VECTORTYPE, null));

				switch (pType) {
				case VectorType.Object:
						string pGetObject = parameters.GetSocketData (GET_OBJECT, parentCondition);
						GameObject[] pVectorObject = LogicUtilities.GetValidObjects (parentCondition, pGetObject);

						// Only the first matching object's world position is used; if nothing
						// matches, the destination stays null and the move is skipped.
						if (pVectorObject != null && pVectorObject.Length > 0) {
								_destination = pVectorObject [0].transform.position;
						}
						break;
				case VectorType.XYZ:
						float pX = Expressions.StringToFloat (parameters.GetSocketData (X, null));
						float pY = Expressions.StringToFloat (parameters.GetSocketData (Y, null));
						float pZ = Expressions.StringToFloat (parameters.GetSocketData (Z, null));

						_destination = new Vector3(pX, pY, pZ);
								break;
				case VectorType.Vector:
						_destination = Expressions.StringToVector3 (parameters.GetSocketData (POINT, null));
						break;
				}

			// An empty but non-null target array passes this check; BeforeDoNext then finds
			// nothing to move and continues at once.
			if (_targetObjects != null && _destination != null && _speed != 0) {
				ActionDelayObject.Create(this);
			} else {
				chosenSelector = "+";
				DoNext (parentCondition);
			}
		}

        public override void BeforeDoNext(BasicCondition parentCondition)
        {
            bool waiting = false;
            for (int i = 0; i < _targetObjects.Length; i++)
            {
                // Unity's Vector3 inequality compares approximately, so a target within a tiny
                // distance of the destination counts as arrived.
                if (_targetObjects[i].transform.localPosition != _destination.Value)
                {
                    waiting = true;
                    var pDelayHelper = _targetObjects[i].AddComponent<DelayHelperGlobal>();

                    pDelayHelper.sender = this;

                    pDelayHelper.sourceObject = _targetObjects[i];
                    pDelayHelper.sourceCondition = new BasicCondition();
                    pDelayHelper.extraParameter = "iTween";

                    pDelayHelper.delayType = DelayType.Movement;

                    // Holds the event's references without any object sharing this target's
                    // objectId, with the target added last; for references [A,B,C] and target B
                    // this gives [A,C,B].
                    List<GameObject> pAux = new List<GameObject>();

                    for (int j = 0; j < mainEvent.referencedObjects.Count; j++)
                    {
                        if(mainEvent.referencedObjects[j].GetComponent<BasicObject>().objectId != _targetObjects[i].GetComponent<BasicObject>().objectId)
                        {
                            pAux.Add(mainEvent.referencedObjects[j]);
                        }
                    }

                    pAux.Add(_targetObjects[i]);

                    pDelayHelper.sourceCondition.referencedObjects = pAux;
					
					LogicUtilities.ClearReferencedObjects(parentCondition);

                    // The tween is named by actionId, and when it finishes it calls FinishDelay on
                    // the moved object with actionId as the parameter.
                    iTween.MoveTo(_targetObjects[i],
                        iTween.Hash(
                            new object[] {
                        "name", this.actionId,
                        "position", _destination.Value,
                        "speed", _speed,
                        "easetype", iTween.EaseType.linear,
                        "oncompletetarget", _targetObjects[i],
                        "oncomplete", "FinishDelay",
                        "oncompleteparams", actionId
                    }
                        )
                    );
                }
            }

            // Reached without waiting when every target already sits at the destination.
            if (!waiting)
            {
                chosenSelector = "+";
                DoNext(parentCondition);
            }
        }
	}
}
