/*
 * Fetches the tutorial list through TutorialWebController, parses the JSON array into Tutorial
 * objects and looks them up by id. Until a load succeeds the list is null, so isLoaded is false
 * and lookups return null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The "How do I" help tutorials, downloaded from the server (TutorialWebController) once the user is signed in.
/// </summary>
public class HowDoIDatabase : MonoBehaviour
{
    [Serializable]
    public class Tutorial
    {
        public int id;
        public string title;
        public string text;
        public string url;
    }

    private List<Tutorial> _tutorials;

    public bool isLoaded
    {
        get { return _tutorials != null; }
    }

    public void Load(Action onLoaded)
    {
        OMap.Get<TutorialWebController>().GetHowDoITutorials((www) =>
        {
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError("Could not get the How Do I tutorials: " + www.error);
                // On error the list stays as it was and onLoaded does not run, so a later Load can
                // try again.
                return;
            }

            _tutorials = JsonConvert.DeserializeObject<List<Tutorial>>(www.text);

            if (onLoaded != null)
                onLoaded();
        });
    }

    public Tutorial GetTutorialByID(int id)
    {
        // Find returns the first tutorial with that id, or null if there is none.
        return _tutorials == null ? null : _tutorials.Find(t => t.id == id);
    }
}
