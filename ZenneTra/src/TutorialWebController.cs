/*
 * Fetches the tutorial data and hands the raw response to the caller.
 */
using System;
using UnityEngine;

public class TutorialWebController : WebControllerBase
{
    [SerializeField]
    private string _getDatabaseURL;

    public void GetHowDoITutorials(Action<WWW> onComplete)
    {
        _comManager.AuthorizedZenneTraRequest(_serviceURL + "/" + _getDatabaseURL, onComplete);
    }
}
