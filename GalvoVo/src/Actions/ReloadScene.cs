/*
 * Reloads the scene whose index is held in PlatformManager.currentSceneIndex by calling
 * PlatformManager.instance.LoadScene, then continues along mainEvent. It reads no sockets.
 */
using UnityEngine;

/*
 * scene action
 * 
 */

namespace GalvoVo.Actions
{
    public class ReloadScene : BasicAction
    {
        #region inputs
        #endregion

        #region outputs
        #endregion

        /*constructors*/

        /*properties*/

        /*public methods*/

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);
            PlatformManager.instance.LoadScene(PlatformManager.currentSceneIndex);

            DoNext(mainEvent);
        }

        /*private methods*/
    }
}
