/*
 * Popup that builds one button per region from the RegionDefinitions asset and labels each with
 * its localised name. Clicking a button reports the region's index to EditorSettings and closes
 * the popup. Hide destroys the window object.
 */
using UnityEngine;
using UnityEngine.UI;
using Creator.Localisation;

namespace ZenneTra.Creator
{   
   public class RegionSelectionWindow : PopupBase
   {
      [SerializeField]
      private GameObject _regionButtonPrefab = null;
      [SerializeField]
      private Transform _contentRoot = null;
      [SerializeField]
      private RegionDefinitions _regionList = null;
      [SerializeField]
      private Text _currentRegion = null;
      
      public override void Initialize(PopupManager owner, bool ownsFocus)
      {
         base.Initialize(owner, ownsFocus);
         
         for (int i = 0; i < _regionList._regions.Count; i++)
         {
            var button = GameObject.Instantiate(_regionButtonPrefab);
            var buttonTransform = button.transform;
            buttonTransform.SetParent(_contentRoot, worldPositionStays: false);
            
            string text = _regionList._regions[i].name;
            // The region name is the fallback label. The localisation lookup below receives it
            // together with the region's language id.
            button.GetComponentInChildren<Text>().text = text;
            button.name = text;
            
            
            Text label = button.GetComponentInChildren<Text>();
            int languageTestValue = _regionList[i].associatedLanguageId;
            label.text = OMap.Get<LocalisationDatabase>().Get(_regionList[i].localisedNameId, label.text, languageTestValue);

            // The for-loop variable is shared by all iterations. Copying it gives each click
            // handler its own index.
            int regionId = i;
            button.GetComponentInChildren<Button>()
               .onClick.AddListener( () =>
               {
                  OMap.Get<EditorSettings>()
                     .RegionSelected(regionId);
                  
                  Close();
               } );
            
            button.SetActive(true);
         }
      }

      public override void Hide()
      {
         // Destroys the window outright, so its buttons are built again when a new window is
         // initialised.
         Destroy(gameObject);
      }
   }
}
