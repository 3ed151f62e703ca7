/*
 * Handles collision-started data of the form "controller,object". For example, "1,Cube" sets
 * ControllerIndex to "1" and Object to "Cube". It then runs the actions and returns their result,
 * and any further fields are ignored.
 */
namespace GalvoVo.Conditions
{
	public class OnControllerCollisionStarted : BasicCondition
	{
		private const string CONTROLLER = "ControllerIndex";
		private const string OBJECT = "Object";

		public override void InitCondition ()
		{
			base.InitCondition ();
		}

		public override bool RunEvent(BasicObject sender, object data1 = null, bool data2 = false)
		{
			string[] array = data1.ToString().Split (new char[]{ ',' });

			parameters.SetSocketData (CONTROLLER, array [0], this);
			parameters.SetSocketData (OBJECT, array [1], this); 

			return DoAction ();
		}
	}
}
