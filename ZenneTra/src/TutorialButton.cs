/*
 * Runs a callback when this object is clicked, then removes the component. It also removes itself
 * as soon as TutorialManager reports that no tutorial is running.
 */
using System;

using UnityEngine;
using UnityEngine.EventSystems;

public class TutorialButton : MonoBehaviour, IPointerClickHandler 
{
    System.Action _callback;

    public void Initialize( System.Action callback)
    {
        _callback = callback;

    }

    void Update()
    {
        if (TutorialManager.instance.isTutorialRunning == false)
            Destroy(this);
    }

    public void OnPointerClick(PointerEventData Data)
    {
        // The callback must be set through Initialize before a click.
        _callback();
        Destroy(this);
    }
}
