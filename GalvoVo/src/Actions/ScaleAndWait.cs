/*
 * Scales target objects to a given local scale over time with iTween and completes through a
 * callback. DoAction parses the destination from the "Scale" socket, the speed from "Speed" and
 * the targets from "Object". It either hands the action to ActionDelayObject.Create or continues
 * at once with selector "+". BeforeDoNext starts a ScaleTo for each target whose localScale
 * differs and attaches a DelayHelperGlobal of type Scale. When no target needs scaling, it
 * continues with "+" itself.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GalvoVo.Actions
{
	public class ScaleAndWait : BasicAction
	{
		const string OBJECT = "Object";
		const string POINT = "Scale";
		const string SPEED = "Speed";
		
		Vector3? _destination = null;
		float _speed = 1;
		
		GameObject[] _targetObjects;

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);
			_speed = Expressions.StringToFloat (parameters.GetSocketData (SPEED, null));

			string pPoint = parameters.GetSocketData (POINT, null);

			// There is no VectorType choice here: the scale always comes from one parsed vector,
			// and a null parse result blocks the tween below.
			_destination = Expressions.StringToVector3 (pPoint);

			string pObject = parameters.GetSocketData (OBJECT, parentCondition);

			_targetObjects = LogicUtilities.GetValidObjects (parentCondition, pObject);

            Console.Log("Trying to scale objects  - " + _destination.ToString() + " - " + _speed.ToString(), this, LogLevel.Everything);

            // Any missing piece, including zero speed, skips the wait and continues with "+".
            if (_targetObjects != null && _destination != null && _speed != 0) {
				ActionDelayObject.Create(this);
			} else {
				chosenSelector = "+";
				DoNext (parentCondition);
			}
		}

        public override void BeforeDoNext(BasicCondition parentCondition)
        {
            // Without this flag, a call in which every target already has the destination scale
            // would start no tween and never continue.
            bool waiting = false;
            for (int i = 0; i < _targetObjects.Length; i++)
            {
                // Compares localScale, so the destination is relative to each object's parent. A
                // target already at the exact destination scale is left alone.
                if (_targetObjects[i].transform.localScale != _destination.Value)
                {
                    waiting = true;
                    var pDelayHelper = _targetObjects[i].AddComponent<DelayHelperGlobal>();

                    pDelayHelper.sender = this;

                    pDelayHelper.sourceObject = _targetObjects[i];
                    pDelayHelper.sourceCondition = new BasicCondition();
                    pDelayHelper.extraParameter = "iTween";

                    pDelayHelper.delayType = DelayType.Scale;

                    List<GameObject> pAux = new List<GameObject>();

                    // The list is mainEvent's references minus those sharing the target's
                    // objectId, plus the target at the end. For [A, B] with target A, the result
                    // is [B, A].
                    for (int j = 0; j < mainEvent.referencedObjects.Count; j++)
                    {
                        if(mainEvent.referencedObjects[j].GetComponent<BasicObject>().objectId != _targetObjects[i].GetComponent<BasicObject>().objectId)
                        {
                            pAux.Add(mainEvent.referencedObjects[j]);
                        }
                    }

                    pAux.Add(_targetObjects[i]);
                    pDelayHelper.sourceCondition.referencedObjects = pAux;

					// This is called inside the loop, once for every target that gets a tween.
					LogicUtilities.ClearReferencedObjects(parentCondition);

                    // Completion sends FinishDelay with actionId to the scaled object, where the
                    // helper was attached. The tween is named with actionId.
                    iTween.ScaleTo(_targetObjects[i],
                        iTween.Hash(
                            new object[] {
                        "name", this.actionId,
                        "scale", _destination.Value,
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

            if (!waiting)
            {
                chosenSelector = "+";
                DoNext(parentCondition);
            }
        }
	}
}
