/*
 * Round-trip self-check for PackageEncryptor at Start: it builds a semicolon-joined string of a
 * fixed prefix, a fresh GUID and the short date, encrypts it, decrypts the result and splits it
 * back apart, logging each stage.
 */
using UnityEngine;
using GalvoVo;
using System;

#pragma warning disable
public class CheckEncryptor : MonoBehaviour {

    public static string stringToEncrypt;

    void Start () {
        stringToEncrypt = "356457yrhy45rh6hhh45" + ";" + Guid.NewGuid().ToString() + ";" + DateTime.Now.ToShortDateString();
        string encryptedTarget = PackageEncryptor.EncryptString(stringToEncrypt);
        Debug.Log(string.Format("<color=teal>Encrypted Base64 String: {0}</color>", encryptedTarget));

        string decryptedTarget = PackageEncryptor.DecryptTargetString(encryptedTarget);
        Debug.Log(string.Format("<color=green>Decrypted String: {0}</color>", decryptedTarget));

        var stringArray = PackageEncryptor.GetDelimitedStrings(decryptedTarget);
        // Two separators in the input mean a clean round trip yields exactly three parts; any
        // other count is logged as an error.
        if (stringArray.Length == 3)
        {
            Debug.Log(string.Format("<color=gray>The Delimited Strings: {0}, {1}, {2}</color>", stringArray[0], stringArray[1], stringArray[2]));
        }
        else
        {
            Debug.Log(string.Format("<color=black>{0}</color>", "error trying to get strings"));
        }
    }
}
