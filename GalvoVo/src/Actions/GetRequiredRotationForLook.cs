/*
 * Computes the Euler angles a transform needs in order to face Target from Eye. It places two
 * temporary objects under the PlatformManager's object, turns the eye with LookAt, reads the eye's
 * angles and destroys both helpers. The angles go to X, Y, Z and Rotation with four decimals.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class GetRequiredRotationForLook : BasicAction
    {
        
        private const string EYE        = "Eye";
        private const string TARGET     = "Target";
        private const string ROTATION   = "Rotation";
        private const string X = "X";
        private const string Y = "Y";
        private const string Z = "Z";

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);
            GameObject eye = new GameObject();
            eye.transform.SetParent(OMap.Get<PlatformManager>().gameObject.transform);
            // The position is assigned after parenting and through transform.position, so Eye and
            // Target are taken as world coordinates.
            eye.transform.position = Expressions.StringToVector3(parameters.GetSocketData(EYE));

            GameObject target = new GameObject();
            target.transform.SetParent(OMap.Get<PlatformManager>().gameObject.transform);
            target.transform.position = Expressions.StringToVector3(parameters.GetSocketData(TARGET));

            eye.transform.LookAt(target.transform.position);
            // The angles are local to the PlatformManager's transform; with an unrotated parent,
            // an eye at the origin facing (1, 0, 0) gives a Y of 90.
            Vector3 rot = eye.transform.localEulerAngles;
            // Destroy defers removal to the end of the frame, but rot has already been copied into
            // a value.
            GameObject.Destroy(eye);
            GameObject.Destroy(target);

            parameters.SetSocketData(X, rot.x.ToString("F4"));
            parameters.SetSocketData(Y, rot.y.ToString("F4"));
            parameters.SetSocketData(Z, rot.z.ToString("F4"));
            parameters.SetSocketData(ROTATION, rot.ToString("F4")); 
            DoNext(mainEvent);

        }
    }
}
