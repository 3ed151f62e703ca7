/*
 * Debug harness that downloads and opens platform projects by id and maps keyboard shortcuts to
 * test actions. DoOpenDebugProject chains a search-item request, a project-data request, a file
 * download and the JSON load. Between stages it waits on the static PlatformManager.projectData,
 * which the two event handlers fill in and the coroutine clears to arm the next wait. EngineTest
 * repeats that sequence for every entry of projectIds in order.
 */
using UnityEngine;
using System.Collections;
using GalvoVo;
using System;
using System.IO;
using UnityEngine.UI;

#pragma warning disable
public class EngineTestUnit : MonoBehaviour
{
    PlatformManager platformManager;

    /// <summary>
    /// Index into projectIds used by DoOpenDebugProject; it must stay within the array's bounds.
    /// </summary>
    public int currentProjectIdIndex = 0;

    public string[] projectIds;

    string debugtext;

    [HideInInspector]
    public string debugJson;

    void Awake()
    {
        // Nothing here can run without a registered PlatformManager, so the whole GameObject is
        // removed instead.
        platformManager = OMap.Get<PlatformManager>();
        if (platformManager == null)
        {
            Destroy(this.gameObject);
            return;
        }
    }

    void Start()
    {
        StartCoroutine(DoOpenDebugProject());
    }

    void Update()
    {
        // Shift+T walks through all projects in turn; Shift+D reloads the current one.
        if (Input.GetKey (KeyCode.LeftShift) && Input.GetKeyDown (KeyCode.T)) {
            StartCoroutine (EngineTest ());
        }

        if (Input.GetKey (KeyCode.LeftShift) && Input.GetKeyDown (KeyCode.D)) {
            StartCoroutine (DoOpenDebugProject ());
        }

        if (Input.GetKeyDown(KeyCode.Y))
        {
            SystemDialogUtility.SetDialogBox("System dialog test", "This should show if you press Y", null, "OK");
        }

        if (Input.GetKeyDown(KeyCode.B))
        {
            // B builds a centered 100x100 UI image carrying a Picture2DObject plus a video quad,
            // as scene fixtures for testing.
            GameObject go = SceneUtilities.CreatePrimitiveSceneObject(null, "test", false);

            Picture2DObject picObj = go.AddComponent<Picture2DObject>();
            go.gameObject.AddComponent<RectTransform>();
            
            go.gameObject.AddComponent<CanvasRenderer>();
            go.gameObject.AddComponent<RawImage>();
            go.gameObject.GetComponent<RawImage>().raycastTarget = true;
            RectTransform imageRectTransform = go.gameObject.GetComponent<RectTransform>();
            imageRectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            imageRectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            imageRectTransform.pivot = new Vector2(0.5f, 0.5f);
            imageRectTransform.anchoredPosition = Vector2.zero;
            imageRectTransform.sizeDelta = new Vector2(100, 100);

            GameObject go2 = SceneUtilities.CreatePrimitiveSceneObject(PrimitiveType.Quad, "videotest", false);

            VideoObject vo = go2.AddComponent<VideoObject>();

            if (vo.GetComponent<MeshCollider>() != null)
            {
                // DestroyImmediate removes the quad's mesh collider within this frame, before the
                // box collider is added; the box is 1x1 and 0.001 deep to match the flat quad.
                DestroyImmediate(vo.GetComponent<MeshCollider>());
            }
            vo.gameObject.AddComponent<BoxCollider>();
            vo.GetComponent<BoxCollider>().size = new Vector3(1, 1, 0.001f);

            if (PlatformManager.videoHandler != null)
            {
                PlatformManager.videoHandler.AddVideoObject(vo);
            }
        }

        if (Input.GetKeyDown(KeyCode.C))
        {
            platformManager.ClearPlatformProject(true);
        }
    }

    public IEnumerator DoOpenDebugProject()
    {
        AssetManager assetManager = OMap.Get<AssetManager>();
        platformManager.ClearPlatformProject(true);

        debugJson = string.Empty;
        // Example: with projectIds {"a","b"} and index 1, the request asks for project "b" for
        // this device.
        string url = assetManager.url + "/api/project/getsearchitem?projectId=" + projectIds [currentProjectIdIndex] + "&deviceId=" + SystemInfo.deviceUniqueIdentifier;

        var www = new WWW(url);

        while (!www.isDone)
        {
            Debug.Log("[Debug Project] Getting SearchItem...");
            yield return null;
        }

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("[WWW] Error " + www.error);
            yield break;
        }

        Debug.Log("[Debug Project] SearchItem received.");
        ProjectInfo projectInfo = null;
        projectInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<ProjectInfo>(www.text);

        // The raw response is also written to StreamingAssets under the name ProjectInfo.
        File.WriteAllText(Application.streamingAssetsPath + "/ProjectInfo", www.text);

        assetManager.OnStart();
        Debug.Log("[Debug Project] Requesting Project Data...");
        assetManager.RequestProjectData(projectInfo.projectId);
        assetManager.OnProjectDataReceived += HandleOnProjectDataReceived;
        // Polls until HandleOnProjectDataReceived stores the received data in the shared static
        // field.
        while (PlatformManager.projectData == null)
        {
            yield return null;
        }
        assetManager.OnProjectDataReceived -= HandleOnProjectDataReceived;

        Debug.Log("[Debug Project] Project Data received, Downloading Project...");

        Debug.Log("[Debug Project] Downloading project files...");
        assetManager.DownloadProject(PlatformManager.projectData);

        // Nulling the field turns it into the signal for the download stage: only
        // HandleOnProjectDownloaded refills it, with the cached data for the downloaded project.
        PlatformManager.projectData = null;
        assetManager.OnProjectDownloaded += HandleOnProjectDownloaded;
        while (PlatformManager.projectData == null)
        {
            yield return null;
        }

        assetManager.OnProjectDownloaded -= HandleOnProjectDownloaded;

        Debug.Log("[Debug Project] Project Download completed, Getting Json...");

        debugJson = PlatformManager.projectData.GetProjectJSON();

        while (string.IsNullOrEmpty(debugJson))
        {
            yield return null;
        }

        Debug.Log("[Debug Project] Json Received.");

        ProjectData projectData = PlatformManager.projectData;
        // The data is kept in a local and the static is cleared, so the next run's waits start
        // from null again.
        PlatformManager.projectData = null;

        // The type arrives as a numeric string: "2" parses to 2 and becomes the ProjectType with
        // that value; a non-numeric string makes int.Parse throw and ends the coroutine.
        platformManager.projectType = (ProjectType)Enum.ToObject(typeof(ProjectType), int.Parse(projectInfo.projectType));
        Debug.Log("[Debug Project] Opening project.");
        platformManager.OpenProject(projectInfo, debugJson, projectData);
        platformManager.OnEntitiStartedPlaying += HandleOnEntitiStartedPlaying;
    }

    void HandleOnEntitiStartedPlaying()
    {

    }

    void HandleOnProjectDownloaded(object sender, AssetManager.ProjectDownloadEventArgs e)
    {
        Debug.Log("[Debug Project] Project files download completed.");
        PlatformManager.projectData = OMap.Get<AssetManager>().LoadCachedDataForProject(e.projectData.id);
    }

    void HandleOnProjectDataReceived(object sender, AssetManager.ProjectDataRequestEventArgs e)
    {
        Debug.Log("[Debug Project] Project Data received.");
        PlatformManager.projectData = e.projectData;
    }

    IEnumerator EngineTest()
    {
        for (int i = 0; i < projectIds.Length; i++)
        {
            currentProjectIdIndex = i;
            // Yielding the nested coroutine waits for each project to finish opening before the
            // next index is set.
            yield return StartCoroutine(DoOpenDebugProject());
        }
    }
}
