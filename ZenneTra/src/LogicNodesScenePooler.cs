/*
 * Hands out LogicDraggable search entries from a static stack shared by every instance;
 * GetSearchItemUI removes and returns the top entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZenneTra.Logic;

#pragma warning disable
public class LogicNodesScenePooler : MonoBehaviour
{
    public LogicDraggable itemPrefab;
    private static Stack<LogicDraggable> itemsPool;

    private static void GenerateSearchItemUI()
    {
    }

    public static void CreatePrefab()
    {
    }

    public static LogicDraggable GetSearchItemUI()
    {
        return itemsPool.Pop();
    }
}
