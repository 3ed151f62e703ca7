/*
 * Runs its actions only when the pressed button matches the one configured in the ButtonName
 * socket.
 */
namespace GalvoVo.Conditions
{
	public class OnViveControllerButtonStarted : BasicCondition
	{
		private const string CONTROLLER = "ControllerIndex";
		private const string BUTTON = "ButtonName";

		public override void InitCondition ()
		{
			base.InitCondition ();
		}

		public override bool RunEvent(BasicObject sender, object data1 = null, bool data2 = false)
		{
			string[] array = data1.ToString ().Split (new char[]{ ',' });

			string name = parameters.GetSocketData (BUTTON);
			string name2 = array [1];

			// The comparison ignores case, so a configured "Grip" matches data "1,GRIP"; a
			// mismatch returns false and leaves ControllerIndex untouched.
			if (name.ToLower () == name2.ToLower ()) {
				parameters.SetSocketData (CONTROLLER, array [0], this);

				return DoAction ();
			} else {
				return false;
			}
		}
	}
}
