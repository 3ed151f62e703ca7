/*
 * Compares the assetID of the first BasicObject resolved from "Object 1" with that of the first
 * resolved from "Object 2". It writes the outcome to "Result" and sets chosenSelector to "y" on a
 * match or "n" otherwise, then continues along mainEvent.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class CompareAssets : BasicAction
    {
        #region inputs
        private const string OBJECT_1 = "Object 1";
        private const string OBJECT_2 = "Object 2";
		#endregion
        #region outputs
		private const string RESULT = "Result";
        #endregion

        /// <summary>
        /// These hold only the lookups of the latest run and are overwritten on every call.
        /// </summary>
        private GameObject[] _first;
        private GameObject[] _second;
        private bool _result;

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            _result = false;
            // Defaults to the no-match branch, so a missing object, missing component or empty id
            // all end as "n" with Result false.
            chosenSelector = "n";

            string _inputCollection1 = parameters.GetSocketData(OBJECT_1);
            string _inputCollection2 = parameters.GetSocketData(OBJECT_2);

            _first = LogicUtilities.GetValidObjects(parentCondition, _inputCollection1);
            _second = LogicUtilities.GetValidObjects(parentCondition, _inputCollection2);

            if (_first != null && _second != null)
            {
                if (_first.Length > 0 && _second.Length > 0)
                {
                    BasicObject obj1 = _first[0].GetComponent<BasicObject>();
                    BasicObject obj2 = _second[0].GetComponent<BasicObject>();

                    if (obj1 != null && obj2 != null)
                    {
						// Two empty ids never count as a match, even though they would compare
						// equal as strings.
						if(!string.IsNullOrEmpty(obj1.assetID) && !string.IsNullOrEmpty(obj2.assetID))
						{
							// This is an ordinal, case-sensitive comparison, so "Tree" and "tree"
							// differ.
							if(obj1.assetID == obj2.assetID)
							{
								_result = true;
								chosenSelector = "y";
							}
						}
                    }
                }
            }

            parameters.SetSocketData(RESULT, _result.ToString());
            DoNext(mainEvent);
        }
    }
}
