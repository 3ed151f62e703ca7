/*
 * Passes the "URL" socket text unchanged to Application.OpenURL, then continues along mainEvent
 * without writing any result.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class OpenURL : BasicAction
    {

        #region inputs
        private const string TEXT = "URL";
        #endregion

        #region outputs
        #endregion

        /*constructors*/

        /*properties*/

        /*public methods*/

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            string _text = parameters.GetSocketData(TEXT);
            Application.OpenURL(_text);
            DoNext(mainEvent);
        }

        /*private methods*/
    }

}
