/*
 * Stores the first comma-separated field of the event data as ControllerIndex, ignores the
 * remaining fields and runs the actions.
 */
namespace GalvoVo.Conditions
{
	public class OnViveControllerSensitiveTriggerEnded : BasicCondition
	{
		private const string CONTROLLER = "ControllerIndex";

		public override void InitCondition ()
		{
			base.InitCondition ();
		}

		public override bool RunEvent(BasicObject sender, object data1 = null, bool data2 = false)
		{
			string[] array = data1.ToString ().Split (new char[]{ ',' });

			parameters.SetSocketData (CONTROLLER, array [0], this);

			return DoAction ();
		}
	}
}
