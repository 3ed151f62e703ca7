/*
 * Looks up the scene named by "Name" in PlatformManager.fullProjectData.scenes, stores its index
 * in PlatformManager.currentSceneIndex, and asks PlatformManager.instance to load it. Control then
 * continues along mainEvent.
 */
using UnityEngine;
namespace GalvoVo.Actions
{
    public class LoadSceneByName : BasicAction
    {
        #region inputs
        private const string NAME = "Name";
        #endregion

        #region outputs
        #endregion

        /*constructors*/

        /*properties*/

        /*public methods*/

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            string temp = parameters.GetSocketData(NAME);
            Console.Log("trying to load scene " + temp, this, LogLevel.Everything);

            for (int i = 0; i < PlatformManager.fullProjectData.scenes.Count; i++)
            {
                // Names must match exactly and case-sensitively. The loop does not break, so each
                // scene with that name triggers a load and the last one's index stays in
                // currentSceneIndex. No match loads nothing.
                if (PlatformManager.fullProjectData.scenes[i].sceneName == temp)
                {

                    PlatformManager.currentSceneIndex = i;
                    PlatformManager.instance.LoadScene(PlatformManager.currentSceneIndex);
                }
            }

            DoNext(mainEvent);
        }
    }
}
