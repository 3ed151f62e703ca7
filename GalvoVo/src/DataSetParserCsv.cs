/*
 * ParseDataSet splits the text into non-empty lines and maps the lower-cased header names to
 * column indices. It then turns each following row into one point, with ReadFloat supplying
 * defaults for absent or unreadable fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using GalvoVo;

// Parses a point-cloud data set: a CSV whose header row names the columns x, y, z (required) and name, r, g, b (0-255), size (optional).
// Global namespace: used by both the player (GalvoVo.BiObject) and the Creator (ZenneTra.Creator.Widget3DPointCloud).
public class DataSetParserCsv : MonoBehaviour
{
    public List<WAPointCloud> ParseDataSet(string csv)
    {
        List<WAPointCloud> points = new List<WAPointCloud>();
        // Splitting on both CR and LF while dropping empty entries handles CRLF and LF files alike
        // and skips blank lines.
        string[] lines = csv.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        if (lines.Length == 0)
            return points;

        List<string> header = new List<string>();
        foreach (string column in lines[0].Split(','))
            header.Add(column.Trim().ToLower());

        // IndexOf gives -1 for a missing column, which ReadFloat treats as missing; if a name
        // appears twice, the first column wins.
        int x = header.IndexOf("x"), y = header.IndexOf("y"), z = header.IndexOf("z");
        int name = header.IndexOf("name"), r = header.IndexOf("r"), g = header.IndexOf("g"), b = header.IndexOf("b"), size = header.IndexOf("size");
        if (x < 0 || y < 0 || z < 0)
        {
            Debug.LogError("Data set has no x, y, z columns in its header: " + lines[0]);
            return points;
        }

        for (int i = 1; i < lines.Length; i++)
        {
            string[] fields = lines[i].Split(',');
            WAPointCloud point = new WAPointCloud();
            point.position = new Vector3(ReadFloat(fields, x, 0f), ReadFloat(fields, y, 0f), ReadFloat(fields, z, 0f));
            // i counts data rows after the header, so an unnamed first row becomes "Point 1".
            point.name = name >= 0 && name < fields.Length ? fields[name].Trim() : "Point " + i;
            // Missing colour columns default to 255, giving an opaque white point.
            point.color = new Color32((byte)ReadFloat(fields, r, 255f), (byte)ReadFloat(fields, g, 255f), (byte)ReadFloat(fields, b, 255f), 255);
            point.size = ReadFloat(fields, size, 1f);
            points.Add(point);
        }

        Debug.Log("Parsed " + points.Count + " points from data set");
        return points;
    }

    static float ReadFloat(string[] fields, int index, float missing)
    {
        float value;
        // Invariant culture reads "1.5" as a decimal on any device locale; e.g. the row "1,2"
        // under the header x,y,z reads z as missing, so 0.
        if (index < 0 || index >= fields.Length || !float.TryParse(fields[index].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            return missing;
        return value;
    }
}
