/*
 * Shows each loading message the Loader reports on a TextMesh, subscribing whenever the component
 * is enabled.
 */
using UnityEngine;

using GalvoVo;

public class LoaderInfo : MonoBehaviour {

    public TextMesh textMesh;

    void OnEnable()
    {
        Loader.instance.LoadingMessage += Loader_instance_LoadingMessage;
    }

    void Loader_instance_LoadingMessage(string message)
    {
        this.textMesh.text = message;
    }

}
