using System.Collections;

using UnityEngine;
using ZenneTra.Extensions;

public abstract class TutorialBase : MonoBehaviour
{
    public string tutorialName;
    public abstract IEnumerator TutorialFunction();
}
