using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Text;
namespace GalvoVo
{
    public static class ExtensionMethods
    {
        

        /// <summary>
        /// Each character Utilities.IsCharAlphaNumeric rejects becomes its UTF-8 bytes as uppercase
        /// %XX: a space becomes "%20" and "é" becomes "%C3%A9". A surrogate pair is encoded as one
        /// symbol, and the i++ skips its low half.
        /// </summary>
        public static string PerformPercentEncoding(this string self)
        {
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < self.Length; i++)
            {
                if (!Utilities.IsCharAlphaNumeric(self[i]))
                {
                    string symbol = char.IsHighSurrogate(self[i]) && i + 1 < self.Length ? self.Substring(i++, 2) : self[i].ToString();
                    foreach (byte b in Encoding.UTF8.GetBytes(symbol))
                        stringBuilder.AppendFormat("%{0:X2}", b);
                }
                else
                {
                    stringBuilder.Append(self[i]);
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Checks if the path exists in the parameter and makes it if it doesnt exist
        /// </summary>
        public static void EnsurePathExists(this string dir)
        {
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
        }


        /// <summary>
        /// retrieve contents of project.json 
        /// </summary>
        public static string GetProjectJSON(this ProjectData self)
        {

            // Returns the text of the first "viewer.obj" item (case-insensitive) whose file
            // exists. Missing files are logged and skipped, and no match gives an empty string.
            foreach (ProjectItem item in self.items)
            {
                if (item.itemType.ToLower().Equals("viewer.obj"))
                {
                    if (!File.Exists(item.storageLink))
                    {
                        Console.LogError("Json file not found in " + item.storageLink, "[GetProjectJSON]");
                        continue;
                    }

                    using (StreamReader r = new StreamReader(item.storageLink))
                    {
                        return r.ReadToEnd();
                    }
                }
            }

            return string.Empty;
        }

        //use this sparingly

        public static void DestroyChildren(this Transform self, bool immediate = false)
        {
            // Walks backwards because DestroyImmediate detaches each child at once and shifts the
            // later indices. Destroy waits until the end of the frame, so forward enumeration
            // still works.
            if (immediate)
            {
                for (int i = self.childCount - 1; i >= 0; i--)
                {
                    GameObject.DestroyImmediate(self.GetChild(i).gameObject);
                }
            }
            else
            {
                foreach (Transform child in self)
                {
                    GameObject.Destroy(child.gameObject);
                }
            }
        }


        /// <summary>
        /// Use .AnyConcrete to check if an IList has meaningful objects in it; checks if there is any member and if these members are not null. Use it if you want to see if SomeClass containing other classes has any meaningful values
        /// </summary>
        public static bool AnyConcrete(this System.Collections.ICollection source)
        {
            // True only when at least one element is non-null. Null or empty input gives false.
            if (source == null || source.Count == 0)
                return false;
            foreach (object x in source)
            {
                if (x != null)
                    return true;
            }
            return false;
        }
    }
}
