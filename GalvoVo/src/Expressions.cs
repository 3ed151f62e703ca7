using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalvoVo
{
    /// <summary>
    /// String-to-value conversions for saved scene and logic data. The lookup tables are empty
    /// until InitClassStrings runs.
    /// </summary>
    public static class Expressions
    {
        static Dictionary<string, string> classesStrings;
        static Dictionary<string, string> objectTypes;
        public static List<char> invalidChars;
        
        /// <summary>
        /// return a Vector3? point in world space of a MathObject clicked in screen space
        /// </summary>
        public static Vector3? GetMouseTouchObjectPoint()
        {
            RaycastHit hit;

            // Hits any collider under the mouse through Camera.main. Returns null when nothing is
            // hit.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
            {
                Console.Log(hit.point.ToString(), "[Expressions]", LogLevel.Engine);
                return hit.point;

            }

            return null;
        }

        /// <summary>
        /// Convert String of Vector3 (x,y,z) to Unity Vector3 data
        /// </summary>
        public static Vector3 StringToVector3(string rawVector)
        {
            // The first and last characters are always dropped, so "(1,2,3)" works but "1,2,3"
            // becomes ",2,". Any failure, including null or fewer than three parts, gives
            // Vector3.zero.
            try
            {
                //remove the parentheseses from the edges
                //x,y,z
                //(x,y,z)

                string[] values = rawVector.Substring(1, rawVector.Length - 2).Split(',');
                // float.Parse uses the current culture.
                return new Vector3(float.Parse(values[0]), float.Parse(values[1]), float.Parse(values[2]));
            }
            catch
            {}

            return Vector3.zero;
        }

        /// <summary>
        /// Convert string to bool
        /// </summary>
        public static bool StringToBool(string rawBool)
        {
            // Only "true" in any case gives true, and every other string gives false. Null is not
            // accepted.
            if(rawBool.ToLower() =="true" )
            {
                return true;
            } else
            {
                return false;
            }
        }

        /// <summary>
        /// Convert string to rgb Color
        /// </summary>
        public static UnityEngine.Color NoUnityStringToColor(string rawColor)
        {
            // Empty or null input is white before RGBColor is involved.
            if (string.IsNullOrEmpty(rawColor)) return Color.white;

            var color = new RGBColor();
            color.FromStringWithAlpha(rawColor);

            return color.ToUnityColor();
        }

        /// <summary>
        /// Convert string to rgb Color
        /// </summary>
        public static Color StringToColor(string rawColor)
        {
            if (string.IsNullOrEmpty(rawColor)) return Color.white;
            // Drops everything up to the first '(' and a trailing ')', so "RGBA(1, 0, 0, 1)"
            // becomes "1, 0, 0, 1". Without '(' the whole string is kept.
            rawColor = rawColor.Substring(rawColor.IndexOf('(') + 1).TrimEnd(')');

            string[] values = rawColor.Split(',');

            // Alpha is required. Three components log an error and give white.
            if(values.Length < 4) {
                Console.LogError("Invalid color to parse " + rawColor, "[Expressions]");
                return Color.white;
            }

            //HACK: Implemented alpha in the data itself
            return new Color(StringToFloat(values[0]), StringToFloat(values[1]), StringToFloat(values[2]), StringToFloat(values[3]));
        }

        /// <summary>
        /// Convert string to float
        /// </summary>
        public static float StringToFloat(string rawNumber)
        {
            try
            {
                // Uses the current culture. Null gives 0, and any parse failure also falls through
                // to 0.
                return Convert.ToSingle(rawNumber);

            } catch
            {}

            return 0.0f;
        }

        /// <summary>
        /// Convert string to unity worldspace
        /// 0 global; 1 local
        /// </summary>
        public static Space StringToWorldSpace(string rawWorldSpace)
        { if (rawWorldSpace.Equals("Global"))
            {
                // Only the exact, case-sensitive "Global" maps to World. Anything else, "global"
                // included, is Self.
                return Space.World;
            } else
            {
                return Space.Self;
            }
        }

        /// <summary>
        /// Convert string to VectorType
        /// </summary>
        public static VectorType StringToVectorType(string rawVectorType)
        {
            // Case-sensitive exact match. Any unknown string is Vector.
            if (rawVectorType.Equals("Object"))
            {
                return VectorType.Object;
            } else if (rawVectorType.Equals("XYZ"))
            {
                return VectorType.XYZ;
            } else if (rawVectorType.Equals("Scalar"))
            {
                return VectorType.Scalar;
            } else 
            return VectorType.Vector;
        }

        /// <summary>
        /// Convert string to CameraClearFlag enum
        /// Defaults to SolidColor
        /// </summary>
        public static CameraClearFlags stringToCameraClearFlags(string rawCameraClearFlags)
        {
            // Only Skybox is recognised, case-insensitively. Everything else, including empty
            // input, is SolidColor.
            if (string.IsNullOrEmpty(rawCameraClearFlags))
            {
                return CameraClearFlags.SolidColor;
            } else if (rawCameraClearFlags.ToLower()==CameraClearFlags.Skybox.ToString().ToLower())
            {
                return CameraClearFlags.Skybox;
            } else
            {
                return CameraClearFlags.SolidColor;
            }
        }

        public static LightType StringToLightType(string rawLightType)
        {
            Console.Log("converting light type from " + rawLightType, "[Expressions]", LogLevel.Scene);
            // Point and Spot match case-insensitively. Every other name, "Area" included, falls
            // back to Directional.
            if (rawLightType.ToLower() == LightType.Point.ToString().ToLower())
            {
                return LightType.Point;
            }
            else if (rawLightType.ToLower() == LightType.Spot.ToString().ToLower())
            {
                return LightType.Spot;
            } else
            {
                return LightType.Directional;
            }

        }

        /// <summary>
        /// Convert hex string to rgb 
        /// </summary>
        public static Color hexToRgb(string hex)
        {
            if (string.IsNullOrEmpty(hex)) return Color.black;

            // Accepts the hex with or without '#'.
            if (!hex.StartsWith("#")) //add # for proper parsing, if not existing
                hex = "#" + hex;

            // Keeps the six digits after '#', so "#FF8000CC" ignores "CC" and gives (255, 128, 0).
            // Fewer than six digits or a non-hex digit throws.
            hex = hex.Substring(1, 6); // remove the alpha
            byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
            byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
            byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
            return new Color32(r, g, b, (byte)(255)); //fully opaque alpha
        }


        /// <summary>
        /// Convert anchor keyword to numbers for Setting of RectTransform.Anchor in 2d
        /// </summary>
        public static Vector2 AnchorToNumbers(string anchorType)
        {
            // Case-insensitive. Values are normalised anchors with (0,0) at the bottom left, and
            // any unknown keyword, "center" included, gives the middle.
            switch (anchorType.ToLower())
            {
                case "topleft":
                    return new Vector2(0f, 1f);

                case "top":
                    return new Vector2(0.5f, 1f);

                case "topright":
                    return new Vector2(1f, 1f);

                case "left":
                    return new Vector2(0f, 0.5f);

                case "right":
                    return new Vector2(1f, 0.5f);

                case "bottomleft":
                    return new Vector2(0f, 0f);

                case "bottom":
                    return new Vector2(0.5f, 0f);


                case "bottomright":
                    return new Vector2(1f, 0f);

                default:
                    return new Vector2(0.5f, 0.5f);
            }
        }

        /// <summary>
        /// classes to string mapping
        /// </summary>
        public static void InitClassStrings()
        {
            // Must run before ParseClassString, ConvertObjectClassName and IsCharInvalid. Values
            // must equal class names under GalvoVo.Actions or GalvoVo.Conditions, because
            // LoadNodeData builds type names from them. Calling again replaces the tables.
            classesStrings = new Dictionary<string, string>();
            classesStrings.Add("A=B?", "Equals");
            classesStrings.Add("A>B?", "GreaterThan");
            classesStrings.Add("A<B?", "LessThan");
            classesStrings.Add("A>=B?", "GreaterOrEqual");
            classesStrings.Add("A<=B?", "LessOrEqual");
            classesStrings.Add("AnimationPlaying?", "IsAnimationPlaying");
            classesStrings.Add("IsAudioPlaying?", "IsAudioPlaying");
            classesStrings.Add("IsVideoPlaying?", "IsVideoPlaying");
            classesStrings.Add("IsTrue?", "IsBoolTrue");
            classesStrings.Add("TextEmpty?", "IsTextEmpty");
            classesStrings.Add("TextContains?", "TextContains");
            classesStrings.Add("aANDb", "AAndB");
            classesStrings.Add("aORb", "AOrB");
            classesStrings.Add("aXORb", "AXorB");

            objectTypes = new Dictionary<string, string>();
      
            objectTypes.Add("Video3DObject", "3D Video");
            objectTypes.Add("Video2DObject", "2D Video");
            objectTypes.Add("Sound3DObject", "3D sound");
            objectTypes.Add("SoundObject", "2D Sound");
            objectTypes.Add("MeshObject", "3D Model");
            objectTypes.Add("Text3DObject", "3D Text");
            objectTypes.Add("Text2DObject", "2D Text");
            objectTypes.Add("Picture3DObject", "3D Picture");
            objectTypes.Add("Picture2DObject", "2D Picture");
            objectTypes.Add("LightObject", "Light");
            objectTypes.Add("", "");


            invalidChars = new List<char>();
            invalidChars.Add('?');
            invalidChars.Add('=');
            invalidChars.Add('&');
        }

        /// <summary>
        /// parse the name of the leftmost math object based on the string representation shown in the tag control node, used in grid display purposes
        /// </summary>
        public static string ParseClassString(string name)
        {
            // Names with no entry pass through unchanged, so a node name that already equals its
            // class name needs no entry.
            if (classesStrings.ContainsKey(name)) // if key exists, get translation from keyword-pairs
            {
                return classesStrings[name];
            }
            else
            { // return directly if no pair
                return name;
            }
        }

        /// <summary>
        /// converts scene objects classtype to strings
        /// </summary>
        public static string ConvertObjectClassName(string name)
        {
            if (objectTypes.ContainsKey(name))
            {
                return objectTypes[name];
            }

            return name;
        }

        /// <summary>
        /// Check if character is invalid as name. usually used for file names only
        /// </summary>
        public static bool IsCharInvalid(char c)
        {
            // Only '?', '=' and '&' are rejected.
            for (int i = 0; i < invalidChars.Count; i++)
            {
                if (c==invalidChars[i])
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// add file protocol for local files only, use only for url building
        /// </summary>
        public static string MakeLocalLinkFile(string originalLink)
        {
            Console.Log("Localizing Link: " + originalLink, "[Expressions]");

            if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
            {
                 return "file:///"+ originalLink;          
            }
           

            if (!originalLink.Contains("://"))
            {
                originalLink = "file://" + originalLink;
                
            }

            return originalLink;
        }
    }
}
