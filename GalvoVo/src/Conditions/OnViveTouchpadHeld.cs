/*
 * Writes the event data's text form into ControllerIndex, then runs the condition's actions and
 * returns their result.
 */
namespace GalvoVo.Conditions
{
	public class OnViveTouchpadHeld : BasicCondition
	{
		private const string CONTROLLER = "ControllerIndex";

		public override void InitCondition ()
		{
			base.InitCondition ();
		}

		public override bool RunEvent(BasicObject sender, object data1 = null, bool data2 = false)
		{
			parameters.SetSocketData (CONTROLLER, data1.ToString (), this);

			return DoAction ();
		}
	}
}
