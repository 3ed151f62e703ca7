/*
 * Stores data1 as text in the Barcode socket and fires the linked action; data1 must not be null,
 * since ToString is called on it.
 */
using System;
using UnityEngine;

namespace GalvoVo.Conditions
{
    public class BarcodeScanned : BasicCondition
    {
        private const string BARCODE = "Barcode";
        public override void InitCondition()
        {
            base.InitCondition();
        }

        public override bool RunEvent(BasicObject sender, object data1, bool data2)
        {
            Console.Log("BarcodeScanned " + data1.ToString(), this);
            parameters.SetSocketData(BARCODE, data1.ToString(), null);
            return DoAction();
        }
    }
}
