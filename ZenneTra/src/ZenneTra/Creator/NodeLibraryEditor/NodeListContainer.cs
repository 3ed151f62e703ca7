/*
 * Shows the node library as one CategoryAccordion per category under contentRoot. Node updates and
 * highlighting go to the accordion whose title equals the node's category. Lookups and filtering
 * search the NodeEntry components below this object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZenneTra.Logic;

namespace ZenneTra.Creator.NodeLibraryEditor
{   
   public class NodeListContainer : MonoBehaviour
   {
      private List<CategoryAccordion> _categories = new List<CategoryAccordion>();
      public Transform contentRoot;
      public CategoryAccordion categoryPrefab;

      public void Clear()
      {
         _categories.Clear();
         contentRoot.DestroyChildren();
      }
      
      public void Create(List<string> categories)
      {
         // Clearing first keeps repeated calls from stacking duplicate accordions.
         Clear();

         // Sorts the caller's list in place.
         categories.Sort();
         foreach (string category in categories)
         {
            CategoryAccordion spawnedEntry = Instantiate(categoryPrefab);
            spawnedEntry.transform.SetParent(contentRoot, false);
            spawnedEntry.title = category;
            spawnedEntry.Create();
            _categories.Add( spawnedEntry );
         }
      }

      public void UpdateNode(NodeInfo node)
      {
         foreach (CategoryAccordion ca in _categories)
         {
            // The first accordion with a matching title gets the node. If none matches, nothing
            // happens.
            if (ca.title.Equals(node.category))
            {
               ca.UpdateEntry(node);
               return;
            }
         }
      }

      public void HighlightEntry(NodeInfo currentNode)
      {
         foreach (CategoryAccordion ca in _categories)
         {
            if (currentNode.category.Equals(ca.title))
            {
               ca.HighlightEntry(currentNode);
               return;
            }
         }
      }

      public ListEntry GetEntry(NodeInfo node)
      {
         // Searches only active entries, unlike FilterByString. It logs and returns null when no
         // id matches.
         NodeEntry[] entries = GetComponentsInChildren<NodeEntry>();
         foreach (NodeEntry entry in entries)
         {
            if (((NodeInfo)entry.data).uniqueId.Equals(node.uniqueId))
            {
               return entry;
            }
         }
         Debug.LogError("Couldn't find node with id " + node.uniqueId);
         return null;
      }

      public void FilterByString(string text)
      {
         NodeEntry[] entries = GetComponentsInChildren<NodeEntry>(true);
         foreach (NodeEntry entry in entries)
         {
            // Case-insensitive substring match. An empty filter shows every entry.
            entry.ToggleVisibility(
               entry.label.text.ToLower().Contains(
                  text.ToLower()) || string.IsNullOrEmpty(text));
         }

         CategoryAccordion[] categories = GetComponentsInChildren<CategoryAccordion>(true);
         foreach (CategoryAccordion category in categories)
         {
            // Runs after the entries are toggled so each accordion can decide its own visibility
            // from them.
            category.ToggleVisibility();
         }
      }
   }
}
