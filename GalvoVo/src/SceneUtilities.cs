/*
 * Builds a Unity scene from deserialized SceneData and keeps a registry of the scene objects that
 * result. LoadScene walks the widget list, sends the camera widget to SetSceneCamera, and passes
 * every other widget except the world center to CreateWidget, which picks one Create method per
 * widgetType string. Each Create method makes a GameObject through CreatePrimitiveSceneObject,
 * adds its BasicObject subtype and the Unity components it needs, then reads the widget's property
 * categories by name. The reads go through GetWidgetCategoryPropertyData and the Read helpers,
 * which pass JSON text to PlatformManager.JsonHandler. The registry methods share
 * PlatformManager.instance.basicObjects (objectId, then GameObject instance id) and
 * prototypeObjects (objectId only), and the asset queries at the end scan those same maps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using GalvoVo.MaterialSystem;
using GalvoVo.Serialization;

namespace GalvoVo
{
    /// <summary>
    /// Holds no state of its own. Every object it creates is parented under the PlatformManager
    /// transform, and every registry it reads or changes lives on PlatformManager, so a
    /// PlatformManager must exist before any member here is called.
    /// </summary>
    public static class SceneUtilities
    {
        #region Scene Utils
        /// <summary>
        /// Applies a whole scene in list order: ambient colour first, then each widget in turn.
        /// Widgets are not sorted, so later widgets are created after earlier ones and the camera
        /// is configured at whatever point its widget appears in the list.
        /// </summary>
        public static void LoadScene(SceneData data)
        {
            // The scene dump is written only when logging is at its most verbose level and the
            // code runs in the Windows or macOS editor. Players on any platform, and editors at
            // lower log levels, skip it.
            if (PlatformManager.instance.debugMode == LogLevel.Everything)
            {
                if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
                {
                    DebugScene(data);
                }
            }

            // Ambient light comes from the scene itself, not from a widget, so it is set once
            // before any widget is processed.
            RenderSettings.ambientLight = Expressions.NoUnityStringToColor(data.ambientColor);

            for (int i = 0; i < data.widgetsOnStage.Count; i++)
            {
                var currentWidget = data.widgetsOnStage[i];
                Console.Log("Adding Object " + currentWidget.widgetName + " to Scene", "[SceneUtilities]", LogLevel.Engine);
                // The camera widget produces no new GameObject. Its properties are pushed onto the
                // existing project camera, and continue keeps it away from CreateWidget.
                if (currentWidget.widgetType == "Widget3DCamera")
                {
                    SetSceneCamera(currentWidget);
                    continue;
                }
                // The world-center widget is skipped entirely: no object is created and none of
                // its properties are applied here.
                if (currentWidget.widgetType == "WorldCenter")
                {
                    continue;
                }

                // Any other type goes to CreateWidget. Unrecognised type strings produce nothing
                // and raise no error.
                CreateWidget(currentWidget);
            }
        }
        /// <summary>
        /// Flattens the scene into an indented text report: scene name and GUID, then for each
        /// widget its name, GUID and type, and under that each property category with its
        /// properties' name, data type and mainData. Nesting is shown by tab depth: one tab for
        /// widgets, two for categories, three for properties.
        /// </summary>
        public static void DebugScene(SceneData data)
        {
            List<string> lines = new List<string>();

            lines.Add("Scene Name: " + data.sceneName);
            lines.Add("Scene GUID: " + data.guid);
            lines.Add("Widgets on Stage:");

            for (int i = 0; i < data.widgetsOnStage.Count; i++)
            {
                lines.Add("\tWidget Name: " + data.widgetsOnStage[i].widgetName);
                lines.Add("\tWidget GUID: " + data.widgetsOnStage[i].guid);
                lines.Add("\tWidget Type: " + data.widgetsOnStage[i].widgetType);

                // A widget's properties list holds categories, and each category holds its own
                // properties list, so two loops are needed to reach individual values.
                for (int j = 0; j < data.widgetsOnStage[i].properties.Count; j++)
                {
                    lines.Add("\t\tProperty Category Name: " + data.widgetsOnStage[i].properties[j].categoryName);
                    for (int k = 0; k < data.widgetsOnStage[i].properties[j].properties.Count; k++)
                    {
                        lines.Add("\t\t\tProperty Name: " + data.widgetsOnStage[i].properties[j].properties[k].propertyName);
                        lines.Add("\t\t\tProperty Type: " + data.widgetsOnStage[i].properties[j].properties[k].dataType.ToString());
                        lines.Add("\t\t\tProperty Main Data: " + data.widgetsOnStage[i].properties[j].properties[k].data.mainData);
                    }
                }
                // An empty line separates one widget's block from the next in the report.
                lines.Add(string.Empty);
            }

            // The file goes into a Debug folder under StreamingAssets, named with a day-month-year
            // and hour-minute-second timestamp. File.WriteAllLines does not create directories, so
            // the Debug folder must already exist. Two dumps within the same second share a name,
            // and the later one overwrites the earlier.
            File.WriteAllLines(Application.streamingAssetsPath + string.Format("/Debug/SceneDebug_{0}.txt", DateTime.Now.ToString("dd-MM-yy_H-m-s")), lines.ToArray());

            Console.Log("Scene Log File Created.", "[SceneUtilities]", LogLevel.Engine);
        }

        #endregion

        #region scene object data
        /// <summary>
        /// Dispatches on the exact, case-sensitive widgetType string. Each case calls one creator,
        /// which both builds the object and applies its properties. The position of the default
        /// label makes no difference in a C# switch: a type that matches no case simply falls
        /// through to it and nothing is created.
        /// </summary>
        public static void CreateWidget(WidgetData currentWidget)
        {
            switch (currentWidget.widgetType)
            {
                default:
                    break;
                case "Widget3DModel":
                    CreateMeshObject(currentWidget);
                    break;
                case "Widget2DImage":
                    Create2DPicture(currentWidget);
                    break;
                case "WidgetDirectionalLight":
                    CreateLight(currentWidget);
                    break;
                case "Widget2DVideo":
                    Create2DVideo(currentWidget);
                    break;
                case "Widget2DSound":
                    Create2DSound(currentWidget);
                    break;
                case "Widget2DText":
                    Create2DText(currentWidget);
                    break;
                case "Widget3DText":
                    Create3DText(currentWidget);
                    break;
                case "Widget3DSound":
                    Create3DSound(currentWidget);
                    break;
                case "Widget3DVideo":
                    Create3DVideo(currentWidget);
                    break;
                case "Widget3DImage":
                    Create3DPicture(currentWidget);
                    break;
                // The point-cloud widget is matched by its fully qualified type name, not by a
                // short name like the other cases.
                case "ZenneTra.Creator.Widget3DPointCloud":
                    CreateBiObject(currentWidget);
                    break;
            }
        }

        private static void SetSceneWorldCenter(WidgetData currentWidget)
        {
            PlatformManager manager = OMap.Get<PlatformManager>();
            if (manager == null)
            {
                Console.LogError("PlatformManager not found", "[SceneUtilities]");
                return;
            }

            for (int i = 0; i < currentWidget.properties.Count; i++)
            {
                WidgetPropertyCategoryData currentCategory = currentWidget.properties[i];

                switch (currentCategory.categoryName)
                {
                    case "position":
                        {
                            Vector3 newPosition = Vector3.zero;
                            newPosition = ReadVector3("position", currentCategory);
                            manager.transform.position = newPosition;
                        }
                        break;
                    case "rotation":
                        {
                            Vector3 newRotation = Vector3.zero;
                            newRotation = ReadVector3("rotation", currentCategory);
                            manager.transform.eulerAngles = newRotation;
                        }
                        break;
                    case "scale":
                        {
                            Vector3 newScale = Vector3.one;
                            newScale = ReadVector3("scale", currentCategory);
                            manager.transform.localScale = newScale;
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Applies camera-widget categories to the camera that CameraUtilities returns for the
        /// current projectType. That lookup is repeated for each category and each use, so a
        /// category is silently skipped when there is no camera for the project type. Categories
        /// with unknown names are ignored.
        /// </summary>
        private static void SetSceneCamera(WidgetData currentWidget)
        {
            for (int i = 0; i < currentWidget.properties.Count; i++)
            {
                WidgetPropertyCategoryData currentCategory = currentWidget.properties[i];

                switch (currentCategory.categoryName)
                {

                    case "position":
                        {
                            Vector3 newPosition = Vector3.zero;
                            newPosition = ReadVector3("position", currentCategory);

                            // Both the position and rotation values are read before the camera
                            // check, so a missing property still logs its warning even when no
                            // camera exists.
                            if (CameraUtilities.GetCamera(OMap.Get<PlatformManager>().projectType) != null)
                            {
                                CameraUtilities.GetCamera(OMap.Get<PlatformManager>().projectType).SetPosition(newPosition);
                            }
                        }
                        break;
                    case "rotation":
                        {
                            Vector3 newRotation = Vector3.zero;
                            newRotation = ReadVector3("rotation", currentCategory);

                            if (CameraUtilities.GetCamera(OMap.Get<PlatformManager>().projectType) != null)
                            {
                                CameraUtilities.GetCamera(OMap.Get<PlatformManager>().projectType).SetOrientation(newRotation);
                            }
                        }
                        break;
                    // The preview category only supplies the asset id of the gaze cursor, which is
                    // stored on the camera as given. A missing property stores an empty string.
                    case "preview":

                        {
                            string dataAssetId = GetWidgetCategoryPropertyData("gaze_crosshair", currentCategory);
                            if (CameraUtilities.GetCamera(OMap.Get<PlatformManager>().projectType) != null)
                            {
                                CameraUtilities.GetCamera(OMap.Get<PlatformManager>().projectType).cursorAssetId = dataAssetId;
                            }
                        }
                        break;
                    // Each post-process effect is switched on or off explicitly from its Active
                    // flag, so applying a scene also clears effects left over from an earlier one.
                    case "postprocess":
                        {
                            // Without a post-process handler the whole category is skipped. This
                            // break leaves the switch, not the loop, so the remaining categories
                            // are still applied.
                            if (PlatformManager.postProcessHandler == null)
                            {
                                break;
                            }


                            // All four Active flags are read up front. The parameters for an
                            // effect are read only when that effect is enabled, so a disabled
                            // effect's missing parameters produce no "Data not found" logs.
                            bool bloomActive = Expressions.StringToBool(GetWidgetCategoryPropertyData("Bloom Active", currentCategory));
                            bool sunShaftsActive = Expressions.StringToBool(GetWidgetCategoryPropertyData("SunShafts Active", currentCategory));
                            bool ambientOcclutionActive = Expressions.StringToBool(GetWidgetCategoryPropertyData("AmbientOcclution Active", currentCategory));
                            bool antiAliasingActive = Expressions.StringToBool(GetWidgetCategoryPropertyData("AntiAliasing Active", currentCategory));


                            if (bloomActive == true)
                            {
                                float bloomIntensity = Expressions.StringToFloat(GetWidgetCategoryPropertyData("Bloom Intensity", currentCategory));
                                float bloomRadius = Expressions.StringToFloat(GetWidgetCategoryPropertyData("Bloom Radius", currentCategory));
                                PlatformManager.postProcessHandler.EnableBloom(bloomIntensity, bloomRadius);
                            }
                            else
                            {
                                PlatformManager.postProcessHandler.DisableBloom();
                            }

                            if (sunShaftsActive == true)
                            {
                                string sunShaftsSun = GetWidgetCategoryPropertyData("SunShafts Sun", currentCategory);
                                // The threshold and shafts colours use the same string-to-colour
                                // conversion as the scene's ambient colour.
                                Color sunShaftsThreshold = Expressions.NoUnityStringToColor(GetWidgetCategoryPropertyData("SunShafts Threshold", currentCategory));
                                Color sunShaftsShafts = Expressions.NoUnityStringToColor(GetWidgetCategoryPropertyData("SunShafts Shafts", currentCategory));
                                float sunShaftsDistance = Expressions.StringToFloat(GetWidgetCategoryPropertyData("SunShafts Distance", currentCategory));
                                float sunShaftsBlurSize = Expressions.StringToFloat(GetWidgetCategoryPropertyData("SunShafts BlurSize", currentCategory));
                                float sunShaftsIntensity = Expressions.StringToFloat(GetWidgetCategoryPropertyData("SunShafts Intensity", currentCategory));
                                PlatformManager.postProcessHandler.EnableSunShafts(sunShaftsSun, sunShaftsThreshold, sunShaftsShafts, sunShaftsDistance, sunShaftsBlurSize, sunShaftsIntensity);
                            }
                            else
                            {
                                PlatformManager.postProcessHandler.DisableSunShafts();
                            }

                            if (ambientOcclutionActive == true)
                            {
                                // Intensity is read before radius, but EnableAmbientOcclution
                                // takes radius as its first argument and intensity as its second.
                                float ambientOcclutionIntensity = Expressions.StringToFloat(GetWidgetCategoryPropertyData("AmbientOcclution Intensity", currentCategory));
                                float ambientOcclutionRadius = Expressions.StringToFloat(GetWidgetCategoryPropertyData("AmbientOcclution Radius", currentCategory));

                                PlatformManager.postProcessHandler.EnableAmbientOcclution(ambientOcclutionRadius, ambientOcclutionIntensity);

                            }
                            else
                            {
                                PlatformManager.postProcessHandler.DisableAmbientOcclution();
                            }

                            // Anti-aliasing has no parameters, only its on or off flag.
                            if (antiAliasingActive == true)
                            {
                                PlatformManager.postProcessHandler.EnableAntiAliasing();
                            }
                            else
                            {
                                PlatformManager.postProcessHandler.DisableAntiAliasing();
                            }
                        }
                        break;
                    // The Skybox Type string is turned into CameraClearFlags, and the SolidColor
                    // colour is passed together with it. Both are read and applied only when a
                    // camera exists.
                    case "skybox":
                        {

                            if (CameraUtilities.GetCamera(OMap.Get<PlatformManager>().projectType) != null)
                            {
                                string iCameraClearFlagsValue = GetWidgetCategoryPropertyData("Skybox Type", currentCategory);
                                Color clearColorValue = Expressions.NoUnityStringToColor(GetWidgetCategoryPropertyData("SolidColor Color", currentCategory));

                                CameraClearFlags cameraClearFlags = Expressions.stringToCameraClearFlags(iCameraClearFlagsValue);

                                CameraUtilities.SetCameraSkybox(CameraUtilities.GetCamera(OMap.Get<PlatformManager>().projectType), cameraClearFlags, clearColorValue);
                            }


                        }
                        break;



                }
            }
        }

        /// <summary>
        /// Builds two cube objects from one model widget, both carrying the widget's name and
        /// objectId. The first is marked as a prototype and takes the object, offset, scale, model,
        /// physics and light settings, but no position or rotation. The second is left with
        /// isPrototype unset here and takes position, offset, rotation and scale from the same
        /// categories.
        /// </summary>
        private static void CreateMeshObject(WidgetData currentWidget)
        {
            // A cube primitive already carries a MeshFilter, MeshRenderer and BoxCollider.
            // MeshObject is added on top of them.
            var meshObject = CreatePrimitiveSceneObject(PrimitiveType.Cube, currentWidget.widgetName).AddComponent<MeshObject>();
            meshObject.objectId = currentWidget.guid.ToString();
            meshObject.objectInstanceId = meshObject.gameObject.GetInstanceID();
            // The Rigidbody starts kinematic with gravity off, so nothing moves before the physics
            // category values stored on MeshObject are applied elsewhere.
            meshObject.gameObject.AddComponent<Rigidbody>().useGravity = false;
            meshObject.gameObject.GetComponent<Rigidbody>().isKinematic = true;
            // Marking this object as a prototype sends it to prototypeObjects rather than
            // basicObjects in AddObject, RemoveObject and the asset queries.
            meshObject.isPrototype = true;

            // ignoreRaycast mirrors the widget's isInteractable flag inversely.
            // CheckForBasicObject reads it later to decide whether a hit counts.
            meshObject.ignoreRaycast = !currentWidget.isInteractable;
            for (int i = 0; i < currentWidget.properties.Count; i++)
            {
                WidgetPropertyCategoryData currentCategory = currentWidget.properties[i];

                switch (currentCategory.categoryName)
                {
                    // Inside the for loop, continue behaves like break here: it ends this category
                    // and moves on to the next one.
                    case "object":

                        meshObject.isVisible = Expressions.StringToBool(GetWidgetCategoryPropertyData("visible", currentCategory));

                        continue;

                    case "position":
                        // For the prototype, the position category only supplies the child offset,
                        // so the prototype keeps the transform position it was created with.
                        meshObject.childOffset = ReadVector3("offset", currentCategory);

                        continue;
                    case "scale":

                        meshObject.transform.localScale = ReadVector3("scale", currentCategory);

                        continue;
                    case "model":

                        meshObject.assetID = GetWidgetCategoryPropertyData("model", currentCategory);
                        // Materials come from JSON in the "materials" property. ReadModelMaterials
                        // returns null when that property is missing or JsonHandler is absent.
                        meshObject.materials = ReadModelMaterials("materials", currentCategory);

                        continue;
                    case "physics":

                        // Collider layout, kinematic, gravity and mass are stored on MeshObject as
                        // values. The Rigidbody added above is not changed here.
                        meshObject.colliders = ReadColliderData("colliderData", currentCategory);
                        meshObject.kinematic = Expressions.StringToBool(GetWidgetCategoryPropertyData("kinematic", currentCategory));
                        meshObject.gravity = Expressions.StringToBool(GetWidgetCategoryPropertyData("gravity", currentCategory));
                        meshObject.mass = Expressions.StringToFloat(GetWidgetCategoryPropertyData("mass", currentCategory));

                        continue;
                    case "light":

                        meshObject.castShadows = Expressions.StringToBool(GetWidgetCategoryPropertyData("shadow cast", currentCategory));
                        meshObject.receiveShadows = Expressions.StringToBool(GetWidgetCategoryPropertyData("shadow receive", currentCategory));


                        continue;
                }
            }

            // The second object goes through the same cube, MeshObject and kinematic Rigidbody
            // setup, but is not marked as a prototype, and visibility, model, physics and light
            // settings are not copied to it.
            var lineObject = CreatePrimitiveSceneObject(PrimitiveType.Cube, currentWidget.widgetName).AddComponent<MeshObject>();
            lineObject.objectId = currentWidget.guid.ToString();
            lineObject.objectInstanceId = lineObject.gameObject.GetInstanceID();
            lineObject.gameObject.AddComponent<Rigidbody>().useGravity = false;
            lineObject.gameObject.GetComponent<Rigidbody>().isKinematic = true;

            // A second pass over the same categories applies the placement values that the first
            // pass did not apply.
            for (int i = 0; i < currentWidget.properties.Count; i++)
            {
                WidgetPropertyCategoryData currentCategory = currentWidget.properties[i];

                switch (currentCategory.categoryName)
                {
                    case "position":
                        lineObject.transform.localPosition = ReadVector3("position", currentCategory);
                        lineObject.childOffset = ReadVector3("offset", currentCategory);

                        continue;
                    case "rotation":
                        lineObject.transform.localEulerAngles = ReadVector3("rotation", currentCategory);

                        continue;
                    case "scale":

                        lineObject.transform.localScale = ReadVector3("scale", currentCategory);

                        continue;
                }
            }
        }
        /// <summary>
        /// Builds a screen-space image under the UI canvas. It starts centred at 100 by 100 units,
        /// and the position, rotation, scale and image categories then override those defaults.
        /// </summary>
        private static void Create2DPicture(WidgetData currentWidget)
        {

            Console.Log("Adding 2D Picture", "[SceneUtilities]", LogLevel.Engine);
            // Passing null as the type gives an empty GameObject. Adding RectTransform replaces
            // its plain Transform, which is what lets it sit under a Canvas.
            var img2DObject = CreatePrimitiveSceneObject(null, currentWidget.widgetName).AddComponent<Picture2DObject>();
            img2DObject.objectId = currentWidget.guid.ToString();
            img2DObject.objectInstanceId = img2DObject.gameObject.GetInstanceID();
            img2DObject.gameObject.AddComponent<RectTransform>();
            img2DObject.gameObject.AddComponent<CanvasRenderer>();
            img2DObject.gameObject.AddComponent<RawImage>();
            img2DObject.gameObject.GetComponent<RawImage>().raycastTarget = true;
            img2DObject.gameObject.layer = LayerMask.NameToLayer("UI");
            // Parenting happens before the RectTransform values are set, so the anchors and
            // positions below are measured in canvas space.
            img2DObject.transform.SetParent(OMap.Get<PlatformManager>().uiCanvas.transform);

            RectTransform rectTransform = img2DObject.gameObject.GetComponent<RectTransform>();

            // Default layout: anchors and pivot at the centre, no offset, 100 by 100 size, unit
            // scale. A widget with no position or scale category keeps this layout.
            rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            rectTransform.pivot = new Vector2(0.5f, 0.5f);
            rectTransform.anchoredPosition = Vector2.zero;
            rectTransform.sizeDelta = new Vector2(100, 100);
            rectTransform.localScale = Vector3.one;

            img2DObject.ignoreRaycast = !currentWidget.isInteractable;
            for (int i = 0; i < currentWidget.properties.Count; i++)
            {
                WidgetPropertyCategoryData currentCategory = currentWidget.properties[i];

                switch (currentCategory.categoryName)
                {
                    case "object":

                        img2DObject.isVisible = Expressions.StringToBool(GetWidgetCategoryPropertyData("visible", currentCategory));

                        break;
                    // The single Anchor value sets both anchorMin and anchorMax, giving a point
                    // anchor. x and y are then offsets from that point; for example, Anchor at the
                    // centre with x 50 and y -20 puts the pivot 50 units right of and 20 below the
                    // parent's centre.
                    case "position":

                        rectTransform.anchorMin = Expressions.AnchorToNumbers(GetWidgetCategoryPropertyData("Anchor", currentCategory));
                        rectTransform.anchorMax = Expressions.AnchorToNumbers(GetWidgetCategoryPropertyData("Anchor", currentCategory));
                        // Clearing anchoredPosition3D first also resets z to zero, because the
                        // following line sets only x and y.
                        rectTransform.anchoredPosition3D = Vector3.zero;
                        rectTransform.anchoredPosition = new Vector2(Expressions.StringToFloat(GetWidgetCategoryPropertyData("x", currentCategory)), Expressions.StringToFloat(GetWidgetCategoryPropertyData("y", currentCategory)));

                        break;
                    case "rotation":

                        rectTransform.localEulerAngles = new Vector3(0, 0, Expressions.StringToFloat(GetWidgetCategoryPropertyData("rotation", currentCategory)));

                        break;
                    // Scale is expressed as size: localScale is forced back to one and the scale x
                    // and scale y values become sizeDelta. For example, 200 and 50 give a 200 by
                    // 50 rectangle with no stretching of its contents.
                    case "scale":

                        rectTransform.localScale = Vector3.one;
                        rectTransform.sizeDelta = new Vector2(Expressions.StringToFloat(GetWidgetCategoryPropertyData("scale x", currentCategory)), Expressions.StringToFloat(GetWidgetCategoryPropertyData("scale y", currentCategory)));

                        break;
                    // Only the asset id is stored here. The texture itself is not assigned to the
                    // RawImage in this method.
                    case "image":

                        img2DObject.assetID = GetWidgetCategoryPropertyData("image", currentCategory);
                        break;
                }
            }
        }
        /// <summary>
        /// Creates a light widget on an empty GameObject. It starts as a white directional light
        /// with intensity and bounce intensity of 1 and automatic render mode, and these defaults
        /// hold until a light category overrides them.
        /// </summary>
        private static void CreateLight(WidgetData currentWidget)
        {
            var light = CreatePrimitiveSceneObject(null, currentWidget.widgetName).AddComponent<LightObject>();
            light.objectId = currentWidget.guid.ToString();
            light.objectInstanceId = light.gameObject.GetInstanceID();
            // The Light component is fetched again with GetComponent for each setting, so all of
            // these defaults land on the same single Light.
            light.gameObject.AddComponent<Light>();
            light.gameObject.GetComponent<Light>().type = LightType.Directional;
            light.gameObject.GetComponent<Light>().color = Color.white;
            light.gameObject.GetComponent<Light>().intensity = 1.0f;
            light.gameObject.GetComponent<Light>().bounceIntensity = 1.0f;
            light.gameObject.GetComponent<Light>().renderMode = LightRenderMode.Auto;


            for (int i = 0; i < currentWidget.properties.Count; i++)
            {
                WidgetPropertyCategoryData currentCategory = currentWidget.properties[i];

                switch (currentCategory.categoryName)
                {
                    case "object":

                        light.isVisible = Expressions.StringToBool(GetWidgetCategoryPropertyData("visible", currentCategory));

                        break;
                    case "position":

                        light.transform.localPosition = ReadVector3("position", currentCategory);

                        break;
                    case "rotation":

                        light.transform.localEulerAngles = ReadVector3("rotation", currentCategory);

                        break;
                    // Colour, intensity, type, range and spot angle all come from this one
                    // category. A light widget without it stays a white directional light.
                    case "light":

                        light.GetComponent<Light>().color = Expressions.NoUnityStringToColor(GetWidgetCategoryPropertyData("color", currentCategory));
                        // float.Parse uses the current thread culture and throws FormatException
                        // when the property is missing, because the lookup then returns an empty
                        // string.
                        light.GetComponent<Light>().intensity = float.Parse(GetWidgetCategoryPropertyData("intensity", currentCategory));
                        // Shadows are applied only in Windows and macOS players and editors. On
                        // every other platform the Light keeps whatever shadow mode it had, and
                        // the shadows property is not read. A true value gives soft shadows, and
                        // false turns them off.
                        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
                        {
                            bool shadowsEnabled = Expressions.StringToBool(GetWidgetCategoryPropertyData("shadows", currentCategory));
                            Console.Log("Light " + light.gameObject.name + " shadows is set to " + shadowsEnabled, "[SceneUtilities]", LogLevel.Scene);

                            if (shadowsEnabled == true)
                            {
                                light.gameObject.GetComponent<Light>().shadows = LightShadows.Soft;
                            }
                            else
                            {
                                light.gameObject.GetComponent<Light>().shadows = LightShadows.None;
                            }
                        }

                        // The type read here replaces the directional default. Range and spot
                        // angle are set whatever the resulting type is.
                        LightType activeLightType = Expressions.StringToLightType(GetWidgetCategoryPropertyData("Light Type", currentCategory));
                        light.gameObject.GetComponent<Light>().type = activeLightType;
                        light.gameObject.GetComponent<Light>().range = Expressions.StringToFloat(GetWidgetCategoryPropertyData("Light Range", currentCategory));
                        light.gameObject.GetComponent<Light>().spotAngle = Expressions.StringToFloat(GetWidgetCategoryPropertyData("Light Angle", currentCategory));


                        break;


                }
            }
        }
        /// <summary>
        /// Builds a screen-space video under the UI canvas, using the same default 100 by 100
        /// centred layout and the same property handling as the 2D picture, plus an audio source
        /// and a video category.
        /// </summary>
        private static void Create2DVideo(WidgetData currentWidget)
        {
            var vid2dObject = CreatePrimitiveSceneObject(null, currentWidget.widgetName).AddComponent<Video2DObject>();
            vid2dObject.objectId = currentWidget.guid.ToString();
            vid2dObject.objectInstanceId = vid2dObject.gameObject.GetInstanceID();
            vid2dObject.gameObject.AddComponent<RectTransform>();
            vid2dObject.gameObject.AddComponent<CanvasRenderer>();
            vid2dObject.gameObject.AddComponent<RawImage>();
            vid2dObject.gameObject.GetComponent<RawImage>().raycastTarget = true;
            // The AudioSource is created and passed to the object in one step. A spatialBlend of 0
            // makes its sound fully 2D, so volume does not depend on listener position.
            vid2dObject.SetSoundSource(vid2dObject.gameObject.AddComponent<AudioSource>());
            vid2dObject.gameObject.GetComponent<AudioSource>().spatialBlend = 0.0f;
            vid2dObject.gameObject.layer = LayerMask.NameToLayer("UI");
            vid2dObject.transform.SetParent(OMap.Get<PlatformManager>().uiCanvas.transform);

            RectTransform rectTransform = vid2dObject.gameObject.GetComponent<RectTransform>();

            rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            rectTransform.pivot = new Vector2(0.5f, 0.5f);
            rectTransform.anchoredPosition = Vector2.zero;
            rectTransform.sizeDelta = new Vector2(100, 100);
            rectTransform.localScale = Vector3.one;
            // Registration with the video handler happens before the property loop, so the handler
            // receives the object before its asset id, autoplay and transparency have been set.
            if (PlatformManager.videoHandler != null)
            {
                PlatformManager.videoHandler.AddVideoObject(vid2dObject);
            }

            vid2dObject.ignoreRaycast = !currentWidget.isInteractable;
            for (int i = 0; i < currentWidget.properties.Count; i++)
            {
                WidgetPropertyCategoryData currentCategory = currentWidget.properties[i];

                switch (currentCategory.categoryName)
                {
                    case "object":

                        vid2dObject.isVisible = Expressions.StringToBool(GetWidgetCategoryPropertyData("visible", currentCategory));

                        break;
                    case "position":

                        rectTransform.anchorMin = Expressions.AnchorToNumbers(GetWidgetCategoryPropertyData("Anchor", currentCategory));
                        rectTransform.anchorMax = Expressions.AnchorToNumbers(GetWidgetCategoryPropertyData("Anchor", currentCategory));
                        rectTransform.anchoredPosition3D = Vector3.zero;
                        rectTransform.anchoredPosition = new Vector2(Expressions.StringToFloat(GetWidgetCategoryPropertyData("x", currentCategory)), Expressions.StringToFloat(GetWidgetCategoryPropertyData("y", currentCategory)));

                        break;
                    case "rotation":

                        rectTransform.localEulerAngles = new Vector3(0, 0, Expressions.StringToFloat(GetWidgetCategoryPropertyData("rotation", currentCategory)));

                        break;
                    case "scale":

                        rectTransform.localScale = Vector3.one;
                        rectTransform.sizeDelta = new Vector2(Expressions.StringToFloat(GetWidgetCategoryPropertyData("scale x", currentCategory)), Expressions.StringToFloat(GetWidgetCategoryPropertyData("scale y", currentCategory)));

                        break;
                    // Autoplay, transparency and the video asset id are only stored on the object.
                    // Playback is not started here.
                    case "video":
                        vid2dObject.autoPlay = Expressions.StringToBool(GetWidgetCategoryPropertyData("Auto play", currentCategory));
                        vid2dObject.isTransparent = Expressions.StringToBool(GetWidgetCategoryPropertyData("transparent", currentCategory));
                        vid2dObject.assetID = GetWidgetCategoryPropertyData("video", currentCategory);

                        break;
                }
            }
        }
        /// <summary>
        /// Creates a non-spatial sound. It sits under the UI canvas and on the UI layer, but
        /// carries no visual or RectTransform components, so only its visible flag and audio
        /// settings are applied.
        /// </summary>
        private static void Create2DSound(WidgetData currentWidget)
        {
            var sound2dObject = CreatePrimitiveSceneObject(null, currentWidget.widgetName).AddComponent<SoundObject>();
            sound2dObject.objectId = currentWidget.guid.ToString();
            sound2dObject.objectInstanceId = sound2dObject.gameObject.GetInstanceID();
            sound2dObject.SetSoundSource(sound2dObject.gameObject.AddComponent<AudioSource>());
            // A spatialBlend of 0 keeps the sound 2D.
            sound2dObject.gameObject.GetComponent<AudioSource>().spatialBlend = 0.0f;
            sound2dObject.transform.SetParent(OMap.Get<PlatformManager>().uiCanvas.transform);
            sound2dObject.gameObject.layer = LayerMask.NameToLayer("UI");

            for (int i = 0; i < currentWidget.properties.Count; i++)
            {
                WidgetPropertyCategoryData currentCategory = currentWidget.properties[i];

                switch (currentCategory.categoryName)
                {
                    case "object":

                        sound2dObject.isVisible = Expressions.StringToBool(GetWidgetCategoryPropertyData("visible", currentCategory));

                        break;
                    // Volume and pitch use float.Parse, which uses the current culture and throws
                    // FormatException when either property is missing. Such an exception stops the
                    // rest of this widget's categories from being applied.
                    case "audio":
                        sound2dObject.autoPlay = Expressions.StringToBool(GetWidgetCategoryPropertyData("Auto play", currentCategory));
                        sound2dObject.assetID = GetWidgetCategoryPropertyData("sound", currentCategory);
                        sound2dObject.SetVolume(float.Parse(GetWidgetCategoryPropertyData("volume", currentCategory)));
                        sound2dObject.SetPitch(float.Parse(GetWidgetCategoryPropertyData("pitch", currentCategory)));

                        break;
                }
            }
        }
        /// <summary>
        /// Builds a screen-space UI Text with fixed defaults (white, normal style, size 28,
        /// upper-centre alignment, wrapping and truncation), then applies the same layout
        /// categories as the other 2D widgets plus a text category.
        /// </summary>
        private static void Create2DText(WidgetData currentWidget)
        {

            Console.Log("Adding 2D Text", "[SceneUtilities]", LogLevel.Engine);
            var text2dObject = CreatePrimitiveSceneObject(null, currentWidget.widgetName).AddComponent<Text2DObject>();
            text2dObject.objectId = currentWidget.guid.ToString();
            text2dObject.objectInstanceId = text2dObject.gameObject.GetInstanceID();
            text2dObject.gameObject.AddComponent<RectTransform>();
            text2dObject.gameObject.AddComponent<CanvasRenderer>();
            text2dObject.gameObject.AddComponent<Text>();
            text2dObject.gameObject.GetComponent<Text>().raycastTarget = true;
            // Text is wrapped horizontally and cut off vertically, so the rectangle size set by
            // the scale category limits how much text shows.
            text2dObject.gameObject.GetComponent<Text>().alignment = TextAnchor.UpperCenter;
            text2dObject.gameObject.GetComponent<Text>().horizontalOverflow = HorizontalWrapMode.Wrap;
            text2dObject.gameObject.GetComponent<Text>().verticalOverflow = VerticalWrapMode.Truncate;
            text2dObject.gameObject.GetComponent<Text>().supportRichText = true;
            text2dObject.gameObject.GetComponent<Text>().color = Color.white;
            text2dObject.gameObject.GetComponent<Text>().fontStyle = FontStyle.Normal;
            text2dObject.gameObject.GetComponent<Text>().fontSize = 28;
            text2dObject.gameObject.GetComponent<Text>().lineSpacing = 1f;
            // The font is created from an OS font at size 28, to match the default fontSize.
            text2dObject.gameObject.GetComponent<Text>().font = Font.CreateDynamicFontFromOSFont("Ariel", 28);
            text2dObject.transform.SetParent(OMap.Get<PlatformManager>().uiCanvas.transform);
            text2dObject.gameObject.layer = LayerMask.NameToLayer("UI");

            RectTransform rectTransform = text2dObject.gameObject.GetComponent<RectTransform>();

            rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            rectTransform.pivot = new Vector2(0.5f, 0.5f);
            rectTransform.anchoredPosition = Vector2.zero;
            rectTransform.sizeDelta = new Vector2(100, 100);
            rectTransform.localScale = Vector3.one;

            text2dObject.ignoreRaycast = !currentWidget.isInteractable;
            for (int i = 0; i < currentWidget.properties.Count; i++)
            {
                WidgetPropertyCategoryData currentCategory = currentWidget.properties[i];

                switch (currentCategory.categoryName)
                {
                    case "object":

                        text2dObject.isVisible = Expressions.StringToBool(GetWidgetCategoryPropertyData("visible", currentCategory));

                        break;
                    case "position":

                        rectTransform.anchorMin = Expressions.AnchorToNumbers(GetWidgetCategoryPropertyData("Anchor", currentCategory));
                        rectTransform.anchorMax = Expressions.AnchorToNumbers(GetWidgetCategoryPropertyData("Anchor", currentCategory));
                        rectTransform.anchoredPosition3D = Vector3.zero;
                        rectTransform.anchoredPosition = new Vector2(Expressions.StringToFloat(GetWidgetCategoryPropertyData("x", currentCategory)), Expressions.StringToFloat(GetWidgetCategoryPropertyData("y", currentCategory)));

                        break;
                    case "rotation":

                        rectTransform.localEulerAngles = new Vector3(0, 0, Expressions.StringToFloat(GetWidgetCategoryPropertyData("rotation", currentCategory)));

                        break;
                    case "scale":

                        rectTransform.localScale = Vector3.one;
                        rectTransform.sizeDelta = new Vector2(Expressions.StringToFloat(GetWidgetCategoryPropertyData("scale x", currentCategory)), Expressions.StringToFloat(GetWidgetCategoryPropertyData("scale y", currentCategory)));

                        break;
                    // A font size that is missing or not an integer makes Convert.ToInt32 throw.
                    // The catch swallows that and keeps 28; for example, "32" gives 32, while
                    // "32.5" or an empty value leaves 28.
                    case "text":
                        try
                        {
                            text2dObject.gameObject.GetComponent<Text>().fontSize = Convert.ToInt32(GetWidgetCategoryPropertyData("font size", currentCategory));
                        }
                        catch
                        {
                            //Keeping the default font size
                        }

                        // The text is assigned even when the font size failed. supportRichText is
                        // on, so markup tags in it are interpreted.
                        text2dObject.gameObject.GetComponent<Text>().text = GetWidgetCategoryPropertyData("text", currentCategory);

                        break;
                }
            }
        }

        /// <summary>
        /// Builds a world-space text object with its own MeshRenderer and MeshFilter and a trigger
        /// BoxCollider. It registers with the 3D text handler when there is one, then applies
        /// transform and text categories.
        /// </summary>
        private static void Create3DText(WidgetData currentWidget)
        {
            var text3dObject = CreatePrimitiveSceneObject(null, currentWidget.widgetName).AddComponent<Text3DObject>();
            text3dObject.objectId = currentWidget.guid.ToString();
            text3dObject.objectInstanceId = text3dObject.gameObject.GetInstanceID();
            text3dObject.gameObject.AddComponent<MeshRenderer>();
            text3dObject.gameObject.AddComponent<MeshFilter>();
            // The collider is a trigger, so it can take raycasts without physically blocking other
            // bodies.
            text3dObject.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            // Registration happens before the text and font size are set.
            if (PlatformManager.I3DTextHandler != null)
            {
                PlatformManager.I3DTextHandler.AddTextObject(text3dObject);
            }

            text3dObject.ignoreRaycast = !currentWidget.isInteractable;
            for (int i = 0; i < currentWidget.properties.Count; i++)
            {
                WidgetPropertyCategoryData currentCategory = currentWidget.properties[i];

                switch (currentCategory.categoryName)
                {
                    case "object":

                        text3dObject.isVisible = Expressions.StringToBool(GetWidgetCategoryPropertyData("visible", currentCategory));

                        break;
                    case "position":

                        text3dObject.transform.localPosition = ReadVector3("position", currentCategory);

                        break;
                    case "rotation":

                        text3dObject.transform.localEulerAngles = ReadVector3("rotation", currentCategory);

                        break;
                    case "scale":

                        text3dObject.transform.localScale = ReadVector3("scale", currentCategory);

                        break;
                    // As with 2D text, a font size that fails to convert throws inside the try and
                    // is ignored, so the object keeps its own default size. SetText still runs
                    // afterwards.
                    case "text":
                        try
                        {
                            text3dObject.SetFontSize(Convert.ToSingle(GetWidgetCategoryPropertyData("font size", currentCategory)));
                        }
                        catch
                        {
                            //Keeping the default font size
                        }
                        text3dObject.SetText(GetWidgetCategoryPropertyData("text", currentCategory));

                        break;
                }
            }
        }
        /// <summary>
        /// Creates a positional sound. Only its position is applied, as rotation and scale
        /// categories are not handled for this type.
        /// </summary>
        private static void Create3DSound(WidgetData currentWidget)
        {
            var sound3dObject = CreatePrimitiveSceneObject(null, currentWidget.widgetName).AddComponent<Sound3DObject>();
            sound3dObject.objectId = currentWidget.guid.ToString();
            sound3dObject.objectInstanceId = sound3dObject.gameObject.GetInstanceID();
            sound3dObject.SetSoundSource(sound3dObject.gameObject.AddComponent<AudioSource>());
            // A spatialBlend of 1 makes the sound fully 3D, so it attenuates and pans relative to
            // the listener.
            sound3dObject.gameObject.GetComponent<AudioSource>().spatialBlend = 1.0f;

            for (int i = 0; i < currentWidget.properties.Count; i++)
            {
                WidgetPropertyCategoryData currentCategory = currentWidget.properties[i];

                switch (currentCategory.categoryName)
                {
                    case "object":

                        sound3dObject.isVisible = Expressions.StringToBool(GetWidgetCategoryPropertyData("visible", currentCategory));

                        break;
                    case "position":

                        sound3dObject.transform.localPosition = ReadVector3("position", currentCategory);

                        break;
                    case "audio":

                        sound3dObject.autoPlay = Expressions.StringToBool(GetWidgetCategoryPropertyData("Auto play", currentCategory));

                        sound3dObject.assetID = GetWidgetCategoryPropertyData("sound", currentCategory);
                        // Convert.ToSingle on an empty string throws FormatException, so a missing
                        // volume, pitch or range stops this widget's remaining categories.
                        sound3dObject.SetVolume(Convert.ToSingle(GetWidgetCategoryPropertyData("volume", currentCategory)));
                        sound3dObject.SetPitch(Convert.ToSingle(GetWidgetCategoryPropertyData("pitch", currentCategory)));
                        // The range property sets the minimum distance, the radius within which
                        // the sound plays at full volume.
                        sound3dObject.SetMinDistance(Convert.ToSingle(GetWidgetCategoryPropertyData("range", currentCategory)));

                        break;
                }
            }
        }
        /// <summary>
        /// Builds a video on a primitive chosen by the widget's "primitive type" property,
        /// defaulting to a quad, optionally with an inverted mesh. It then swaps the primitive's
        /// collider for a trigger collider, registers with the video handler, and adds a fully 3D
        /// audio source before applying properties.
        /// </summary>
        private static void Create3DVideo(WidgetData currentWidget)
        {
            // GetPrimitiveType searches all categories each time it is called. It runs three times
            // in this method, and GetInvertedStatus twice.
            Console.Log("Instantiating 3D video Prefab..." + GetPrimitiveType(currentWidget).ToString(), "[SceneUtilities]", LogLevel.Engine);

            var vid3dObject = CreatePrimitiveSceneObject(GetPrimitiveType(currentWidget), currentWidget.widgetName, GetInvertedStatus(currentWidget)).AddComponent<Video3DObject>();
            vid3dObject.objectId = currentWidget.guid.ToString();
            vid3dObject.objectInstanceId = vid3dObject.gameObject.GetInstanceID();
            // A quad primitive comes with a MeshCollider. DestroyImmediate removes it at once,
            // unlike Destroy, so it is already gone when AddCollider runs.
            if (vid3dObject.GetComponent<MeshCollider>() != null)
            {
                UnityEngine.Object.DestroyImmediate(vid3dObject.GetComponent<MeshCollider>());
            }
            // AddCollider removes box or sphere colliders that came with the primitive and adds a
            // trigger collider sized for that shape.
            AddCollider(GetPrimitiveType(currentWidget), GetInvertedStatus(currentWidget), vid3dObject.gameObject);

            // Registration happens before the video properties are applied, as in the 2D video.
            if (PlatformManager.videoHandler != null)
            {
                PlatformManager.videoHandler.AddVideoObject(vid3dObject);
            }

            // The audio source is added after the video handler registration, so it does not yet
            // exist when the handler first receives the object.
            vid3dObject.SetSoundSource(vid3dObject.gameObject.AddComponent<AudioSource>());
            vid3dObject.gameObject.GetComponent<AudioSource>().spatialBlend = 1.0f;

            vid3dObject.ignoreRaycast = !currentWidget.isInteractable;
            for (int i = 0; i < currentWidget.properties.Count; i++)
            {
                WidgetPropertyCategoryData currentCategory = currentWidget.properties[i];

                switch (currentCategory.categoryName)
                {
                    case "object":

                        vid3dObject.isVisible = Expressions.StringToBool(GetWidgetCategoryPropertyData("visible", currentCategory));

                        break;
                    case "position":

                        vid3dObject.transform.localPosition = ReadVector3("position", currentCategory);

                        break;
                    case "rotation":

                        vid3dObject.transform.localEulerAngles = ReadVector3("rotation", currentCategory);

                        break;
                    case "scale":

                        vid3dObject.transform.localScale = ReadVector3("scale", currentCategory);

                        break;
                    case "video":
                        vid3dObject.autoPlay = Expressions.StringToBool(GetWidgetCategoryPropertyData("Auto play", currentCategory));
                        vid3dObject.isTransparent = Expressions.StringToBool(GetWidgetCategoryPropertyData("transparent", currentCategory));
                        vid3dObject.assetID = GetWidgetCategoryPropertyData("video", currentCategory);
                        // The stereoscopic flag is read only here and in the 3D picture. 2D video
                        // does not have it.
                        vid3dObject.isStereoscopic = Expressions.StringToBool(GetWidgetCategoryPropertyData("stereoscopic", currentCategory));

                        break;
                }
            }
        }
        /// <summary>
        /// Builds an image on a quad, cube or sphere, optionally inverted, swaps in a trigger
        /// collider, and picks a material from the inverted flag and the light effective flag.
        /// </summary>
        private static void Create3DPicture(WidgetData currentWidget)
        {
            // The inverted flag is read once and reused, both for mesh and collider selection and
            // for the material choice in the image category.
            bool inverted = GetInvertedStatus(currentWidget);
            var img3dObject = CreatePrimitiveSceneObject(GetPrimitiveType(currentWidget), currentWidget.widgetName, inverted).AddComponent<Picture3DObject>();
            img3dObject.objectId = currentWidget.guid.ToString();
            img3dObject.objectInstanceId = img3dObject.gameObject.GetInstanceID();
            // The quad's MeshCollider is removed immediately, as in Create3DVideo, before
            // AddCollider adds a trigger collider.
            if (img3dObject.GetComponent<MeshCollider>() != null)
            {
                UnityEngine.Object.DestroyImmediate(img3dObject.GetComponent<MeshCollider>());
            }
            AddCollider(GetPrimitiveType(currentWidget), inverted, img3dObject.gameObject);

            // Each object gets its own copy of the fade material, so later changes to it do not
            // affect other objects. This default stands only until an image category is processed.
            img3dObject.GetComponent<Renderer>().material = new Material(ResourcesUtilities.basicFadeMaterial);


            img3dObject.ignoreRaycast = !currentWidget.isInteractable;
            for (int i = 0; i < currentWidget.properties.Count; i++)
            {
                WidgetPropertyCategoryData currentCategory = currentWidget.properties[i];

                switch (currentCategory.categoryName)
                {
                    case "object":

                        img3dObject.isVisible = Expressions.StringToBool(GetWidgetCategoryPropertyData("visible", currentCategory));

                        break;
                    case "position":

                        img3dObject.transform.localPosition = ReadVector3("position", currentCategory);

                        break;
                    case "rotation":

                        img3dObject.transform.localEulerAngles = ReadVector3("rotation", currentCategory);

                        break;
                    case "scale":

                        img3dObject.transform.localScale = ReadVector3("scale", currentCategory);

                        break;
                    // The material is replaced once the image category is seen. Inverted meshes
                    // always get the unlit texture material with its shader set to the unlit
                    // texture shader. Otherwise the light effective flag decides: false gives the
                    // unlit texture material and true restores a fresh fade material. For example,
                    // inverted true with light effective true still gives the unlit material.
                    case "image":

                        img3dObject.assetID = GetWidgetCategoryPropertyData("image", currentCategory);
                        img3dObject.isStereoscopic = Expressions.StringToBool(GetWidgetCategoryPropertyData("stereoscopic", currentCategory));

                        bool isLightEffective = Expressions.StringToBool(GetWidgetCategoryPropertyData("light effective", currentCategory));
                        if (inverted)
                        {
                            img3dObject.GetComponent<Renderer>().material = new Material(ResourcesUtilities.basicUnlitTexture);
                            img3dObject.GetComponent<Renderer>().material.shader = ResourcesUtilities.unlitTextureShader;
                        }
                        else if (!isLightEffective)
                        {
                            img3dObject.GetComponent<Renderer>().material = new Material(ResourcesUtilities.basicUnlitTexture);
                        }
                        else
                        {
                            img3dObject.GetComponent<Renderer>().material = new Material(ResourcesUtilities.basicFadeMaterial);
                        }

                        break;
                }
            }
        }
        /// <summary>
        /// Creates the point-cloud widget object with a MeshFilter and MeshRenderer, attaches the
        /// point-cloud builder and CSV dataset parser components, and takes the dataset asset id
        /// from the inputs category.
        /// </summary>
        private static void CreateBiObject(WidgetData currentWidget)
        {

            Console.Log("Adding BI Object", "[SceneUtilities]", LogLevel.Engine);
            var biObject = CreatePrimitiveSceneObject(null, currentWidget.widgetName).AddComponent<BiObject>();
            biObject.gameObject.AddComponent<MeshFilter>();
            biObject.gameObject.AddComponent<MeshRenderer>();
            biObject.objectId = currentWidget.guid.ToString();
            biObject.objectInstanceId = biObject.gameObject.GetInstanceID();
            //Setting the References needed for Data
            biObject.gameObject.AddComponent<PointCloudMaker>();
            // The point-cloud builder and CSV parser are added before any properties are read, so
            // they exist as soon as the object's other components look for them.
            biObject.gameObject.AddComponent<DataSetParserCsv>();
            // The parent is set again to PlatformManager.instance's transform, after
            // CreatePrimitiveSceneObject already parented it to the PlatformManager that OMap
            // returns.
            biObject.transform.SetParent(PlatformManager.instance.transform);

            biObject.ignoreRaycast = !currentWidget.isInteractable;
            for (int i = 0; i < currentWidget.properties.Count; i++)
            {
                WidgetPropertyCategoryData currentCategory = currentWidget.properties[i];

                switch (currentCategory.categoryName)
                {
                    case "object":

                        biObject.isVisible = Expressions.StringToBool(GetWidgetCategoryPropertyData("visible", currentCategory));

                        break;
                    case "position":

                        biObject.transform.localPosition = ReadVector3("position", currentCategory);

                        break;
                    case "rotation":

                        biObject.transform.localEulerAngles = ReadVector3("rotation", currentCategory);

                        break;
                    case "scale":

                        biObject.transform.localScale = ReadVector3("scale", currentCategory);

                        break;
                    // Only the dataset asset id is stored. Parsing and building the cloud are not
                    // started here.
                    case "inputs":

                        biObject.assetID = GetWidgetCategoryPropertyData("dataset", currentCategory);

                        break;
                }
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Linear search of one category for a property whose name matches, ignoring case. The
        /// first match wins, so with duplicates the earlier entry is returned. For example, asking
        /// for "Visible" finds a property stored as "visible". When nothing matches, it logs and
        /// returns an empty string instead of null, which the callers' converters then receive.
        /// </summary>
        public static string GetWidgetCategoryPropertyData(string propertyName, WidgetPropertyCategoryData currentCategory)
        {
            for (int i = 0; i < currentCategory.properties.Count; i++)
            {
                WidgetPropertyData currentProperty = currentCategory.properties[i];
                // Both sides are lower-cased with the current culture before they are compared.
                if (currentProperty.propertyName.ToString().ToLower() == propertyName.ToLower())
                {
                    return currentProperty.data.mainData;
                }
            }

            // A missing property is logged at engine level only, not as a warning or error, so the
            // creators continue with the empty value.
            Console.Log("Data not found " + propertyName + " in " + currentCategory.categoryName, "[SceneUtilities]", LogLevel.Engine);
            return string.Empty;
        }

        /// <summary>
        /// Instantiates a prefab as a scene object under PlatformManager.instance and stamps the
        /// given id and its new instance id onto its BasicObject. The prefab must carry a
        /// BasicObject component, otherwise GetComponent returns null and the assignments throw.
        /// </summary>
        public static GameObject CreateSceneObject(GameObject prefab, string myName, string id)
        {
            GameObject basicObject = UnityEngine.Object.Instantiate(prefab);
            basicObject.transform.SetParent(PlatformManager.instance.transform);
            basicObject.name = myName;
            basicObject.GetComponent<BasicObject>().objectId = id;
            basicObject.GetComponent<BasicObject>().objectInstanceId = basicObject.GetInstanceID();

            return basicObject;
        }

        /// <summary>
        /// Makes the GameObject that every creator starts from. A type gives a Unity primitive with
        /// its mesh, renderer and collider; null gives an empty GameObject. With inverse set, cubes
        /// and spheres get the inverted meshes from ResourcesUtilities; inverse on other primitive
        /// types or on null has no effect. The result is parented under the PlatformManager from
        /// OMap and renamed.
        /// </summary>
        public static GameObject CreatePrimitiveSceneObject(PrimitiveType? type, string myName, bool inverse = false)
        {
            GameObject basicObject = null;

            if (type != null)
            {
                basicObject = GameObject.CreatePrimitive(type.Value);
            }
            else
            {
                basicObject = new GameObject();
            }

            // Only the mesh is swapped. The renderer and the primitive's original collider stay as
            // created.
            if (inverse && type != null)
            {
                if (type == PrimitiveType.Cube)
                {
                    basicObject.GetComponent<MeshFilter>().mesh = ResourcesUtilities.cubeMesh;
                }
                else if (type == PrimitiveType.Sphere)
                {
                    basicObject.GetComponent<MeshFilter>().mesh = ResourcesUtilities.sphereMesh;
                }
            }


            // Parenting uses the default SetParent behaviour, which keeps the world position, so a
            // new object at the origin stays at the world origin whatever the manager's transform
            // is.
            basicObject.transform.SetParent(OMap.Get<PlatformManager>().transform);
            basicObject.name = myName;

            return basicObject;
        }

        /// <summary>
        /// Replaces an object's box or sphere collider with a trigger collider matched to the
        /// primitive shape. Spheres get a radius of 1, cubes a 1 by 1 by 1 box, and every other
        /// type (including quad) a 1 by 1 box only 0.001 deep, which fits a flat quad face.
        /// </summary>
        public static void AddCollider(PrimitiveType type, bool inverse, GameObject obj)
        {
            // Destroy is deferred by Unity to the end of the frame. The MeshCollider, by contrast,
            // is removed with DestroyImmediate by the callers before this method runs.
            if (obj.GetComponent<BoxCollider>() != null)
            {
                UnityEngine.Object.Destroy(obj.GetComponent<BoxCollider>());
            }

            if (obj.GetComponent<SphereCollider>() != null)
            {
                UnityEngine.Object.Destroy(obj.GetComponent<SphereCollider>());
            }

            switch (type)
            {
                // Triggers take raycasts without physical collisions. For an inverted sphere the
                // radius written is 1.5, set through GetComponent after the new collider has been
                // added.
                case PrimitiveType.Sphere:

                    SphereCollider sCol = obj.AddComponent<SphereCollider>();

                    sCol.radius = 1f;
                    sCol.isTrigger = true;
                    if (inverse)
                    {
                        obj.GetComponent<SphereCollider>().radius = 1.5f;
                    }

                    break;
                case PrimitiveType.Cube:

                    BoxCollider bCol = obj.AddComponent<BoxCollider>();
                    bCol.size = new Vector3(1, 1, 1);
                    bCol.isTrigger = true;

                    break;
                // Quads and any other shape land here. The very thin depth keeps the box flat
                // against a plane-like mesh.
                default:

                    BoxCollider plCol = obj.AddComponent<BoxCollider>();
                    plCol.size = new Vector3(1, 1, 0.001f);
                    plCol.isTrigger = true;

                    break;
            }
        }

        /// <summary>
        /// Searches every category of the widget for a property named "primitive type", matched
        /// case-insensitively on the stored name, and deserializes its value through JsonHandler.
        /// The first match wins. If no such property exists, or JsonHandler is null, the result is
        /// Quad.
        /// </summary>
        public static PrimitiveType GetPrimitiveType(WidgetData widget)
        {
            for (int i = 0; i < widget.properties.Count; i++)
            {
                WidgetPropertyCategoryData currentCategory = widget.properties[i];

                for (int j = 0; j < currentCategory.properties.Count; j++)
                {
                    WidgetPropertyData currentProperty = currentCategory.properties[j];
                    // The JsonHandler check is part of the match, so when it is null the loop
                    // keeps going and finally falls through to the Quad default.
                    if (currentProperty.propertyName.ToLower() == ("primitive type") && PlatformManager.JsonHandler != null)
                    {
                        return PlatformManager.JsonHandler.DeserializePrimitiveType(currentProperty.data.mainData);
                    }
                }
            }
            return PrimitiveType.Quad;
        }

        /// <summary>
        /// Returns the StringToBool value of the first "inverted" property found in any category,
        /// matched case-insensitively. A widget without one counts as not inverted.
        /// </summary>
        public static bool GetInvertedStatus(WidgetData widget)
        {
            for (int i = 0; i < widget.properties.Count; i++)
            {
                WidgetPropertyCategoryData currentCategory = widget.properties[i];

                for (int j = 0; j < currentCategory.properties.Count; j++)
                {
                    WidgetPropertyData currentProperty = currentCategory.properties[j];
                    if (currentProperty.propertyName.ToLower() == ("inverted"))
                    {
                        return Expressions.StringToBool(currentProperty.data.mainData);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Looks up a named property and deserializes its JSON into a Vector3. The lookup runs
        /// twice, once for the empty check and once for the value. When JsonHandler is null or the
        /// property is missing or empty, it logs a warning and returns Vector3.zero. For example, a
        /// scale category without its "scale" entry gives an object a scale of zero.
        /// </summary>
        public static Vector3 ReadVector3(string propertyName, WidgetPropertyCategoryData category)
        {
            if (PlatformManager.JsonHandler != null && !string.IsNullOrEmpty(GetWidgetCategoryPropertyData(propertyName, category)))
            {
                return PlatformManager.JsonHandler.DeserializeVector3(GetWidgetCategoryPropertyData(propertyName, category));
            }
            Console.LogWarning("[SceneUtilities] Reading Vector3 Failed, JsonHandler " + PlatformManager.JsonHandler + " Property Name " + propertyName + " Category " + category.categoryName, "[SceneUtilities]");
            // Zero is returned for all three uses: position, rotation and scale.
            return Vector3.zero;
        }

        /// <summary>
        /// Same lookup pattern as ReadVector3, but it deserializes model materials and returns null
        /// on failure, which CreateMeshObject stores as is.
        /// </summary>
        public static ModelMaterials ReadModelMaterials(string propertyName, WidgetPropertyCategoryData category)
        {
            if (PlatformManager.JsonHandler != null && !string.IsNullOrEmpty(GetWidgetCategoryPropertyData(propertyName, category)))
            {
                return PlatformManager.JsonHandler.DeserializeModelMaterials(GetWidgetCategoryPropertyData(propertyName, category));
            }
            Console.LogWarning("[SceneUtilities] Reading ModelMaterials Failed, JsonHandler " + PlatformManager.JsonHandler + " Property Name " + propertyName + " Category " + category.categoryName, "[SceneUtilities]");
            return null;
        }

        /// <summary>
        /// Same lookup pattern for collider data, also returning null when the property or
        /// JsonHandler is missing.
        /// </summary>
        public static ColliderData ReadColliderData(string propertyName, WidgetPropertyCategoryData category)
        {
            if (PlatformManager.JsonHandler != null && !string.IsNullOrEmpty(GetWidgetCategoryPropertyData(propertyName, category)))
            {
                return PlatformManager.JsonHandler.DeserializeColliderData(GetWidgetCategoryPropertyData(propertyName, category));
            }
            Console.LogWarning("[SceneUtilities] Reading ColliderData Failed, JsonHandler " + PlatformManager.JsonHandler + " Property Name " + propertyName + " Category " + category.categoryName, "[SceneUtilities]");
            return null;
        }

        /// <summary>
        /// Registers an object in one of two maps. Non-prototypes go into basicObjects, where one
        /// objectId can hold many live instances keyed by GameObject instance id. Prototypes go
        /// into prototypeObjects, where only the first object for each objectId is kept and later
        /// ones are ignored.
        /// </summary>
        public static void AddObject(BasicObject obj)
        {
            if (!obj.isPrototype)
            {
                // For a new objectId, an empty inner map is created and the method calls itself
                // once. The second call finds the key and adds the object under its instance id.
                // Re-adding the same instance changes nothing.
                if (!PlatformManager.instance.basicObjects.ContainsKey(obj.objectId))
                {
                    PlatformManager.instance.basicObjects.Add(obj.objectId, new Dictionary<int, BasicObject>());
                    AddObject(obj);
                }
                else if (!PlatformManager.instance.basicObjects[obj.objectId].ContainsKey(obj.gameObject.GetInstanceID()))
                {
                    PlatformManager.instance.basicObjects[obj.objectId].Add(obj.gameObject.GetInstanceID(), obj);
                }
            }
            else
            {
                // A prototype with an objectId that is already registered is not added, so the
                // first one stays in place.
                if (!PlatformManager.instance.prototypeObjects.ContainsKey(obj.objectId))
                {
                    PlatformManager.instance.prototypeObjects.Add(obj.objectId, obj.gameObject);
                }
            }
        }

        /// <summary>
        /// Reports whether this exact instance is registered under its objectId. Prototypes always
        /// give false, even when they are present in prototypeObjects.
        /// </summary>
        public static bool ObjectExists(BasicObject obj)
        {
            if (!obj.isPrototype)
            {
                if (!PlatformManager.instance.basicObjects.ContainsKey(obj.objectId))
                {
                    return false;
                }
                else if (!PlatformManager.instance.basicObjects[obj.objectId].ContainsKey(obj.gameObject.GetInstanceID()))
                {
                    return false;
                }
                return true;
            }
            return false;
        }


        /// <summary>
        /// Unregisters an object. A non-prototype must have been registered under its objectId
        /// first, because the indexer throws KeyNotFoundException for an unknown id. Prototypes are
        /// removed only when present.
        /// </summary>
        public static void RemoveObject(BasicObject obj)
        {
            if (!obj.isPrototype)
            {
                PlatformManager.instance.basicObjects[obj.objectId].Remove(obj.gameObject.GetInstanceID());
                // Dropping the outer key once its inner map is empty means basicObjects never
                // keeps an id with no instances after a removal, which keeps GetObjectsOfType and
                // GetAllObjects from returning empty groups.
                if (PlatformManager.instance.basicObjects[obj.objectId].Count <= 0)
                {
                    PlatformManager.instance.basicObjects.Remove(obj.objectId);
                }
            }
            else
            {
                if (PlatformManager.instance.prototypeObjects.ContainsKey(obj.objectId))
                {
                    PlatformManager.instance.prototypeObjects.Remove(obj.objectId);
                }
            }
        }

        /// <summary>
        /// Returns the GameObjects of all registered non-prototype instances with the given
        /// objectId, in the inner dictionary's enumeration order. An unknown id returns null, not
        /// an empty array.
        /// </summary>
        public static GameObject[] GetObjectsOfType(string objectId)
        {
            if (PlatformManager.instance.basicObjects.ContainsKey(objectId))
            {
                // The values are copied into an array first, so the result does not change if the
                // registry is modified later.
                BasicObject[] objects = new BasicObject[PlatformManager.instance.basicObjects[objectId].Values.Count];
                PlatformManager.instance.basicObjects[objectId].Values.CopyTo(objects, 0);

                GameObject[] returnObjects = new GameObject[objects.Length];

                for (int i = 0; i < objects.Length; i++)
                {
                    returnObjects[i] = objects[i].gameObject;
                }

                return returnObjects;
            }

            return null;
        }

        /// <summary>
        /// Gathers every registered non-prototype GameObject across all objectIds. Each key comes
        /// from the map being enumerated, so GetObjectsOfType never returns null here. Prototypes
        /// are not included.
        /// </summary>
        public static GameObject[] GetAllObjects()
        {
            List<GameObject> returnedObjects = new List<GameObject>();

            foreach (KeyValuePair<string, Dictionary<int, BasicObject>> pair in PlatformManager.instance.basicObjects)
            {
                // GetObjectsOfType only reads the registry, so calling it inside the foreach does
                // not modify the dictionary being enumerated.
                var gos = GetObjectsOfType(pair.Key);
                for (int i = 0; i < gos.Length; i++)
                {
                    returnedObjects.Add(gos[i]);
                }

            }

            return returnedObjects.ToArray();
        }

        /// <summary>
        /// Resolves a hit GameObject to the BasicObject that should receive interaction. A
        /// BasicObject on the object itself takes precedence. Otherwise a MeshObjectCollider's
        /// parentObject is used. In both paths an object whose ignoreRaycast is set gives null.
        /// </summary>
        public static BasicObject CheckForBasicObject(GameObject obj)
        {
            BasicObject selBO = obj.GetComponent<BasicObject>();
            if (selBO != null)
            {
                if (!selBO.ignoreRaycast)
                {
                    return selBO;
                }

                // When the direct BasicObject ignores raycasts, the result is null at once, and no
                // MeshObjectCollider on the same object is consulted.
                return null;
            }
            else
            {

                // Used when the hit lands on a separate collider object that points back to its
                // owning object.
                MeshObjectCollider mco = obj.GetComponent<MeshObjectCollider>();
                if (mco != null && mco.parentObject != null)
                {
                    if (!mco.parentObject.ignoreRaycast)
                    {
                        return mco.parentObject;
                    }
                }
                return null;

            }
        }


        /// <summary>
        /// Scans all registered non-prototype instances for one whose assetID matches and whose
        /// asset is already loaded, and returns the first such asset. Objects that are still
        /// loading are skipped, and with no match the result is null.
        /// </summary>
        public static UnityEngine.Object GetExistingAsset(string assetId)
        {
            foreach (Dictionary<int, BasicObject> dictionaryS in OMap.Get<PlatformManager>().basicObjects.Values)
            {
                foreach (BasicObject bo in dictionaryS.Values)
                {
                    if (bo.assetID == assetId)
                    {
                        if (bo.GetAsset() != null)
                        {
                            return bo.GetAsset();
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same scan over prototypes. Every GameObject in prototypeObjects is expected to carry a
        /// BasicObject; one without it makes bo null and the assetID read throws.
        /// </summary>
        public static UnityEngine.Object GetPrototypeAsset(string assetId)
        {
            foreach (GameObject biGo in OMap.Get<PlatformManager>().prototypeObjects.Values)
            {
                BasicObject bo = biGo.GetComponent<BasicObject>();
                if (bo.assetID == assetId)
                {
                    if (bo.GetAsset() != null)
                    {
                        return bo.GetAsset();
                    }
                }
            }
            return null;

        }

        /// <summary>
        /// Tells whether some registered non-prototype object other than the sender, with the same
        /// assetID, has already started loading. It returns true even when that load has not
        /// finished yet, which is the difference from GetExistingAsset.
        /// </summary>
        public static bool AssetExists(string assetId, BasicObject sender)
        {
            foreach (Dictionary<int, BasicObject> dictionaryS in OMap.Get<PlatformManager>().basicObjects.Values)
            {
                foreach (BasicObject bo in dictionaryS.Values)
                {
                    if (bo.assetID == assetId)
                    {
                        // Excluding the sender means an object that has itself started loading
                        // does not count as the existing loader of its own asset.
                        if (!bo.Equals(sender))
                        {
                            if (bo.isStartedLoading)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same check as AssetExists, run over prototypeObjects, with the same requirement that
        /// every prototype carries a BasicObject.
        /// </summary>
        public static bool AssetExistsPrototype(string assetId, BasicObject sender)
        {
            foreach (GameObject biGo in OMap.Get<PlatformManager>().prototypeObjects.Values)
            {
                BasicObject bo = biGo.GetComponent<BasicObject>();
                if (bo.assetID == assetId)
                {
                    if (!bo.Equals(sender))
                    {
                        if (bo.isStartedLoading)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        #endregion
    }
}
