/*
 * Works out the Euler angles an object would need, relative to the PlatformManager's transform, to
 * face from the Eye point toward the Target point, and writes them to X, Y and Z. It does this by
 * building two throwaway GameObjects under that transform, turning one toward the other with
 * LookAt, and reading its localEulerAngles before destroying both.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalvoVo.Actions
{
    /// <summary>
    /// GetRequiredRotationForLookXYZ
    /// </summary>
    public class GetRequiredRotationForLookXYZ : BasicAction
    {
        private const string EYE = "Eye";
        private const string TARGET = "Target";
        private const string X = "X";
        private const string Y = "Y";
        private const string Z = "Z";

        /// <summary>
        /// DoAction
        /// </summary>
        /// <param name="parentCondition">parentCondition</param>
        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

			GameObject temporaryParent = new GameObject();
			// Parenting under the PlatformManager makes the localEulerAngles read below relative
			// to that transform rather than to world space.
			temporaryParent.transform.SetParent(OMap.Get<PlatformManager>().gameObject.transform);
			temporaryParent.transform.position = Expressions.StringToVector3(parameters.GetSocketData(EYE));
			GameObject temporaryTarget = new GameObject();
			temporaryTarget.transform.SetParent(OMap.Get<PlatformManager>().gameObject.transform);
			temporaryTarget.transform.position = Expressions.StringToVector3(parameters.GetSocketData(TARGET));
			temporaryParent.transform.LookAt(temporaryTarget.transform.position);
			Vector3 lookZero = temporaryParent.transform.localEulerAngles;
			GameObject.Destroy(temporaryParent);
			GameObject.Destroy(temporaryTarget);
						
			// Six fixed decimals, so 45 degrees is written as "45.000000"; Unity reports these
			// angles in the 0 to 360 range.
			string x = lookZero.x.ToString("F6");
			string y = lookZero.y.ToString("F6");
			string z = lookZero.z.ToString("F6");

            parameters.SetSocketData(X, x);
            parameters.SetSocketData(Y, y);
            parameters.SetSocketData(Z, z);

            DoNext(mainEvent);
        }
    }
}
