/*
 * Runs the base action step and passes straight on to mainEvent without reading or writing any
 * socket.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class DisconnectGem : BasicAction
    {
        #region inputs
        #endregion

        #region outputs
        #endregion

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            DoNext(mainEvent);
        }
    }
}
