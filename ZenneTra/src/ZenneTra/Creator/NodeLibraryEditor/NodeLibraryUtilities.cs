/*
 * Keeps the node library as shared static state: an original built from the JSON file and an
 * active copy that the editor changes. Loading reads the file, builds the active copy from the
 * original, gives duplicate ids fresh ones and refreshes the UI. Refresh and UpdateNode push data
 * to the NodeListContainer and NodeInfoEditor taken from OMap. Saving writes the active copy back
 * as JSON, optionally runs the HTML step and raises OnLibrarySaved. Most methods read
 * nodeLibraryActive, so LoadNodeLibraryLocal has to run before them.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Newtonsoft.Json;
using ZenneTra.Logic;

namespace ZenneTra.Creator.NodeLibraryEditor
{
   public static class NodeLibraryUtilities
   {
      /// <summary>
      /// Built once at static initialisation by joining three FileUtility fields. The same path is
      /// used for reading and writing.
      /// </summary>
      public static string filePath = FileUtility.nodeFilePath
         + FileUtility.nodeLibraryFile 
         + FileUtility.nodeLibraryFileExtention;
      public static NodeLibraryData nodeLibraryActive;
      /// <summary>
      /// Comes only from the file text. The active library is constructed from it by
      /// NodeLibraryData's constructor that takes another library.
      /// </summary>
      public static NodeLibraryData nodeLibraryOriginal;
      public static event Action OnLibrarySaved;
      public static HashSet<string> markedNodes = new HashSet<string>();

      /// <summary>
      /// Joins an enum's member names with commas, so an enum {A, B} gives "A,B". The generic
      /// constraint cannot require an enum, so the check at run time is what rejects other structs.
      /// </summary>
      private static string ExtractEnumNames<T>() where T : struct, IConvertible
      {
         if (!typeof(T).IsEnum)
         {
            throw new ArgumentException("Expected Enum type, but received " + typeof(T));
         }

         StringBuilder sb = new StringBuilder();
         
         string[] names = Enum.GetNames(typeof(T));
         for (int i = 0; i < names.Length; i++)
         {
            sb.Append(names[i]);
            sb.Append(',');
         }
         // Drops the trailing comma left by the loop.
         sb.Remove(sb.Length - 1, 1);

         return sb.ToString();
      }
      
      /// <summary>
      /// Performs checks to ensure node library complies with current schema.
      /// This should be used for either backwards compatability/patching/upgrading.
      /// </summary>
      public static void UpgradeNodeLibrary()
      {
         // Walks backwards so that removing a node does not shift the next unchecked node into the
         // current index.
         for (int i = nodeLibraryActive.nodes.Count - 1; i >= 0; i--)
         {
            if (string.IsNullOrEmpty(nodeLibraryActive.nodes[i].nodeName))
            {
               nodeLibraryActive.nodes.Remove(nodeLibraryActive.nodes[i]);
            }
         }

         // Runs after the nameless nodes are gone, so only categories of the remaining nodes are
         // added.
         UpdateCategories();

         foreach (NodeInfo nInfo in nodeLibraryActive.nodes)
         {
            // Sets connection flags by node type. Action nodes get both input and output. Event
            // nodes get output only, except the node named "Out", which gets input only. Every
            // other type gets neither.
            switch (nInfo.nodeType)
            {
               case NodeType.Action:
                  nInfo.connectionIn = true;
                  nInfo.connectionOut = true;
                  break;
               case NodeType.Event:
                  if (nInfo.nodeName != "Out")
                  {
                     nInfo.connectionIn = false;
                     nInfo.connectionOut = true;
                  }
                  else
                  {
                     nInfo.connectionIn = true;
                     nInfo.connectionOut = false;
                  }
                  break;
               default:
                  nInfo.connectionIn = false;
                  nInfo.connectionOut = false;
                  break;
            }
         }
         
         // Patch attribute socket types, only patching broken data points.
         foreach (NodeInfo nInfo in nodeLibraryActive.nodes)
         {
            foreach (AttributeInfo aInfo in nInfo.attributes)
            {
               // Attribute sockets should never be of type Connection. Any that are get rewritten
               // to Number, and other types are left as they are.
               if (SocketType.Connection == aInfo.type)
               {
                  aInfo.type = SocketType.Attribute_Number;
               }
            }
         }

         // Each value list below is filled only when empty, so existing data is never overwritten.
         if (string.IsNullOrEmpty(nodeLibraryActive.nodeTypes.values))
         {
            Debug.LogWarning( "Node library doesn't contain node types, upgrading..." );
            nodeLibraryActive.nodeTypes.values = ExtractEnumNames<NodeType>();
         }

         if (string.IsNullOrEmpty(nodeLibraryActive.socketDirections.values))
         {
            Debug.LogWarning( "Node library doesn't contain socket directions, upgrading..." );
            nodeLibraryActive.socketDirections.values = ExtractEnumNames<SocketDirection>();
         }
         
         if (string.IsNullOrEmpty(nodeLibraryActive.socketDataTypes.values))
         {
            Debug.LogWarning( "Node library doens't contain socket data types, upgrading..." );
            // The list includes option names from nodeLibraryActive.options as well as the
            // built-in types.
            nodeLibraryActive.socketDataTypes.values = GetSocketDataTypes().ToCSV(',');
         }

         if (string.IsNullOrEmpty(nodeLibraryActive.projectTypes.values))
         {
            Debug.LogWarning("Node library doesn't contain project types, upgrading...");
            nodeLibraryActive.projectTypes.values = "AR,VR";
         }
      }

      /// <summary>
      /// Rebuilds the category string, recreates the category list UI from it and then re-applies
      /// the node open in the editor, if there is one, so the editor and list show the active data.
      /// </summary>
      public static void Refresh()
      {
         UpdateCategories();
         OMap.Get<NodeListContainer>()
            .Create( nodeLibraryActive.categories.GetValuesSorted() );
         if (OMap.Get<NodeInfoEditor>().currentNode != null)
         {
            UpdateNode( OMap.Get<NodeInfoEditor>().currentNode );
         }
      }
      
      public static void UpdateCategories()
      {
         // Seeding with the stored categories keeps categories that currently have no nodes. The
         // set removes duplicates, and its order is not sorted; NodeListContainer.Create sorts it.
         HashSet<string> existingTypes = new HashSet<string>(nodeLibraryActive.categories.GetValues());
         foreach (NodeInfo nInfo in nodeLibraryActive.nodes)
         {
            existingTypes.Add(nInfo.category);
         }

         StringBuilder sb = new StringBuilder();
         foreach(string s in existingTypes)
         {
            sb.Append(s);
            sb.Append(',');
         }
         sb.Remove(sb.Length - 1, 1);

         nodeLibraryActive.categories.values = sb.ToString();
         // Empty categories become "_" only after the category string is built. On this call an
         // empty name goes into the string, and "_" appears in it on the next call.
         nodeLibraryActive.nodes.ForEach
         (
            (NodeInfo n) =>
            {
               if (string.IsNullOrEmpty(n.category))
               {
                  n.category = "_";
               }
            }
         );
      }

      /// <summary>
      /// Replaces the first node with the same uniqueId. The list entry and the editor are updated
      /// even if no stored node matched.
      /// </summary>
      public static void UpdateNode(NodeInfo node)
      {
         for (int i = 0; i < nodeLibraryActive.nodes.Count; i++)
         {
            if (nodeLibraryActive.nodes[i].uniqueId.Equals(node.uniqueId))
            {
               nodeLibraryActive.nodes[i] = node;
               break;
            }
         }

         NodeListContainer nlc = OMap.Get<NodeListContainer>();
         nlc.UpdateNode(node);
         NodeInfoEditor nie = OMap.Get<NodeInfoEditor>();
         nie.PrepareNode(node);
      }

      public static List<NodeInfo> GetNodesByCategoryName(string categoryName)
      {
         List<NodeInfo> nodes = new List<NodeInfo>();
         foreach (NodeInfo nInfo in nodeLibraryActive.nodes)
         {
            // Exact, case-sensitive match. A node whose category is null would throw here.
            if (nInfo.category.Equals(categoryName))
            {
               nodes.Add( nInfo );
            }
         }
         return nodes;
      }

      public static void LoadNodeLibraryLocal()
      {
         // File.ReadAllText throws if the file is missing.
         nodeLibraryOriginal = new NodeLibraryData(File.ReadAllText(filePath));
         nodeLibraryActive = new NodeLibraryData(nodeLibraryOriginal);

         Debug.Log("loading library.. original version = " + nodeLibraryOriginal.version);

         // GetNodeById returns the first node with a given id. If that is not this exact object,
         // this node is a later duplicate and gets a new id. Example: ids [0, 0, 1] give index 1 a
         // lookup hit on index 0, so index 1 gets the next free id, 2.
         for (int i = 0; i < nodeLibraryActive.nodes.Count; i++)
         {
            NodeInfo testValue = GetNodeById(nodeLibraryActive.nodes[i].uniqueId);
            // The object cast compares references, so no == overload on NodeInfo can affect the
            // test.
            if (testValue != null && (object)testValue == nodeLibraryActive.nodes[i])
            {
               continue;
            }
            nodeLibraryActive.nodes[i].uniqueId = GetNextAvailableId();
         }

         Refresh();
      }

      /// <summary>
      /// Returns the smallest non-negative id not in use, so used ids {0, 1, 3} give 2. The used
      /// set is rebuilt on every call.
      /// </summary>
      public static int GetNextAvailableId()
      {
         int id = 0;
         HashSet<int> allUsedIds = GetAllUsedIds();
         while (allUsedIds.Contains(id))
         {
            id++;
         }
         return id;
      }

      public static HashSet<int> GetAllUsedIds()
      {
         HashSet<int> used = new HashSet<int>();

         nodeLibraryActive.nodes.ForEach(
            (NodeInfo n) =>
            {
               used.Add(n.uniqueId);
            }
         );
         
         return used;
      }

      public static NodeInfo GetNodeById(int id)
      {
         foreach (NodeInfo info in nodeLibraryActive.nodes)
         {
            // Linear scan that returns the first match, or null if none.
            if (info.uniqueId == id)
            {
               return info;
            }
         }
         return null;
      }

      public static NodeInfo GetNodeByName(string name)
      {
         foreach (NodeInfo info in nodeLibraryActive.nodes)
         {
            // UpgradeNodeLibrary removes nodes with null or empty names. A null nodeName reaching
            // this call would throw.
            if (info.nodeName.Equals(name))
            {
               return info;
            }
         }
         return null;
      }

      public static void SaveNodeLibraryLocal(bool generateHtmlDoc = true)
      {
         // Overwrites the file with the whole active library. nodeLibraryOriginal is left
         // unchanged.
         File.WriteAllText(filePath, JsonConvert.SerializeObject(nodeLibraryActive));

         if( generateHtmlDoc )
         {
            GenerateHtml();
         }

         // The event field is null while nothing is subscribed, so it is checked before it is
         // raised.
         if( OnLibrarySaved != null )
         {
            OnLibrarySaved();
         }
      }

      /// <summary>
      /// The built-in names match the cases of SetSocketTypeFromString, and the option names fall
      /// through to its default case.
      /// </summary>
      public static List<string> GetSocketDataTypes()
      {
         List<string> output = new List<string>();

         output.Add("Number");
         output.Add("Text");
         output.Add("Flag");
         output.Add("Vector");
         output.Add("Object");
         output.Add("Enumerable");
         output.Add("Color");
         output.Add("texture");
         output.Add("model");
         output.Add("sound");
         output.Add("video");

         nodeLibraryActive.options.ForEach
         (
            (NodeLibraryEnumerable o) =>
            {
               output.Add( o.name );
            }
         );

         return output;
      }

      /// <summary>
      /// Names an asset kind by storing the string in parameter under Attribute_Asset. Any unlisted
      /// string becomes Attribute_Options. In that case parameter changes only when an option of
      /// exactly that name exists; otherwise it keeps its previous value.
      /// </summary>
      public static void SetSocketTypeFromString(AttributeInfo socket, string newSocketType)
      {
         switch (newSocketType)
         {
            case "Connection":
               socket.type = SocketType.Connection;
               break;
            case "Number":
               socket.type = SocketType.Attribute_Number;
               break;
            case "Text":
               socket.type = SocketType.Attribute_Text;
               break;
            case "Flag":
               socket.type = SocketType.Attribute_Flag;
               break;
            case "Vector":
               socket.type = SocketType.Attribute_Vector;
               break;
            case "Object":
               socket.type = SocketType.Attribute_Object;
               break;
            case "Enumerable":
               socket.type = SocketType.Attribute_Enumerable;
               break;
            case "Color":
               socket.type = SocketType.Attribute_Color;
               break;                              
            // Textures, models, sounds, and videos..
            case "texture":
               socket.type = SocketType.Attribute_Asset;
               socket.parameter = "texture";
               break;                                 
            case "model":
               socket.type = SocketType.Attribute_Asset;
               socket.parameter = "model";
               break;                  
            case "sound":
               socket.type = SocketType.Attribute_Asset;
               socket.parameter = "sound";
               break;                
            case "video":
               socket.type = SocketType.Attribute_Asset;
               socket.parameter = "video";
               break;
            default:
               {
                  socket.type = SocketType.Attribute_Options;
                  foreach (NodeLibraryEnumerable options in nodeLibraryActive.options)
                  {
                     if (options.name.Equals(newSocketType))
                     {
                        socket.parameter = newSocketType;
                        break;
                     }
                  }
                  break;
               }
         }
      }

      /// <summary>
      /// Inverse of SetSocketTypeFromString. Asset and option sockets return their parameter, so
      /// "texture" maps to Asset with parameter "texture" and back to "texture".
      /// </summary>
      public static string GetSocketTypeAsString(AttributeInfo socket)
      {
         switch (socket.type)
         {
            case SocketType.Connection:
               return "Connection";
            case SocketType.Attribute_Number:
               return "Number";
            case SocketType.Attribute_Text:
               return "Text";
            case SocketType.Attribute_Flag:
               return "Flag";
            case SocketType.Attribute_Object:
               return "Object";
            case SocketType.Attribute_Vector:
               return "Vector";
            case SocketType.Attribute_Color:
               return "Color";
            case SocketType.Attribute_Enumerable:
               return "Enumerable";
            case SocketType.Attribute_Asset:
               return socket.parameter;
            case SocketType.Attribute_Options:
               return socket.parameter;                            
            default:
               return string.Empty;
         }
      }

      private static void GenerateHtml()
      {
      }

      /// <summary>
      /// Builds an HTML fragment for one node: a titled anchor named after the node, a link to its
      /// category anchor, then tags, tooltip, selectors and attributes. Each one is followed by a
      /// line break.
      /// </summary>
      private static string GenerateDoc(NodeInfo node)
      {
         StringBuilder sb = new StringBuilder();

         sb.Append("<p><u><b>");                                                        // Title Start
         sb.Append("<font size='5'><a name='");                                         // ** <a name='
         sb.Append(node.nodeName);                                                      // ** Links
         sb.Append("'></a>");                                                           // ** '></a>
         sb.Append(node.nodeName);
         sb.Append("</font>");                                                          // ** </font>

         sb.Append("<font size='4'>");                                                  // ** <font size='4'>
         sb.Append("</u></b>");                                                         // Title End
         sb.Append("<br>");

         sb.Append("<a href='#");                                                       // ** <a href='
         sb.Append(node.category);                                                      // ** Links
         sb.Append("'>");                                                               // ** '>
         sb.Append(node.category);
         sb.Append("</a>");                                                             // ** </a>

         sb.Append("<br><b>Tags: <br></b>");                                            // Tags Label
         if( node.tags != null )
         {
            sb.Append(string.Join(", ", node.tags));                                       // Tags Output
            // A break is added only when there are tags, so an empty tag array adds no blank line.
            if( node.tags.Length > 0 )
            {
               sb.Append("<br>");
            }
         }

         sb.Append("<b>Description: </b><br>");                                         // Description Label
         sb.Append(node.nodeToolTip);                                                   // Description Output

         if (node.connectionOutSelectors.Count > 0)
         {                                 
            sb.Append("<br><b>Selectors:</b><br>");                                      // Selectors Label                  

            foreach (SelectorInfo connInfo in node.connectionOutSelectors)
            {
               sb.Append("[+] <b>");
               sb.Append(connInfo.name);
               sb.Append("</b>");                                                        // Selectors bolded name                  
               sb.Append(", ");
               sb.Append("<br>");
               sb.Append(connInfo.toolTip);                                              // Selector's ToolTip
               sb.Append("<br>");
            }
         }
         else
         {
            // With no selectors, this break ends the description line that the selector block
            // would otherwise close.
            sb.Append("<br>");
         }

         if (node.attributes.Count > 0)
         {
            sb.Append("<b>Attributes:</b><br>");
            foreach (AttributeInfo attInfo in node.attributes)
            {
               sb.Append("(*) <b>");
               sb.Append(attInfo.name);                                            // Attribute's bolded Name
               sb.Append("</b>");                                                  // Attribute's bolded Name
               sb.Append(", ");
               // Enum values are appended by their member names.
               sb.Append(attInfo.type);
               sb.Append(", ");
               sb.Append(attInfo.direction);
               sb.Append("<br>");
               sb.Append(attInfo.toolTip);                                         // Attribute's ToolTip
               sb.Append("<br>");
            }

         }

         sb.Append("</font></p>");

         return sb.ToString();
      }
   }
}
