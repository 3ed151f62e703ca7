/*
 * Reads comma-separated trigger-started data, storing field 0 as ControllerIndex and field 3 as
 * Pressure while skipping fields 1 and 2. It then runs the actions and returns their result.
 */
namespace GalvoVo.Conditions
{
	public class OnViveControllerSensitiveTriggerStarted : BasicCondition
	{
		private const string CONTROLLER = "ControllerIndex";
		private const string NUMBER = "Pressure";

		public override void InitCondition ()
		{
			base.InitCondition ();
		}

		public override bool RunEvent(BasicObject sender, object data1 = null, bool data2 = false)
		{
			string[] array = data1.ToString ().Split (new char[]{ ',' });

			parameters.SetSocketData (CONTROLLER, array [0], this);
			parameters.SetSocketData (NUMBER, array [3], this);

			return DoAction ();
		}
	}
}
