/*
 * Loads the scene at the index given by "Number" by storing it in
 * PlatformManager.currentSceneIndex and calling PlatformManager.instance.LoadScene, then continues
 * along mainEvent.
 */
using UnityEngine;

/*
 * scene action
 * 
 */

namespace GalvoVo.Actions
{
    public class OpenSceneByIndex : BasicAction
    {
        #region inputs
        private const string NUMBER = "Number";
        #endregion

        #region outputs
        #endregion

        /*constructors*/

        /*properties*/
        /*public methods*/

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            float _number = Expressions.StringToFloat(parameters.GetSocketData(NUMBER));

            // The float is compared with the scene count before conversion. With 3 scenes, 1.4
            // passes and Convert.ToInt32 rounds it to 1, and halves round to even, so 0.5 becomes
            // 0.
            if (PlatformManager.fullProjectData.scenes.Count > _number)
            {
                PlatformManager.currentSceneIndex = System.Convert.ToInt32(_number);
                PlatformManager.instance.LoadScene(PlatformManager.currentSceneIndex);
            }
            DoNext(mainEvent);
        }

        /*private methods*/
    }
}
