/*
 * Delay node. It parses "Seconds", and for a positive value creates a GameObject with an
 * ActionDelayObject, gives it this action as sender and the delay as time, and starts it with
 * Delay(). A zero or negative value continues along mainEvent at once. chosenSelector is set to
 * "done" on both paths.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class WaitForSeconds : BasicAction
    {
        #region inputs
        private const string SECONDS = "Seconds";
        #endregion

        #region outputs
        #endregion

        private bool _initialized;
        private float _startingSeconds;


        /*constructors*/

        /*properties*/

        /*public methods*/

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            if (!_initialized)
            {
                string _seconds = parameters.GetSocketData(SECONDS);
                try
                {
                    // Convert.ToSingle parses with the current culture, and a null string converts
                    // to 0, which takes the immediate path. Text it cannot parse lands in the
                    // catch, which only logs and never calls DoNext.
                    _startingSeconds = System.Convert.ToSingle(_seconds);

                    if (_startingSeconds > 0)
                    {
                        chosenSelector = "done";
                        // The helper object is named after the delay, so 1.5 seconds gives
                        // "delay_seconds_1.5".
                        GameObject temp = new GameObject("delay_seconds_" + _startingSeconds.ToString());

                        ActionDelayObject delayObj = temp.AddComponent<ActionDelayObject>();

                        delayObj.sender = this;
                        delayObj.sourceObject = null;
                        delayObj.time = _startingSeconds;
                        delayObj.Delay();
                    }
                    else
                    {
                        chosenSelector = "done";
                        DoNext(mainEvent);
                    }
                }
                catch
                {
                    Console.Log("Could not convert string to seconds", this, LogLevel.Everything);
                }
            }
        }

        /*private methods*/
    }
}
