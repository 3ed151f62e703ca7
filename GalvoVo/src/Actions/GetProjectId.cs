/*
 * Writes the projectId of PlatformManager's targetProject, fetched through OMap.Get, to
 * "ProjectId". An empty or null id leaves the socket unwritten and logs an error, and control
 * continues along mainEvent either way.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class GetProjectId : BasicAction
    {
        #region inputs
        #endregion

        #region outputs
        private const string ID = "ProjectId";
        #endregion

        /*constructors*/

        /*properties*/

        /*public methods*/

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            if (!string.IsNullOrEmpty(OMap.Get<PlatformManager>().targetProject.projectId))
            {
                parameters.SetSocketData(ID, OMap.Get<PlatformManager>().targetProject.projectId);
            }
            else
            {
                Console.LogError("Could not get project id", this);
            }

            DoNext(mainEvent);
        }
    }
}
