/*
 * Builds a random string of the requested length and writes it to Result. The characters come from
 * lowercase letters and digits, plus uppercase letters when Caps is true. Each character is chosen
 * from four bytes of cryptographic randomness, and the chain continues afterwards.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;

namespace GalvoVo.Actions {
    public class RandomId : BasicAction {

        private const string LENGTH = "Length";
        private const string CAPS = "Caps";
        private const string RESULT = "Result";
        private const string LOWER_CASE = "abcdefghijklmnopqrstuvwxyz";
        private const string UPPER_CASE = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private const string NUMBERS = "1234567890";

        public override void DoAction(BasicCondition parentCondition) {
            base.DoAction(parentCondition);

            // The float input is rounded to the nearest integer, so 7.6 gives 8. A length of zero
            // yields an empty string.
            int length = Mathf.RoundToInt(Expressions.StringToFloat(parameters.GetSocketData(LENGTH, parentCondition)));
            bool caps = Expressions.StringToBool(parameters.GetSocketData(CAPS, parentCondition));

            // This gives 36 characters by default, or 62 with capitals.
            string chars = LOWER_CASE + NUMBERS;

            if (caps) {
                chars += UPPER_CASE;
            }

            var stringChars = new char[length];
            var random = new RNGCryptoServiceProvider();
            var buffer = new byte[4];

            for(int i = 0; i < length; i++) {
                random.GetBytes(buffer);
                uint value = BitConverter.ToUInt32(buffer, 0);
                // The 32-bit value is reduced modulo the alphabet size. For example, 100 % 36 =
                // 28, which picks the digit '3' from the 36-character set.
                stringChars[i] = chars[(int)(value % (uint)chars.Length)];
            }

            var finalString = new String(stringChars);

            parameters.SetSocketData(RESULT, finalString, null);

            DoNext(mainEvent);
        }
    }
}
