/*
 * Five comparison actions each read two numbers from the "A" and "B" sockets and compare them with
 * one operator. Each sets chosenSelector to "y" when the comparison holds and to "n" otherwise,
 * which branches the flow. Every class first calls the base DoAction, then parses both sockets
 * through Expressions.StringToFloat, then picks the selector, and last passes control on with
 * DoNext on mainEvent. The five classes differ only in the operator: ==, >=, >, <= and <.
 */
using UnityEngine;
using UnityEngine.UI;
using GalvoVo;

namespace GalvoVo.Actions
{
	/// <summary>
	/// Uses exact float equality, so the two parsed values must match exactly: A = 2 with B = 2
	/// gives "y", and A = 2 with B = 2.5 gives "n".
	/// </summary>
	public class Equals : BasicAction
	{
		const string NUMBER_A = "A";
		const string NUMBER_B = "B";
		
		float _numberA;
		float _numberB;

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);
			_numberA = Expressions.StringToFloat (parameters.GetSocketData (NUMBER_A, null));
			_numberB = Expressions.StringToFloat (parameters.GetSocketData (NUMBER_B, null));

			if(_numberA == _numberB) {
				chosenSelector = "y";
			} else {
				chosenSelector = "n";
			}
			// The selector is assigned before DoNext is called, so it is already set when the flow
			// moves on.
			DoNext (mainEvent);
		}
	}

	public class GreaterOrEqual : BasicAction
	{
		const string NUMBER_A = "A";
		const string NUMBER_B = "B";
		
		float _numberA;
		float _numberB;

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);
			_numberA = Expressions.StringToFloat (parameters.GetSocketData (NUMBER_A, null));
			_numberB = Expressions.StringToFloat (parameters.GetSocketData (NUMBER_B, null));

			// Ties count as a match: A = 3 with B = 3 gives "y" here but "n" in GreaterThan.
			if(_numberA >= _numberB) {
				chosenSelector = "y";
			} else {
				chosenSelector = "n";
			}
			DoNext (mainEvent);
		}
	}

	public class GreaterThan : BasicAction
	{
		const string NUMBER_A = "A";
		const string NUMBER_B = "B";
		
		float _numberA;
		float _numberB;

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);
			_numberA = Expressions.StringToFloat (parameters.GetSocketData (NUMBER_A, null));
			_numberB = Expressions.StringToFloat (parameters.GetSocketData (NUMBER_B, null));

			// Strict comparison: A = 3 with B = 3 gives "n", and A = 4 with B = 3 gives "y".
			if(_numberA > _numberB) {
				chosenSelector = "y";
			} else {
				chosenSelector = "n";
			}
			DoNext (mainEvent);
		}
	}

	public class LessOrEqual : BasicAction
	{
		const string NUMBER_A = "A";
		const string NUMBER_B = "B";
		
		float _numberA;
		float _numberB;

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);
			_numberA = Expressions.StringToFloat (parameters.GetSocketData (NUMBER_A, null));
			_numberB = Expressions.StringToFloat (parameters.GetSocketData (NUMBER_B, null));

			// A = 3 with B = 3 gives "y", and A = 4 with B = 3 gives "n".
			if(_numberA <= _numberB) {
				chosenSelector = "y";
			} else {
				chosenSelector = "n";
			}
			DoNext (mainEvent);
		}
	}

	public class LessThan : BasicAction
	{
		const string NUMBER_A = "A";
		const string NUMBER_B = "B";
		
		float _numberA;
		float _numberB;

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);
			_numberA = Expressions.StringToFloat (parameters.GetSocketData (NUMBER_A, null));
			_numberB = Expressions.StringToFloat (parameters.GetSocketData (NUMBER_B, null));

			// Strict comparison: equal values give "n", and A = 2 with B = 3 gives "y".
			if(_numberA < _numberB) {
				chosenSelector = "y";
			} else {
				chosenSelector = "n";
			}
			DoNext (mainEvent);
		}
	}
}
