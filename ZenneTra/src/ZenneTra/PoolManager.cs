/*
 * Keeps a private list of objects; Get<T> returns default(T), which is null for reference types.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZenneTra {
   public class PoolManager : MonoBehaviour
   {
      private List<System.Object> pooledObjects = 
         new List<System.Object>();

      private void Create<T>(T prefab) where T : UnityEngine.Object
      {

      }

      public T Get<T>()
      {
         return default(T);
      }
   }
}
