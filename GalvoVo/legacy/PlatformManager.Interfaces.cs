using UnityEngine;

#region Interfaces
#region IWAVideoHandler
/// <summary>
/// This interface is to be implemented by any video handling extension
/// </summary>
public interface IWAVideoHandler
{
    /// <summary>
    /// The handler keeps the video object as a settable property, so callers can read or replace it
    /// between CreateVideo and DestroyVideo.
    /// </summary>
    GameObject currentVideoObject { get; set; }
    void CreateVideo(JsonVideo video, GameObject obj);
    void Activate(bool state, bool video, bool audio);
    void DestroyVideo(GameObject obj);
}
#endregion

#region IWA3DTextHandler
/// <summary>
/// This interface is to be implemented by any text handling extension
/// </summary>
public interface IWA3DTextHandler
{
    void LoadText(TextAlignment align, TextAnchor anchor, GameObject obj);
    void ReflectLabel(PlatformObject obj, PlatformObject target);
    void SetText(GameObject obj, string text);
    string GetText(GameObject obj);
    void SetColor(GameObject obj, Color color);
    void SetSize(GameObject obj, int size);
    void SetAlign(GameObject obj, TextAlignment align);
    void SetAnchor(GameObject obj, TextAnchor align);
    string fInputString { get; set; }
    void GetInput(GameObject obj);
}
#endregion

#region IWAVRHandler
/// <summary>
/// This interface is to be implemented by any vr handling extension
/// </summary>
public interface IWAVRHandler
{
    Transform GetHead();
    Transform GetCameraRig(Camera camera);
    Vector2 GetLeftControllerRaw();
    Vector2 GetRightControllerRaw();
    bool IsStereoTrackingEnabled();
    /// <summary>
    /// Align and Move both take the same sittingTarget, so callers must pass the one transform to
    /// both.
    /// </summary>
    void AlignStereoCam(Camera camera, Transform sittingTarget);
    void MoveStereoCam(Transform head, Camera camera, Transform sittingTarget);
}
#endregion

#region IWAJsonHandler
/// <summary>
/// This interface is to be implemented by any json deserialization extension
/// </summary>
public interface IWAJsonHandler
{
    string ConvertToUnicode(string s);
    string ConvertToString(string s);
    ProjectData DeserializeProjectData(string json);
    FullProjectData DeserializeFullProjectData(string json);
}
#endregion
#region IWANativeHandler
/// <summary>
/// This interface is to be implemented by any json deserialization extension
/// </summary>
public interface IWANativeHandler
{
   /// <summary>
   /// Despite the summary above, this contract has nothing to do with JSON; it only exposes Open
   /// and CloseBrowser.
   /// </summary>
   void Open(string name, string screen, int index);

   void CloseBrowser();
}
#endregion
#region IWAPostProcessEffectsHandler
/// <summary>
/// This interface is to be implemented by any post processing deserialization extension
/// </summary>
public interface IWAPostProcessEffectsHandler
{

}
#endregion

#region IWABarcodeScannerHandler
/// <summary>
/// This interface is to be implemented by the barcode scanner, 
/// It is used in the PlatformManager class
/// </summary>
public interface IWABarcodeScannerHandler
{
   void CreateScanner();

   void CameraOn();

   void CameraOff();

   void ZoomIn();

   void ZoomOut();

   void DestroyCamera();
}
#endregion
#endregion

/// <summary>
/// Values take implicit integers 0 to 6 in declared order; inserting or reordering shifts every
/// later number.
/// </summary>
public enum ProjectType { WebConsumption, TouchScreenKiosk, VR_Room, Standalone, vuforia, NewWebConsumption, Native }
