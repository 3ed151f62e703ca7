/*
 * Checks whether the first object matched by the Object socket has a BasicObject whose runtime
 * class matches the Type socket. The class name is first mapped through
 * Expressions.ConvertObjectClassName. The action branches on the answer and writes it to Result.
 */
using UnityEngine;
using System;

namespace GalvoVo.Actions
{
    public class IsObjectOfType : BasicAction
    {
        private const string OBJECT = "Object";
        private const string TYPE   = "Type";
        private const string RESULT = "Result";
        
        private GameObject[]   _targetObjects;
        private bool           _result;

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            // Defaults to false and "n" up front, so every path with no object, no BasicObject or
            // no match reports no.
            _result = false;

            chosenSelector = "n";

            string object_id = parameters.GetSocketData(OBJECT);
            _targetObjects = LogicUtilities.GetValidObjects(parentCondition, object_id);

            string type = parameters.GetSocketData(TYPE);

            if (_targetObjects != null && _targetObjects.Length > 0)
            {
                BasicObject obj = _targetObjects[0].GetComponent<BasicObject>();

                if (obj != null)
                {
                    // GetType gives the runtime class, so a subclass of BasicObject reports its
                    // own name rather than BasicObject.
                    string objectType = obj.GetType().Name;

                    Console.Log("Type of the object is " + objectType, this);
                    // The comparison ignores case because both sides are lowercased before
                    // comparing.
                    if (Expressions.ConvertObjectClassName(objectType).ToLower() == type.ToLower())
                    {
                        _result = true;
                        chosenSelector = "y";
                    }
                }
            }

            parameters.SetSocketData(RESULT, _result.ToString());

            DoNext(mainEvent);
        }
    }
}
