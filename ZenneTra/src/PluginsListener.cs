/*
 * A single MonoBehaviour that serves as the platform's video, 3D text, VR, JSON and native
 * handler, registering itself on PlatformManager's static handler fields when it wakes. Video
 * objects load the project's .ogv asset into a MovieTexture on their material and are tracked
 * while playing, so Update can notice finished movies and mark them stopped. Text objects get a
 * TextMeshPro component with fixed defaults, which the other text methods then read and change.
 * The JSON methods wrap Newtonsoft deserialization, log failures and return a fallback value
 * instead of throwing.
 */
using UnityEngine;
using System;
using System.Collections;
using GalvoVo;
using System.Collections.Generic;
using GalvoVo.MaterialSystem;
using TMPro;
using GalvoVo.Serialization;
using Console = GalvoVo.Console;

#pragma warning disable
public class PluginsListener : MonoBehaviour, IWAVideoHandler, IWA3DTextHandler, IWAVRHandler, IWAJsonHandler, IWANativeHandler
{
    /// <summary>
    /// Movies started by PlayVideo, keyed by texture so each movie maps to one VideoObject; entries
    /// leave only through PopMovieFinished.
    /// </summary>
    private Dictionary<MovieTexture, VideoObject> playingMovies = new Dictionary<MovieTexture, VideoObject>();

    void Awake()
    {
        // Registration happens in Awake so the handlers exist before other components' Start; any
        // later instance that wakes replaces these references.
        PlatformManager.videoHandler = this;
        PlatformManager.I3DTextHandler = this;
        PlatformManager.VRHandler = this;
        PlatformManager.JsonHandler = this;
        PlatformManager.NativeHandler = this;
    }

    #region Video API

    public void VideoInit(VideoObject obj)
    {
        if (obj == null)
        {
            Console.LogError("No Video object reference when trying to init a video object", this);
            return;
        }

        // Needs PlatformManager.projectData loaded; if the asset id has no .ogv item, loading is
        // skipped and isVideoReady stays unset.
        if (PlatformManager.projectData.GetItemByIdAndType(obj.assetID, ".ogv") == null)
        {
            Console.LogError("No .ogv file found, our web department is possibly retarded or maybe its Sam with his bad transcoder", this);
            return;
        }

        StartCoroutine(DoVideoLoadDelay(obj));
    }

    public void AddVideoRenderer(VideoObject obj, GameObject renderer)
    {

    }

    private IEnumerator DoVideoLoadDelay(VideoObject obj)
    {
        string url = Expressions.MakeLocalLinkFile(PlatformManager.projectData.GetItemByIdAndType(obj.assetID, ".ogv").storageLink);

        Console.Log("Video URL " + url, this, LogLevel.Engine);

        WWW www = new WWW(url);

        // Loading spans frames, so the coroutine yields until the request completes and again
        // until the movie is ready. Only then does it hand the movie's audio clip to the object's
        // AudioSource.
        while (!www.isDone)
        {
            yield return 0;
        }

        if (!string.IsNullOrEmpty(www.error))
        {
            Console.LogError("Video Loading error " + www.error, this);
        }

        MovieTexture movie = www.movie;
        obj.material.mainTexture = movie;

        while (!movie.isReadyToPlay)
        {
            yield return 0;
        }

        obj.GetComponent<AudioSource>().clip = movie.audioClip;

        // isVideoReady flips only after both the texture and the audio clip are in place.
        obj.isVideoReady = true;
    }

    public void PlayVideo(VideoObject obj)
    {
        // Expects the MovieTexture that DoVideoLoadDelay put on the material, and requires an
        // AudioSource on the object.
        MovieTexture movie = obj.material.mainTexture as MovieTexture;

        movie.Play();

        obj.GetComponent<AudioSource>().Play();
        obj.status = VideoStatus.Playing;

        // The key check stops a replay from adding a second entry for the same movie, which
        // Dictionary.Add would reject.
        if (!playingMovies.ContainsKey(movie))
        {
            playingMovies.Add(movie, obj);
        }
    }

    public void PauseVideo(VideoObject obj)
    {
        MovieTexture movie = obj.material.mainTexture as MovieTexture;
        movie.Pause();

        obj.GetComponent<AudioSource>().Pause();

        // Paused movies stay in playingMovies; the Paused status is what keeps Update from
        // treating them as finished.
        obj.status = VideoStatus.Paused;

    }

    public void StopVideo(VideoObject obj)
    {
        MovieTexture movie = obj.material.mainTexture as MovieTexture;
        movie.Stop();
        
        obj.GetComponent<AudioSource>().Stop();
        
        // StopVideo leaves the entry in playingMovies; Update then sees the stopped movie is not
        // playing, and PopMovieFinished removes it.
        obj.status = VideoStatus.Stopped;
    }

    public void AddVideoObject(VideoObject obj)
    {

    }

    void Update()
    {
        if (playingMovies != null && playingMovies.Count > 0)
        {
            foreach (var movie in playingMovies.Keys)
            {
                // A movie that is no longer playing and is not paused counts as finished.
                if (!movie.isPlaying && playingMovies[movie].status != VideoStatus.Paused)
                {
                    PopMovieFinished(movie);
                    // Breaking right after PopMovieFinished stops the loop from enumerating a
                    // dictionary that may have just changed, which would throw; at most one
                    // finished movie is handled per frame.
                    break;
                }
            }
        }
    }

    private void PopMovieFinished(MovieTexture movie)
    {
        if (playingMovies.ContainsKey(movie))
        {
            // Playing means the movie ran out on its own, so it is marked Stopped before removal;
            // Stopped entries are simply removed, and Paused ones are kept.
            switch (playingMovies[movie].status)
            {
                case VideoStatus.Playing:
                    playingMovies[movie].status = VideoStatus.Stopped;
                    playingMovies.Remove(movie);
                    break;
                case VideoStatus.Paused:
                    break;
                case VideoStatus.Stopped:
                    playingMovies.Remove(movie);
                    break;
                default:
                    break;
            }
        }
    }
    #endregion

    #region 3Dtext API
    public string GetText(Text3DObject obj)
    {
        // Each text method does nothing, or returns an empty string, when the object has no
        // TextMeshPro yet, i.e. before AddTextObject has run.
        TextMeshPro text = obj.GetComponent<TextMeshPro>();
        if (text == null)
        {
            return string.Empty;
        }

        return text.text;
    }

    public void SetText(Text3DObject obj, string text)
    {
        TextMeshPro textMesh = obj.GetComponent<TextMeshPro>();
        if (textMesh == null)
        {
            return;
        }

        textMesh.text = text;
    }

    public void ForceMeshUpdate(Text3DObject obj)
    {
        TextMeshPro text = obj.GetComponent<TextMeshPro>();
        if (text == null)
        {
            return;
        }

        // Zero width and height are written to any TextContainer before the collider is refitted.
        var nav = text.GetComponent<TextContainer>();

        if (nav != null)
        {
            nav.width = 0f;
            nav.height = 0f;
        }

        // Fits the BoxCollider's size and center to the current mesh bounds; the text object must
        // have both a BoxCollider and a MeshFilter.
        text.GetComponent<BoxCollider>().size = text.GetComponent<MeshFilter>().mesh.bounds.size;
        text.GetComponent<BoxCollider>().center = text.GetComponent<MeshFilter>().mesh.bounds.center;
    }

    public void SetTextColor(Text3DObject obj, Color c)
    {
        TextMeshPro text = obj.GetComponent<TextMeshPro>();
        if (text == null)
        {
            return;
        }

        text.color = c;
    }

    public void SetFontSize(Text3DObject obj, float size)
    {
        TextMeshPro text = obj.GetComponent<TextMeshPro>();
        if (text == null)
        {
            return;
        }

        text.fontSize = size;
    }

    public void AddTextObject(Text3DObject obj)
    {
        // Returning early keeps repeated calls from adding a second TextMeshPro or TextContainer.
        if (obj.GetComponent<TextMeshPro>() != null)
        {
            return;
        }

        TextMeshPro textMesh = obj.gameObject.AddComponent<TextMeshPro>();

        obj.gameObject.AddComponent<TextContainer>();

        // The font comes from a Resources asset named ARIEL. The rest are fixed defaults: white
        // 36-point top-left text with overflow allowed, and no wrapping, auto-sizing, kerning or
        // extra spacing.
        TextMeshProFont font = Resources.Load("ARIEL", typeof(TextMeshProFont)) as TextMeshProFont;

        textMesh.font = font;
        textMesh.fontStyle = FontStyles.Normal;
        textMesh.color = Color.white;
        textMesh.enableVertexGradient = false;
        textMesh.overrideColorTags = false;
        textMesh.fontSize = 36;
        textMesh.enableAutoSizing = false;
        textMesh.characterSpacing = 0f;
        textMesh.lineSpacing = 0f;
        textMesh.paragraphSpacing = 0f;
        textMesh.alignment = TextAlignmentOptions.TopLeft;
        textMesh.enableWordWrapping = false;
        textMesh.OverflowMode = TextOverflowModes.Overflow;
        textMesh.horizontalMapping = TextureMappingOptions.Character;
        textMesh.verticalMapping = TextureMappingOptions.Character;
        textMesh.enableKerning = false;
        textMesh.extraPadding = false;
    }
    #endregion

    #region VR API

    public void EnableVRMode(GameObject obj)
    {

    }

    public void DisableVRMode(GameObject obj)
    {

    }

    public void RecenterVR(GameObject obj)
    {

    }
    #endregion

    #region Json API
    public ColliderData DeserializeColliderData(string json)
    {
        // Each deserializer catches any exception, logs the input JSON as a warning and returns a
        // fallback: null for reference types, a zero vector for Vector3, and Quad for
        // PrimitiveType.
        try
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<ColliderData>(json);
        }
        catch
        {
            Console.LogWarning("Faield to deserialize ColliderData json " + json, this);
            return null;
        }
    }

    public FullProjectData DeserializeFullProjectData(string json)
    {
        try
        {
            FullProjectData data = Newtonsoft.Json.JsonConvert.DeserializeObject<FullProjectData>(json);

            // The upgrade runs inside the try, so an exception there also ends in the failure
            // event; the success event fires only after parsing and upgrading have both finished.
            data = SerializationUpgrader.UpgradeFullProjectData(data);

            PlatformManager.FireOnEntitiDeserializationSucceeded();

            return data;
        }
        catch
        {
            Console.LogWarning("Faield to deserialize FullProjectData json " + json, this);
            PlatformManager.FireOnEntitiDeserializationFailed(json);
        }

        return null;
    }

    public Vector3 DeserializeVector3(string json)
    {
        try
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<Vector3>(json);
        }
        catch
        {
            Console.LogWarning("Faield to deserialize Vector3 json " + json, this);
            return new Vector3();
        }
    }

    /// <summary>
    /// Deserializes the model materials.
    /// </summary>
    /// <returns>The model materials.</returns>
    /// <param name="json">Json.</param>
    public ModelMaterials DeserializeModelMaterials(string json)
    {
        try
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<ModelMaterials>(json);
        }
        catch
        {
            Console.LogWarning("Faield to deserialize ModelMaterials json " + json, this);
            return null;
        }
    }

    /// <summary>
    /// Deserializes the node library data.
    /// </summary>
    /// <returns>The node library data.</returns>
    /// <param name="json">Json.</param>
    public NodeLibraryData DeserializeNodeLibraryData(string json)
    {
        try
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<NodeLibraryData>(json);
        }
        catch
        {
            Console.LogWarning("Faield to deserialize NodeLibraryData json " + json, this);
            return null;
        }
    }

    /// <summary>
    /// Deserializes the texture property data.
    /// </summary>
    /// <returns>The texture property data.</returns>
    /// <param name="json">Json.</param>
    public TexturePropertyData DeserializeTexturePropertyData(string json)
    {
        try
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<TexturePropertyData>(json);
        }
        catch
        {
            Console.LogWarning("Faield to deserialize TexturePropertyData json " + json, this);
            return null;
        }
    }

    /// <summary>
    /// Serializes the texture property data.
    /// </summary>
    /// <returns>The texture property data.</returns>
    /// <param name="data">Data.</param>
    public string SerializeTexturePropertyData(TexturePropertyData data)
    {
        // A null input yields an empty string plus a warning, rather than the JSON text "null".
        if (data != null) {
            return Newtonsoft.Json.JsonConvert.SerializeObject (data);
        }

        Console.LogWarning ("Serializing an empty TexturePropertyData to json ", this);

        return string.Empty;
    }

    public PrimitiveType DeserializePrimitiveType(string json)
    {
        try
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<PrimitiveType>(json);
        }
        catch
        {
            Console.LogWarning("Faield to deserialize PrimitiveType json " + json, this);
            return PrimitiveType.Quad;
        }
    }

    #endregion

    #region system dialog API

    public void ShowAlert(string title, string description, Action<bool> callback, string firstButtonText)
    {
    }

    public void ShowConfirm(string title, string description, Action<bool> callback, string firstButtonText, string secondButtonText)
    {
    }

    #endregion

    #region geolocation API
    public float GetLatitude()
    {
        return 0f;
    }

    public float GetLongitude()
    {
        return 0f;
    }
    #endregion

    #region sessionId API

    public string GetSessionId()
    {
        // Returns the session id that AssetManager holds statically.
        return AssetManager.sessionId;
    }

    #endregion
}
