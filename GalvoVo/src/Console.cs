/*
 * Writes tagged, coloured messages to the Unity log, keeps a copy of them in an in-memory text
 * buffer capped at allowedLines, and runs simple reflection commands. Log, LogWarning and LogError
 * drop any message whose level is above the PlatformManager's debugMode. They prefix the sender's
 * type name or string tag and pass the plain line to AddLine, which trims the oldest line when the
 * count goes over the cap. Execute looks up a class in the GalvoVo namespace, gets its instance
 * from OMap, and either invokes a parameterless method or prints a field's value.
 */
using UnityEngine;
using System;
using System.Reflection;

namespace GalvoVo
{
    public static class Console
    {
        // Maximum allowed lines of console to discard old lines
        public static int allowedLines = 300;
        public static string text = string.Empty ;


        /// <summary>
        /// A message is kept only when debugMode is greater than or equal to level in enum order.
        /// Engine and Scene each get their own colour and every other level is white. The colour
        /// tags go only to the Unity console; the buffer receives plain text.
        /// </summary>
        public static void Log(string line, object o = null, LogLevel level = LogLevel.Everything)
        {
            if (OMap.Get<PlatformManager>().debugMode < level) return;

            var toLog = string.Empty;
            var color = "white";

            switch (level)
            {
                case LogLevel.Engine:
                    color = "cyan";
                    break;
                case LogLevel.Scene:
                    color = "lightblue";
                    break;
            }

            if (o != null)
            {
                // A string sender is used as the tag as it is, for example "[Expressions] ". Any
                // other object adds its type name in brackets, for example "[AssetLoader] ".
                if (o is string)
                {
                    toLog = o.ToString() + " ";
                }
                else
                {
                    toLog = "[" + o.GetType().Name + "] ";
                }
            }

            Debug.Log("<color=" + color + ">" + toLog + "</color>" + line);
            AddLine(toLog + line);
        }

        public static void LogWarning(string line, object o = null)
        {
            if (OMap.Get<PlatformManager>().debugMode < LogLevel.Warning) return;

            var toLog = string.Empty;

            if (o != null)
            {
                if (o is string)
                {
                    toLog = o.ToString() + " ";
                }
                else
                {
                    toLog = "[" + o.GetType().Name + "] ";
                }
            }

            Debug.LogWarning("<color=orange>" + toLog + "</color>" + line);
            AddLine(toLog + line);
        }

        public static void LogError(string line, object o = null)
        {
            if (OMap.Get<PlatformManager>().debugMode < LogLevel.Error) return;

            var toLog = string.Empty;

            if (o != null)
            {
                if (o is string)
                {
                    toLog = o.ToString() + " ";
                }
                else
                {
                    toLog = "[" + o.GetType().Name + "] ";
                }
            }

            Debug.LogError("<color=red>" + toLog + "</color>" + line);
            AddLine(toLog + line);
        }

        public static void ConsoleLog(string t)
        {
            Debug.Log("<b><color=lime>[Console] </color>" + t + "</b>");
            AddLine("[Console] " + t);
        }

        public static void AddLine(string t)
        {
            // A separator comes before every line, so once anything is added the text always
            // starts with a newline; RemoveFirstLine depends on that.
            text = text + Environment.NewLine + t;

            // One line is removed per add, which keeps the count at the cap because each call adds
            // one line.
            if (CountLines() > allowedLines)
            {
                RemoveFirstLine();
            }
        }

        public static void RemoveFirstLine()
        {
            // Searches for the second separator, starting after the leading one, and keeps the
            // text from there, so the result still starts with a separator. Example with "\n":
            // "\na\nb" becomes "\nb".
            text = text.Substring(text.IndexOf(Environment.NewLine, Environment.NewLine.Length));
        }

        public static string GetLastLine()
        {
            // Splits on '\n' only. Because each separator comes before its line, the last piece is
            // the newest line.
            string[] __lines = text.Split('\n');

            return __lines[__lines.Length - 1];
        }

        public static int CountLines()
        {
            // Counts the characters removed, which equals the number of separators times
            // Environment.NewLine.Length. With "\r\n", each line counts as 2.
            return text.Length - text.Replace(Environment.NewLine,string.Empty).Length;
        }

        public static void Clear()
        {
            text = string.Empty;
        }	

        #region Command Console

        //used for commands e.g run Pulse Start, and Display DisplayConnected
        public static void Execute(string command)
        {
            //the type must be in the base namespace in order for it to be found

            //this is limited for classes only
            var args = command.Split(' ');

            // Needs at least two words, and three for run: "run Class Method" invokes a method,
            // and "Class field" reads a field.
            if (args.Length < 2 || (args[0].ToLower() == "run" && args.Length < 3))
            {
                Console.ConsoleLog("Invalid command " + command);
                return;
            }

            if (args[0].ToLower() =="run" )
            {
                // Type.GetType with a namespace-qualified name and no assembly name searches only
                // the calling assembly and mscorlib.
                Type myT = Type.GetType("GalvoVo."+args[1]);
                //check valid type
                if (myT != null)
                {
                    // GetMethod(string) finds public methods only. Invoke passes no arguments, so
                    // the method must take none.
                    var methodInfo = myT.GetMethod(args[2]);
                 
                    if (methodInfo != null)
                    {
                      // OMap supplies the target instance; for a static method, Invoke ignores it.
                      var myObj =  OMap.Get(myT);
                        try
                        {
                            methodInfo.Invoke(myObj, null);
                            Console.ConsoleLog(args[2] + " executed successfully");


                        }
                        catch
                        {
                            // Any exception thrown by the call, including a parameter mismatch,
                            // ends up here, and only the method name is reported.
                            Console.ConsoleLog("Failed to Execute " + args[2]);
                        }

                    }
                    else
                    {
                        Console.ConsoleLog("Could not find " + args[2] + " method in " + args[1]);
                    }
                } else
                {
                    Console.ConsoleLog("Could not find " + args[1] + " class");
                }
            } else
            { // get variable string
                Type myT = Type.GetType("GalvoVo." + args[0]);
                if (myT != null)
                {
                    var myObj = OMap.Get(myT);
                    // GetField finds public fields only, so properties cannot be read this way.
                    var field = myT.GetField(args[1]);
                    if (field == null)
                    {
                        Console.ConsoleLog("Could not find " + args[1] + " field in " + args[0]);
                    }
                    else
                    {
                        var value = field.GetValue(myObj);
                        // A null field value is printed as "null".
                        Console.ConsoleLog(value != null ? value.ToString() : "null");
                    }

                }
                else
                {
                    Console.ConsoleLog("Could not find " + args[0] + " class");
                }


                             
            }
        }
        #endregion

    }
}
