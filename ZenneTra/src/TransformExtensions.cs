using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// A few useful extensions methods for Transforms in Unity
/// </summary>
/// <see href="http://wiki.unity3d.com/index.php?title=TransformExtensions">official Unity wiki</see>
public static class TransformExtensions
{
    /// <summary>
    /// A destroy wrapper than ensures all of the children on 
    /// the input transform are also destroyed. Unity does not do
    /// this automatically.
    /// </summary>
    /// <param name="self">The transform myself</param>
    public static void DestroyChildren(this Transform self)
    {
        // Destroy is deferred to the end of the frame, so the children stay in place while this
        // loop iterates forward.
        foreach (Transform child in self)
        {
            GameObject.Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// A destroy immediate wrapper than ensures all of the children on 
    /// the input transform are also destroyed. Unity does not do
    /// this automatically.
    /// </summary>
    /// <param name="self">The transform myself</param>
    public static void DestroyChildrenImmediate(this Transform self)
    {
        // DestroyImmediate removes the child at once, so walk backwards to keep the remaining
        // indices valid.
        for (int i = self.childCount - 1; i >= 0; i--)
        {
            GameObject.DestroyImmediate(self.GetChild(i).gameObject);
        }
    }

    public static int GetChildIndex(this Transform self, Transform child)
    {
        for(int i = 0; i < self.childCount; i++)
        {
            if(self.GetChild(i) == child)
                return i;
        }
        // Returns -1 when child is not a direct child of self.
        return -1;
    }

    /// <summary>
    /// Combines a list of strings to a CSV string
    /// </summary>
    /// <param name="self">The list of strings to combine</param>
    /// <param name="separator">The separation character i.e. "," "\t" etc</param>
    /// <returns>A string containing the joined elements</returns>
    public static string ToCSV(this IList self, char separator)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        foreach (var val in self)
        {
            sb.Append(val.ToString());
            sb.Append(separator);
        }

        //to remove extra last separator
        if (sb.Length > 0)
            sb.Remove(sb.Length - 1, 1);

        // An empty list gives an empty string; [1,2] with ',' gives "1,2".
        return sb.ToString();
    }

    /// <summary>
    /// True only if at least one entry is non-null; a null or empty list gives false.
    /// </summary>
    public static bool AnyConcrete(this IList self)
    {
        if (self == null || self.Count == 0)
        {
            return false;
        }
        for (int i = 0; i < self.Count; i++)
        {
            if (self[i] != null)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Component-wise product: (1,2,3) and (4,5,6) give (4,10,18).
    /// </summary>
    public static Vector3 MultiplyVectors(this Vector3 self, Vector3 other)
    {
        return new Vector3(self.x * other.x, self.y * other.y, self.z * other.z);
    }
}
