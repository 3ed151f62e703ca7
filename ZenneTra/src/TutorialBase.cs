/*
 * Base for tutorials: a name plus a coroutine that a derived class implements as the tutorial's
 * body.
 */
using System.Collections;

using UnityEngine;

public abstract class TutorialBase : MonoBehaviour
{
    public string tutorialName;
    public abstract IEnumerator TutorialFunction();
}
