/*
 * Compares the text in sockets "a" and "b" and writes the outcome to "Result", then continues
 * along mainEvent. The comparison is case-sensitive when "Sensitive" parses as true.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class CompareText : BasicAction
    {
        #region inputs
        private const string A = "a";
		private const string B = "b";
        private const string SENSITIVE = "Sensitive";
        #endregion

        #region outputs
        private const string RESULT = "Result";
        #endregion

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);
           
			string _a = parameters.GetSocketData(A);
			string _b = parameters.GetSocketData(B);
			bool sensitive = Expressions.StringToBool(parameters.GetSocketData(SENSITIVE));
			
			bool result = false;

			// In sensitive mode the comparison is exact, so "Abc" versus "abc" gives false.
			if(sensitive)
			{
				if(_a == _b)
					result = true;
				else
					result = false;
			}
			else
			{
				// Both strings are lowercased with the current culture before comparing, so "Abc"
				// versus "ABC" gives true.
				if(_a.ToLower() == _b.ToLower())
					result = true;
				else
					result = false;	
			}
			
			parameters.SetSocketData(RESULT, result.ToString());

			DoNext(mainEvent);
        }
    }
}
