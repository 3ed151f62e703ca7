using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZenneTra.Creator
{
   /// <summary>
   /// A serialized asset's list replaces the field-initializer defaults below.
   /// </summary>
   [CreateAssetMenu]
   public class RegionDefinitions : ScriptableObject
   {
      [Serializable]
      public class RegionDefinition
      {
         /// <summary>
         /// Name of the region for debug/file output.
         /// </summary>
         public string name = string.Empty;
         public int localisedNameId = -1;
         public int associatedLanguageId = -1;
         /// <summary>
         /// Contains only the base server domain associated with the region.
         /// </summary>
         public string serverDomain = string.Empty;
         public string websiteDomain = string.Empty;
         public string regionCode = string.Empty;
         
         /// <summary>
         /// apiDomain is stored in serverDomain and webDomain in websiteDomain.
         /// </summary>
         public RegionDefinition(string regionName, int localisedId, int languageId, 
            string apiDomain, string webDomain, string code)
         {
            name = regionName;
            localisedNameId = localisedId;
            associatedLanguageId = languageId;
            serverDomain = apiDomain;
            websiteDomain = webDomain;
            regionCode = code;
         }
         
         /// <summary>
         /// Handy for logging, does basically what it says on the tin.
         /// </summary>
         public override string ToString()
         {
            // websiteDomain and regionCode are not included in this output.
            return $"[RegionDefinition: Name = {name}, LocalisedId = {localisedNameId}, Associated Language = {associatedLanguageId}, Domain = {serverDomain}]";
         }
      }

      /// <summary>
      /// The list position is the region id that RegionSelectionWindow passes to RegionSelected. US
      /// and Europe share domains and the code "global"; only languageId differs for Asia Pacific.
      /// </summary>
      [SerializeField]
      public List<RegionDefinition> _regions = new List<RegionDefinition>
      {
         new RegionDefinition( "US",           localisedId: -1, languageId: 0, apiDomain: "https://api.region-one.example", webDomain: "http://web.region-one.example",  code: "global" ),
         new RegionDefinition( "Europe",       localisedId: -1, languageId: 0, apiDomain: "https://api.region-one.example", webDomain: "http://web.region-one.example",  code: "global" ),
         new RegionDefinition( "Asia Pacific", localisedId: -1, languageId: 1, apiDomain: "https://api.region-two.example", webDomain: "https://web.region-two.example", code: "china"  )   
      };
      
      /// <summary>
      /// Defined indexer, so developers can do RegionDefinitions[x] instead of
      /// RegionDefinitions._regions[x] which is a little easier to understand/read.
      /// </summary>
      public RegionDefinition this[int i]
      {
         // Throws ArgumentOutOfRangeException for i outside 0 to Count minus 1.
         get { return _regions[i]; }
         set { _regions[i] = value; }
      }
   }
}
