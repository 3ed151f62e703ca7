/*
 * Stores data1 as text in the Name socket and fires the linked action whenever RunEvent is pushed;
 * data1 must not be null.
 */
using System;
using UnityEngine;

namespace GalvoVo.Conditions
{
    public class ImageTargetFound : BasicCondition
    {
        private const string NAME = "Name";
        public override void InitCondition()
        {
            base.InitCondition();
        }

        public override bool RunEvent(BasicObject sender, object data1, bool data2)
        {
            Console.Log("Image Target Found " + data1.ToString(), this);
            parameters.SetSocketData(NAME, data1.ToString(), null);
            return DoAction();
        }
    }
}
