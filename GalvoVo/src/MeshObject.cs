/*
 * Runs one scene object that shows a loaded model. A prototype copy loads the asset, builds its
 * colliders and sets up its materials. Each instance waits until the prototype with the same
 * objectId reports isDoneLoading, then clones that prototype's asset and settings. Every load is a
 * chain of coroutines in a fixed order: get or clone the asset, parent and reset it, build
 * colliders, apply materials and shadows, set the layer, mark loading done, then apply visibility.
 * Physics values stay in fields on prototypes but go straight to the Rigidbody on instances, and
 * collision and trigger callbacks forward contacts to the condition system.
 */
using UnityEngine;
using System.Collections;
using GalvoVo.MaterialSystem;
using System;
using System.Collections.Generic;
using GalvoVo.Conditions;

namespace GalvoVo
{
    /// <summary>
    /// Scene object backed by a model asset; it uses isPrototype, objectId, assetID, isVisible,
    /// isDoneLoading and ignoreRaycast, which are not declared here, and adds its own asset,
    /// collider, material, physics and animation handling on top.
    /// </summary>
    [System.Serializable]
    public class MeshObject : BasicObject
    {
        /// <summary>
        /// Local position given to the asset once it is parented under this object; rotation and
        /// scale are reset rather than offset.
        /// </summary>
        public Vector3 childOffset = Vector3.zero;
        /// <summary>
        /// Read by SetShadowSupport for every renderer it touches; instances copy this and
        /// receiveShadows from their prototype in CopyPrototypeData.
        /// </summary>
        public bool castShadows = true;
        public bool receiveShadows = true;

        /// <summary>
        /// Materials keyed by name and rebuilt by SetMaterials. With a material description, each
        /// name maps to one configured copy shared by every renderer; without one, it maps to the
        /// first asset material seen with that name. SetMainTexture and GetMainTextureSerialized
        /// only accept names found here.
        /// </summary>
        private Dictionary<string, Material> _sharedMaterials = new Dictionary<string, Material>();
        /// <summary>
        /// Working array for the renderer SetRenderer is processing; SetMaterial reads and replaces
        /// its entries by index, so only one SetRenderer may run at a time, which holds because
        /// SetMaterials waits for each one in turn.
        /// </summary>
        public Material[] tempSharedMaterials;

        /// <summary>
        /// The instantiated model parented under this object, or null when the object has no model;
        /// its renderers and its Animation component are the ones textured and animated.
        /// </summary>
        public GameObject asset;

        /// <summary>
        /// Per-material shader description used by SetMaterials; when it is null the asset keeps
        /// its own materials and they are only indexed by name.
        /// </summary>
        public ModelMaterials materials;

        /// <summary>
        /// Collider size and shape data; a zero size sends DoSetColliders to the renderer-based
        /// fallback instead.
        /// </summary>
        public ColliderData colliders;

        /// <summary>
        /// Renderers of the asset, filled by SetMaterials and SetModel; while this is null or empty
        /// the texture methods return at once.
        /// </summary>
        private Renderer[] _childrenRenderers;

        /// <summary>
        /// Per-object lock taken by DoGetAsset, DoLoadTexture and DoLoadMainTexture; each waits a
        /// frame at a time while it is set and clears it when done, so only one download runs per
        /// object at once.
        /// </summary>
        private bool _isLoadingAsset;

        /// <summary>
        /// Kinematic value kept while this is a prototype; instances read it through the property
        /// in CopyPrototypeData.
        /// </summary>
        private bool m_kinematic = true;
        /// <summary>
        /// Prototypes keep the value in m_kinematic; instances read and write the Rigidbody.
        /// Because GetRigidBody adds a Rigidbody when none exists, even reading this on an instance
        /// creates one.
        /// </summary>
        public bool kinematic
        {
            get
            {
                if (isPrototype)
                    return m_kinematic;
                else
                    return GetRigidBody() != null ? GetRigidBody().isKinematic : false;
            }

            set
            {
                if (isPrototype)
                    m_kinematic = value;
                else
                    KinematicDelay(GetRigidBody(), value);
            }
        }

        /// <summary>
        /// Started by KinematicDelay; checks once per frame until PlatformManager.monitorConditions
        /// turns true, then applies the requested kinematic state to the Rigidbody.
        /// </summary>
        IEnumerator DoSetKinematicAfterWaitForEngine(bool status)
        {
            while (!PlatformManager.monitorConditions) { yield return null; }
            GetRigidBody().isKinematic = status;
        }

        /// <summary>
        /// Colliding conditions gathered once in OnStart, for instances only; the stay callbacks
        /// run each of them and do nothing while this is null or empty.
        /// </summary>
        public Colliding[] _collisionStayEvents;

        private bool m_gravity = false; //default value for unity version 5.4.0f3
        /// <summary>
        /// Same prototype and instance split as kinematic, but an instance write goes straight to
        /// the Rigidbody with no delay.
        /// </summary>
        public bool gravity
        {
            get
            {
                if (isPrototype)
                    return m_gravity;
                else
                    return GetRigidBody() != null ? GetRigidBody().useGravity : false;
            }
            set
            {
                if (isPrototype)
                    m_gravity = value;
                else
                    GetRigidBody().useGravity = value;
            }
        }

        private float m_mass = 1f; //default value
        /// <summary>
        /// A prototype's value starts at 1; on an instance the Rigidbody mass is read and written
        /// directly, and reading adds a Rigidbody if missing.
        /// </summary>
        public float mass
        {
            get
            {
                if (isPrototype)
                    return m_mass;
                else
                    return GetRigidBody() != null ? GetRigidBody().mass : 1f;
            }
            set
            {
                if (isPrototype)
                    m_mass = value;
                else
                    GetRigidBody().mass = value;
            }
        }


        /// <summary>
        /// Collider built from ColliderData by DoSetColliders; GetColliderTrigger and
        /// SetColliderTrigger act on it, and the fallback path never sets it.
        /// </summary>
        public Collider colliderReference = null;

        /// <summary>
        /// Returns this object's Rigidbody, adding one when missing, and sets maxAngularVelocity to
        /// 500 on every call so fast spins from SetAngularVelocity or explosions are not clamped to
        /// the engine default.
        /// </summary>
        public Rigidbody GetRigidBody()
        {
            if (gameObject.GetComponent<Rigidbody>() == null)
            {
                Rigidbody rb = gameObject.AddComponent<Rigidbody>();
                rb.maxAngularVelocity = 500;
                return rb;
            }
            else
            {
                gameObject.GetComponent<Rigidbody>().maxAngularVelocity = 500;
                return gameObject.GetComponent<Rigidbody>();
            }
        }

        /// <summary>
        /// Prototypes load their own asset. Instances cache the stay conditions, then either only
        /// move to the Default layer when they already hold an asset, or clone everything from
        /// their prototype.
        /// </summary>
        public override void OnStart()
        {
            if (isPrototype)
            {
                Console.Log("Creating prototype " + gameObject.name, this, LogLevel.Scene);
                //Start prototype init routines
                StartCoroutine(InitMeshPrototype());
            }
            else
            {
                _collisionStayEvents = LogicUtilities.FindConditionsOfType<Colliding>();
                if (asset == null)
                {
                    ///if its an instance we need to wait for the asset to be loaded in the prototype
                    Console.Log("Load from prototype " + gameObject.name, this, LogLevel.Scene);
                    StartCoroutine(LoadFromPrototype());
                }
                else
                {
                    SetLayersRecursively(transform, "Default");
                }
            }
        }

        /// <summary>
        /// Prototype load order: fetch the asset, parent and reset it, build colliders, configure
        /// materials, then move the whole hierarchy to the Prototypes layer. isDoneLoading is what
        /// instances poll in LoadFromPrototype before they copy from this object.
        /// </summary>
        private IEnumerator InitMeshPrototype()
        {
            yield return StartCoroutine(DoGetAsset(assetID));
            SetAssetTransformAndAnimation();
            yield return StartCoroutine(DoSetColliders());
            yield return StartCoroutine(SetMaterials());
            SetLayersRecursively(transform, "Prototypes");
            isDoneLoading = true;
            // Reapplies the current visibility so the renderers and colliders created above match
            // isVisible.
            SetVisibilty(isVisible.ToString());
        }

        private IEnumerator LoadFromPrototype()
        {
            // Hides the root placeholder renderer until the clone is built; this needs a Renderer
            // on the root.
            GetComponent<Renderer>().enabled = false;
            //wait for prototype list population first
            yield return 0;
            // Waits until the prototype for this objectId is registered, is not null and has
            // finished loading; with no such prototype this loop keeps waiting.
            while (!PlatformManager.instance.prototypeObjects.ContainsKey(objectId) ||
                   PlatformManager.instance.prototypeObjects[objectId] == null ||
                   !PlatformManager.instance.prototypeObjects[objectId].GetComponent<MeshObject>().isDoneLoading)
                yield return 0;

            yield return 0;

            ///Destoy clone asset if exists
            asset = null;
            ExtensionMethods.DestroyChildren(transform, true);

            MeshObject prototypeObject = PlatformManager.instance.prototypeObjects[objectId].GetComponent<MeshObject>();

            // Copied before the asset is created, so the colliders, materials and shadow flags
            // used below come from the prototype.
            CopyPrototypeData(prototypeObject);

            ///Instantiate asset of prototype if it has
            if (prototypeObject.asset != null)
            {
                // Clones the prototype's already loaded and configured asset, so the instance
                // downloads nothing; its materials are then rebuilt from the copied description.
                asset = (GameObject)Instantiate(prototypeObject.asset);
                SetAssetTransformAndAnimation();
                //Colliders  
                yield return StartCoroutine(DoSetColliders());
                yield return StartCoroutine(SetMaterials());
            }
            else
            {
                ///This means that this meshobject instance dont have an asset
                SetAssetTransformAndAnimation();
                // With no asset, only the root renderer gets shadow settings, and colliders come
                // from the collider data or the root fallback.
                SetShadowSupport(GetComponent<Renderer>());
                yield return StartCoroutine(DoSetColliders());
            }

            // Instances end on the Default layer, replacing the Prototypes layer that the cloned
            // asset carried.
            SetLayersRecursively(transform, "Default");
            // Visibility follows the prototype's current isVisible and is applied before
            // isDoneLoading is set, so Activate ignores the instance until it is fully built.
            SetVisibilty(prototypeObject.isVisible.ToString());
            isDoneLoading = true;
        }

        /// <summary>
        /// Fills asset for assetId, either by cloning a prototype asset SceneUtilities already
        /// holds or by downloading the raw model through AssetLoader. An empty assetId skips both
        /// paths and leaves asset unchanged; an id missing from projectData shows a warning and
        /// returns before taking the lock.
        /// </summary>
        private IEnumerator DoGetAsset(string assetId)
        {
            Console.Log("Trying to load asset " + assetId, this, LogLevel.Scene);

            if (!string.IsNullOrEmpty(assetId) && PlatformManager.projectData[assetId] == null)
            {
                SystemDialogUtility.SetDialogBox("Warning", "The asset for object " + this.gameObject.name + " is not found in the project data. Make sure the project is published.", null, "OK");
                yield break;
            }

            // Waits for any other load on this object to finish before taking the lock.
            while (_isLoadingAsset)
                yield return 0;

            _isLoadingAsset = true;
            // Skips loading while an asset is present. SetModel destroys the old asset and waits a
            // frame, after which the destroyed object compares equal to null here, so the new
            // model is loaded.
            if (asset == null && !string.IsNullOrEmpty(assetId) && PlatformManager.projectData[assetId] != null) ///Hack to prevent issues for now
            {
                Console.Log("Searching for a predownloaded assetbundle: " + this.gameObject.name, this, LogLevel.Scene);
                if (SceneUtilities.AssetExistsPrototype(assetId, this))
                {
                    Console.Log("Loading from existing", this, LogLevel.Scene);
                    // Checks each frame until the shared asset becomes available.
                    while (SceneUtilities.GetPrototypeAsset(assetId) == null)
                        yield return 0;

                    // Only GameObject assets are instantiated; any other type leaves asset null.
                    if (SceneUtilities.GetPrototypeAsset(assetId) is GameObject)
                        asset = (GameObject)Instantiate((SceneUtilities.GetPrototypeAsset(assetId) as GameObject));
                }
                else
                {
                    Console.Log("Loading Raw", this, LogLevel.Scene);
                    //only of the downloaded asset could be updated, we only want to renew the raw object                    
                    if (!string.IsNullOrEmpty(PlatformManager.projectData[assetId].storageLink))
                    {
                        // Reached only when the project entry has a storage link; otherwise
                        // nothing is downloaded and asset stays null.
                        AssetLoader loader = AssetLoader.LoadAsset(PlatformManager.projectData[assetId], AssetType.Model, this);
                        yield return StartCoroutine(loader.DoWaitForAssetToFill());
                        asset = (GameObject)Instantiate(loader.rawAsset);
                        // Models loaded at runtime get their shaders bound again and
                        // premultiplied-alpha materials swapped, before colliders and materials
                        // are set up.
                        FixModelRenderers(asset);
                        // Drops the loader's reference to the raw model once a scene copy exists.
                        loader.rawAsset = null;
                    }
                }

            }
            // Released on every path that took the lock, including when nothing was loaded.
            _isLoadingAsset = false;
        }

        /// <summary>
        /// Replaces an instance's model at runtime; prototypes ignore the call. It runs the
        /// prototype steps again but ends on the Default layer, records the new id and refreshes
        /// the renderer list.
        /// </summary>
        public IEnumerator SetModel(string myAssetId)
        {
            if (!isPrototype)
            {
                if (asset != null)
                {
                    Destroy(asset);
                    // Destroy takes effect at the end of the frame; waiting one frame lets
                    // DoGetAsset see the old asset as null.
                    yield return 0;
                }

                // With no material description, SetMaterials keeps the new model's own materials
                // and indexes them by name.
                materials = null;

                //HERE LOAD ASSET
                yield return StartCoroutine(DoGetAsset(myAssetId));
                SetAssetTransformAndAnimation();

                yield return StartCoroutine(DoSetColliders());
                yield return StartCoroutine(SetMaterials());
                SetLayersRecursively(transform, "Default");
                // assetID changes only after loading finishes, so GetModel still returns the old
                // id while the swap is running.
                assetID = myAssetId;
                // Expects the new asset to have loaded; refreshes the renderers the texture
                // methods check.
                _childrenRenderers = asset.GetComponentsInChildren<Renderer>(true);
            }
        }

        public string GetModel()
        {
            return assetID;
        }

        /// <summary>
        /// Returns the instantiated scene copy, not the source asset.
        /// </summary>
        public override UnityEngine.Object GetAsset()
        {
            return asset;
        }

        /// <summary>
        /// Copies settings from the finished prototype into this instance. Physics values are read
        /// through the prototype's properties, which on a prototype return its stored fields rather
        /// than a Rigidbody.
        /// </summary>
        private void CopyPrototypeData(MeshObject prototype)
        {
            assetID = prototype.assetID;
            colliders = prototype.colliders;
            materials = prototype.materials;
            ignoreRaycast = prototype.ignoreRaycast;
            castShadows = prototype.castShadows;
            receiveShadows = prototype.receiveShadows;

            //Makeshift addcomponent routine, since this needs to run even prototypes, we should add the rb also here
            Rigidbody rb = GetRigidBody();

            // Routed through KinematicDelay so a non-kinematic prototype setting is held until
            // conditions are monitored.
            KinematicDelay(rb, prototype.kinematic);

            rb.useGravity = prototype.gravity;
            rb.mass = prototype.mass;
        }

        //you cant change the state of a non isKinematic rb before waiting for the engine to do it first, so we delay methods
        private void KinematicDelay(Rigidbody rb, bool status)
        {

            // Example: status false while monitorConditions is false keeps the body kinematic for
            // now and starts the waiting coroutine; status true, or any status once monitoring is
            // on, is applied at once.
            if (!status && !PlatformManager.monitorConditions) //wee need to defer statuses that sets rb.autochange to false
            {
                rb.isKinematic = true;
                StopCoroutine("DoSetKinematicAfterWaitForEngine");
                StartCoroutine(DoSetKinematicAfterWaitForEngine(status));
            }
            else
            {
                rb.isKinematic = status;
            }
        }


        /// <summary>
        /// Parents the asset with identity rotation, unit scale and childOffset as position. An
        /// Animation with a default clip is stopped and kept from autoplaying, so playback only
        /// starts through PlayAnimation.
        /// </summary>
        public void SetAssetTransformAndAnimation()
        {
            if (asset != null)
            {
                asset.transform.SetParent(transform);
                asset.transform.localRotation = Quaternion.identity;
                asset.transform.localPosition = childOffset;
                asset.transform.localScale = Vector3.one;

                if (asset.GetComponent<Animation>() != null)
                {
                    if (asset.GetComponent<Animation>().clip != null)
                    {
                        asset.GetComponent<Animation>().playAutomatically = false;
                        asset.GetComponent<Animation>().Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Removes MeshObjectCollider, BoxCollider, SphereCollider and CapsuleCollider from each
        /// renderer's object with DestroyImmediate, so they are gone before the callers add new
        /// ones in the same frame. Other collider types are left in place.
        /// </summary>
        private void CleanColliders(Renderer[] rendererArray)
        {
            for (int i = 0; i < rendererArray.Length; i++)
            {
                if (rendererArray[i].GetComponent<MeshObjectCollider>() != null)
                {
                    DestroyImmediate(rendererArray[i].GetComponent<MeshObjectCollider>());
                }
                if (rendererArray[i].GetComponent<BoxCollider>() != null)
                {
                    DestroyImmediate(rendererArray[i].GetComponent<BoxCollider>());
                }
                if (rendererArray[i].GetComponent<SphereCollider>() != null)
                {
                    DestroyImmediate(rendererArray[i].GetComponent<SphereCollider>());
                }
                if (rendererArray[i].GetComponent<CapsuleCollider>() != null)
                {
                    DestroyImmediate(rendererArray[i].GetComponent<CapsuleCollider>());
                }
            }
        }

        /// <summary>
        /// With collider data of non-zero size, builds the collider on the asset, or on the root
        /// when there is no asset; otherwise it runs the renderer-based fallback.
        /// </summary>
        private IEnumerator DoSetColliders()
        {
            Console.Log("sorting colliders: " + gameObject.name, this, LogLevel.Scene);

            //If we have real colliders the first thing is setting them, either inside the asset or the empty gameobject
            if (colliders != null && colliders.size != Vector3.zero)
            {
                // The root collider goes through Destroy, so it still exists until the end of the
                // frame.
                Destroy(gameObject.GetComponent<Collider>());
                //if the object has an asset set the colliders in it
                if (asset != null)
                {
                    DestroyImmediate(asset.GetComponent<Collider>());
                    DestroyImmediate(asset.GetComponent<MeshObjectCollider>());

                    // Searches the whole hierarchy under this object, which includes the asset
                    // because it is already parented here.
                    SkinnedMeshRenderer[] skinnedRendererArray = GetComponentsInChildren<SkinnedMeshRenderer>(true);
                    CleanColliders(skinnedRendererArray);

                    // Marks the asset as belonging to this object; the trigger callbacks look for
                    // this component on the other object.
                    MeshObjectCollider mcol = asset.AddComponent<MeshObjectCollider>();
                    mcol.parentObject = this;
                    // Stored so GetColliderTrigger and SetColliderTrigger act on the collider
                    // built from the data.
                    colliderReference = ColliderData.CreatCollider(asset, colliders);
                }
                else //if not create the collider in root gameobject
                {
                    MeshObjectCollider mcol = gameObject.AddComponent<MeshObjectCollider>();
                    mcol.parentObject = this;
                    colliderReference = ColliderData.CreatCollider(gameObject, colliders);
                }
            }
            else
            {
                yield return StartCoroutine(SetCollidersFallback());
            }
            yield return 0;
        }

        /// <summary>
        /// Runs when there is no collider data. For an asset, trigger BoxColliders go on its
        /// renderers and the root collider is removed. Without an asset, the root's own Collider,
        /// which must exist, becomes a trigger.
        /// </summary>
        private IEnumerator SetCollidersFallback()
        {
            if (asset != null)
            {
                SkinnedMeshRenderer[] skinnedRendererArray = GetComponentsInChildren<SkinnedMeshRenderer>(true);
                CleanColliders(skinnedRendererArray);

                // A skinned model gets a single box on its first skinned renderer, not one box per
                // renderer.
                if (skinnedRendererArray.Length > 0)
                {
                    // updateWhenOffscreen is switched on only while the BoxCollider is added, then
                    // switched off again.
                    skinnedRendererArray[0].GetComponent<SkinnedMeshRenderer>().updateWhenOffscreen = true;
                    skinnedRendererArray[0].GetComponent<SkinnedMeshRenderer>().gameObject.AddComponent<MeshObjectCollider>().parentObject = this;
                    skinnedRendererArray[0].GetComponent<SkinnedMeshRenderer>().gameObject.AddComponent<BoxCollider>().isTrigger = true;
                    skinnedRendererArray[0].GetComponent<SkinnedMeshRenderer>().updateWhenOffscreen = false;
                }
                else
                {
                    Renderer[] rendererArray = GetComponentsInChildren<Renderer>(true);
                    CleanColliders(rendererArray);

                    foreach (Renderer rend in rendererArray)
                    {
                        // Waits one frame per renderer, so a model with 10 renderers takes at
                        // least 10 frames here.
                        yield return 0;
                        rend.gameObject.AddComponent<MeshObjectCollider>().parentObject = this;
                        //Check that this renderer is not this gameobject's one, since it is the one that has the collider
                        if (!rend.Equals(gameObject.GetComponent<Renderer>()))
                        {
                            rend.gameObject.AddComponent<BoxCollider>().isTrigger = true;
                        }
                    }
                }
                // Removed after the per-renderer boxes exist; the root's own renderer was skipped
                // for a box, so the root keeps only its MeshObjectCollider.
                Destroy(gameObject.GetComponent<Collider>());
            }
            //in case we dont have colliders or an asset , add empty collider in this objects position
            else
            {
                // The root collider stays in place as a trigger next to the MeshObjectCollider
                // added below.
                gameObject.GetComponent<Collider>().isTrigger = true;
                MeshObjectCollider mcol = gameObject.AddComponent<MeshObjectCollider>();
                mcol.parentObject = this;
            }
        }

		/// <summary>
		/// Uses GetComponent instead of GetRigidBody, so reading never adds a Rigidbody; without
		/// one the result is zero.
		/// </summary>
		public Vector3 GetVelocity()
        {
            var rb = GetComponent<Rigidbody>();
            if (rb == null) return Vector3.zero;
            return rb.velocity;
        }

        /// <summary>
        /// Ignored when there is no Rigidbody; unlike the physics properties, this never adds one.
        /// </summary>
        public void SetVelocity(Vector3 velocity)
        {
            var rb = GetComponent<Rigidbody>();
            if (rb == null) return;
            rb.velocity = velocity;
        }

        public Vector3 GetAngularVelocity()
        {
            var rb = GetComponent<Rigidbody>();
            if (rb == null) return Vector3.zero;
            return rb.angularVelocity;
        }

        public void SetAngularVelocity(Vector3 velocity)
        {
            var rb = GetComponent<Rigidbody>();
            if (rb == null) return;
            rb.angularVelocity = velocity;
        }

        /// <summary>
        /// With no collider built from data this reports true, the same as the trigger colliders
        /// the fallback creates.
        /// </summary>
        public bool GetColliderTrigger()
        {
            if (colliderReference == null) return true;
            return colliderReference.isTrigger;
        }

        /// <summary>
        /// Ignored when no collider was built from data.
        /// </summary>
        public void SetColliderTrigger(bool trigger)
        {
            if (colliderReference == null) return;
            colliderReference.isTrigger = trigger;
        }

        /// <summary>
        /// Passes the values to Rigidbody.AddExplosionForce; without a Rigidbody nothing happens.
        /// </summary>
        public void ApplyExplosion(float force, Vector3 position, float radius)
        {
            var rb = GetComponent<Rigidbody>();
            if (rb == null) return;
            rb.AddExplosionForce(force, position, radius);
        }

        /// <summary>
        /// Collision callbacks stay silent on prototypes and until monitorConditions is on. After
        /// that, each collision start runs the CollisionStarted conditions with this object and the
        /// Collision.
        /// </summary>
        public void OnCollisionEnter(Collision c)
        {
            if (isPrototype || !PlatformManager.monitorConditions)
            {
                return;
            }
            LogicUtilities.RunConditionsOfType<CollisionStarted>(this, c);
        }

        /// <summary>
        /// Trigger contacts count only when the other object carries a MeshObjectCollider, so
        /// colliders not set up by a MeshObject are ignored.
        /// </summary>
        public void OnTriggerEnter(Collider other)
        {
            if (isPrototype || !PlatformManager.monitorConditions)
            {
                return;
            }

            if (other.gameObject.GetComponent<MeshObjectCollider>() != null)
            {
                LogicUtilities.RunConditionsOfType<CollisionStarted>(this, (object)other);
            }
        }

        /// <summary>
        /// Mirrors OnCollisionEnter but runs the CollisionEnded conditions.
        /// </summary>
        public void OnCollisionExit(Collision c)
        {
            if (isPrototype || !PlatformManager.monitorConditions)
            {
                return;
            }
            LogicUtilities.RunConditionsOfType<CollisionEnded>(this, c);
        }

        public void OnTriggerExit(Collider other)
        {
            if (isPrototype || !PlatformManager.monitorConditions)
            {
                return;
            }

            if (other.gameObject.GetComponent<MeshObjectCollider>() != null)
            {
                LogicUtilities.RunConditionsOfType<CollisionEnded>(this, (object)other);
            }
        }

        /// <summary>
        /// Runs every cached Colliding condition on each physics step while contact lasts.
        /// </summary>
        public void OnCollisionStay(Collision c)
        {
            if (isPrototype || !PlatformManager.monitorConditions || _collisionStayEvents == null || _collisionStayEvents.Length < 1)
            {
                return;
            }

            foreach (Colliding coll in _collisionStayEvents)
            {
                coll.RunEvent(this, c);
            }
        }

        /// <summary>
        /// Uses the same MeshObjectCollider filter as OnTriggerEnter before running the cached stay
        /// conditions.
        /// </summary>
        public void OnTriggerStay(Collider other)
        {
            if (isPrototype || !PlatformManager.monitorConditions || _collisionStayEvents == null || _collisionStayEvents.Length < 1)
            {
                return;
            }

            if (other.gameObject.GetComponent<MeshObjectCollider>() != null)
            {
                foreach (Colliding coll in _collisionStayEvents)
                {
                    coll.RunEvent(this, other);
                }
            }
        }

        /// <summary>
        /// Looks up every material's shader again by name. Each material with the
        /// premultiplied-alpha keyword is replaced by a copy of the basic fade material that
        /// carries over its main texture, color, normal map, emission map and name.
        /// </summary>
        private void FixModelRenderers(GameObject modelGameObject)
        {
            //the opaque and transparency renderers shaders for runtime loaded
            Renderer[] allChildrenRenderers = modelGameObject.GetComponentsInChildren<Renderer>(true);

            for (int i = 0; i < allChildrenRenderers.Length; i++)
            {
                // sharedMaterials hands back a copy of the array, so replacements are written back
                // as a whole after the inner loop.
                Material[] mats = allChildrenRenderers[i].sharedMaterials;
                for (int j = 0; j < mats.Length; j++)
                {
                    Material mat = mats[j];
                    mat.shader = Shader.Find(mat.shader.name);
                    if (mat.IsKeywordEnabled("_ALPHAPREMULTIPLY_ON"))
                    {
                        //create a new fadeable material
                        Material fadeableMaterial = new Material(ResourcesUtilities.basicFadeMaterial);
                        fadeableMaterial.mainTexture = mat.mainTexture;
                        fadeableMaterial.color = Color.black;
                        fadeableMaterial.color = mat.color;
                        fadeableMaterial.SetTexture("_BumpMap", mat.GetTexture("_BumpMap"));
                        fadeableMaterial.SetTexture("_EmissionMap", mat.GetTexture("_EmissionMap"));
                        fadeableMaterial.name = mat.name;
                        mats[j] = fadeableMaterial;
                    }
                }
                Console.Log("Fixing materials " + this.gameObject.name, this, LogLevel.Everything);
                allChildrenRenderers[i].sharedMaterials = mats;
            }
        }

        /// <summary>
        /// Maps castShadows to On or Off and copies receiveShadows; a null renderer is skipped,
        /// which lets callers pass a root that may have no Renderer.
        /// </summary>
        private void SetShadowSupport(Renderer rend)
        {
            if (rend != null)
            {
                if (castShadows)
                    rend.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
                else
                    rend.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

                rend.receiveShadows = receiveShadows;
            }
        }

        #region Material Handling

        /// <summary>
        /// Does nothing without an asset. With a material description, each renderer gets
        /// configured copies one at a time. Without one, the asset's own materials are indexed by
        /// name with the first seen kept. The root placeholder renderer is hidden at the end.
        /// </summary>
        private IEnumerator SetMaterials()
        {
            if (asset != null)
            {
                _childrenRenderers = asset.GetComponentsInChildren<Renderer>(true);

                if (materials != null)
                {
                    // Cleared so names from a previous model do not stay behind.
                    _sharedMaterials.Clear();

                    Console.Log("[MaterialSystem] Setting materials for object " + this.gameObject.name, this, LogLevel.Scene);

                    for (int i = 0; i < _childrenRenderers.Length; i++)
                    {
                        yield return StartCoroutine(SetRenderer(_childrenRenderers[i]));
                        SetShadowSupport(_childrenRenderers[i]);
                    }
                }
                else
                {
                    _sharedMaterials.Clear();
                    foreach (Renderer r in _childrenRenderers)
                    {
                        SetShadowSupport(r);

                        for (int i = 0; i < r.sharedMaterials.Length; i++)
                        {
                            // Example: two renderers using materials both named Wood store only
                            // the first one, and later texture changes act on that one.
                            if (!_sharedMaterials.ContainsKey(r.sharedMaterials[i].name))
                            {
                                _sharedMaterials.Add(r.sharedMaterials[i].name, r.sharedMaterials[i]);
                            }
                        }
                    }
                }

                GetComponent<Renderer>().enabled = false;
            }
        }

        /// <summary>
        /// Replaces a renderer's materials with renamed copies and lets SetMaterial merge them by
        /// name; the renderer gets the new array only after every slot is processed.
        /// </summary>
        private IEnumerator SetRenderer(Renderer rendererToSet)
        {
            tempSharedMaterials = new Material[rendererToSet.sharedMaterials.Length];
            for (int i = 0; i < rendererToSet.sharedMaterials.Length; i++)
            {
                tempSharedMaterials[i] = new Material(rendererToSet.sharedMaterials[i]);
            }

            for (int i = 0; i < tempSharedMaterials.Length; i++)
            {
                // Strips the " (Instance)" suffix so the name matches the keys of _sharedMaterials
                // and the material description; for example "Metal (Instance)" becomes "Metal".
                tempSharedMaterials[i].name = tempSharedMaterials[i].name.Replace(" (Instance)", string.Empty);

                yield return StartCoroutine(SetMaterial(i));
            }
            rendererToSet.sharedMaterials = tempSharedMaterials;
        }

        /// <summary>
        /// The first material with a given name is registered and its shader is configured. Any
        /// later slot with that name, on this renderer or another, is replaced by the registered
        /// copy. Example: renderers A and B both using Metal end up sharing A's configured copy.
        /// </summary>
        private IEnumerator SetMaterial(int index)
        {
            if (!_sharedMaterials.ContainsKey(tempSharedMaterials[index].name))
            {
                _sharedMaterials.Add(tempSharedMaterials[index].name, tempSharedMaterials[index]);

                // Materials absent from the description keep the shader and properties they were
                // copied with.
                if (materials.materials.ContainsKey(tempSharedMaterials[index].name))
                {
                    string shaderId = materials.materials[tempSharedMaterials[index].name].ShaderID;

                    yield return StartCoroutine(SetMaterialShader(_sharedMaterials[tempSharedMaterials[index].name], shaderId));
                }
            }
            else
            {
                tempSharedMaterials[index] = _sharedMaterials[tempSharedMaterials[index].name];
            }
        }

        /// <summary>
        /// Switches to the shader named by shaderId, then applies every ShaderProperty of every
        /// MaterialProperty in list order, waiting for each because texture entries may download.
        /// </summary>
        private IEnumerator SetMaterialShader(Material materialToSet, string shaderId)
        {
            materialToSet.shader = Shader.Find(shaderId);

            if (materials.materials.ContainsKey(materialToSet.name))
            {
                for (int i = 0; i < materials.materials[materialToSet.name].Properties.Count; i++)
                {
                    MaterialProperty prop = materials.materials[materialToSet.name].Properties[i];

                    for (int j = 0; j < prop.properties.Count; j++)
                    {
                        yield return StartCoroutine(SetMaterialShaderProperty(materialToSet, prop.properties[j]));
                    }
                }
            }
        }

        private IEnumerator SetMaterialShaderProperty(Material materialToSet, ShaderProperty shaderProperty)
        {
            // How Value is read depends on Type; a type not listed here is ignored.
            switch (shaderProperty.Type)
            {
                case ShaderProperty.ShaderPropertyType.Texture:
                    {
                        TexturePropertyData texturePropertyData = null;

                        // The values "original" and "none" carry no JSON, so tiling resets to
                        // (1,1) and offset to (0,0); any other value is JSON holding a texture id,
                        // tiling and offset.
                        if (shaderProperty.Value == "original" || shaderProperty.Value == "none")
                        {
                            texturePropertyData = new TexturePropertyData();
                            texturePropertyData.texture = shaderProperty.Value;
                            texturePropertyData.tiling = Vector2.one;
                            texturePropertyData.offset = Vector2.zero;

                            materialToSet.SetTextureOffset(shaderProperty.PropertyName, texturePropertyData.offset);
                            materialToSet.SetTextureScale(shaderProperty.PropertyName, texturePropertyData.tiling);
                        }
                        else
                        {
                            if (PlatformManager.JsonHandler != null)
                                texturePropertyData = PlatformManager.JsonHandler.DeserializeTexturePropertyData(shaderProperty.Value);

                            materialToSet.SetTextureOffset(shaderProperty.PropertyName, texturePropertyData.offset);
                            materialToSet.SetTextureScale(shaderProperty.PropertyName, texturePropertyData.tiling);
                        }

                        // Example: texture "none" on _SpecGlossMap clears the map and turns the
                        // _SPECGLOSSMAP keyword off. "original" or an empty id keeps the current
                        // texture and sets the keyword from whether a texture is present. Any
                        // other id continues below and is loaded as an asset.
                        switch (texturePropertyData.texture)
                        {
                            ///Platform bug workaround
                            case "none":
                                if (shaderProperty.PropertyName == "_SpecGlossMap")
                                {
                                    materialToSet.DisableKeyword("_SPECGLOSSMAP");
                                }
                                materialToSet.SetTexture(shaderProperty.PropertyName, null);

                                yield break;
                            case "original":
                                if (shaderProperty.PropertyName == "_SpecGlossMap")
                                {
                                    if (materialToSet.GetTexture(shaderProperty.PropertyName) != null)
                                        materialToSet.EnableKeyword("_SPECGLOSSMAP");
                                    else
                                        materialToSet.DisableKeyword("_SPECGLOSSMAP");
                                }
                                yield break;
                            case "":
                                if (shaderProperty.PropertyName == "_SpecGlossMap")
                                {
                                    if (materialToSet.GetTexture(shaderProperty.PropertyName) != null)
                                        materialToSet.EnableKeyword("_SPECGLOSSMAP");
                                    else
                                        materialToSet.DisableKeyword("_SPECGLOSSMAP");
                                }
                                yield break;
                        }


                        // A real asset id on _SpecGlossMap turns the keyword on before the texture
                        // finishes loading.
                        if (shaderProperty.PropertyName == "_SpecGlossMap")
                        {
                            materialToSet.EnableKeyword("_SPECGLOSSMAP");
                        }

                        // Waits for the download, so the remaining property entries apply only
                        // after this texture is set.
                        yield return StartCoroutine(DoLoadTexture(texturePropertyData.texture, shaderProperty.PropertyName, materialToSet));
                    }
                    break;
                case ShaderProperty.ShaderPropertyType.Float:
                    {
                        materialToSet.SetFloat(shaderProperty.PropertyName, Expressions.StringToFloat(shaderProperty.Value));
                    }
                    break;
                case ShaderProperty.ShaderPropertyType.Color:
                    {
                        // The parsed color is written through SetVector, so all four components
                        // are stored.
                        materialToSet.SetVector(shaderProperty.PropertyName, Expressions.NoUnityStringToColor(shaderProperty.Value));
                    }
                    break;
                case ShaderProperty.ShaderPropertyType.RenderQueue:
                    {
                        // int.Parse throws a FormatException for a non-integer string; a
                        // RenderQueue entry ignores PropertyName.
                        materialToSet.renderQueue = int.Parse(shaderProperty.Value);
                    }
                    break;
                case ShaderProperty.ShaderPropertyType.Int:
                    {
                        materialToSet.SetInt(shaderProperty.PropertyName, int.Parse(shaderProperty.Value));
                    }
                    break;
                // Here PropertyName holds the shader keyword itself, and Value is read as a
                // boolean that turns it on or off.
                case ShaderProperty.ShaderPropertyType.ToggleKeyword:
                    {
                        bool toggleKeywords = Expressions.StringToBool(shaderProperty.Value);
                        if (toggleKeywords)
                            materialToSet.EnableKeyword(shaderProperty.PropertyName);
                        else
                            materialToSet.DisableKeyword(shaderProperty.PropertyName);
                    }
                    break;
            }
        }

        /// <summary>
        /// Loads an image asset into one texture property under the per-object lock. An id missing
        /// from projectData logs an error and releases the lock without touching the material.
        /// </summary>
        private IEnumerator DoLoadTexture(string asset, string propertyName, Material mat)
        {
            while (_isLoadingAsset)
                yield return 0;

            Console.Log("Starting to load texture to " + gameObject.name + " asset id " + asset, this, LogLevel.Scene);

            _isLoadingAsset = true;
            if (PlatformManager.projectData[asset] == null)
            {
                Console.LogError("Could not find texture item " + asset + " in the project data files for object " + this.gameObject.name + "." + (this.gameObject.transform.parent != null ? this.gameObject.transform.parent.gameObject.name : string.Empty), this);
                _isLoadingAsset = false;
                yield break;
            }

            // Keeps the root placeholder renderer hidden while the texture loads.
            GetComponent<Renderer>().enabled = false;
            AssetLoader loader = AssetLoader.LoadAsset(PlatformManager.projectData[asset], AssetType.Image, this);
            yield return StartCoroutine(loader.DoWaitForAssetToFill());
            Console.Log("Got Raw Texture " + propertyName, this, LogLevel.Scene);

            mat.SetTexture(propertyName, loader.rawAsset as Texture);
            loader.rawAsset = null;
            _isLoadingAsset = false;
        }

        /// <summary>
        /// Like DoLoadTexture but always targets _MainTex, and it checks projectData before waiting
        /// for the lock, so a missing id returns at once without logging.
        /// </summary>
        private IEnumerator DoLoadMainTexture(string asset, Material mat)
        {
            Console.Log("starting set texture co-routine " + asset, this, LogLevel.Scene);
            if (PlatformManager.projectData[asset] == null)
                yield break;

            while (_isLoadingAsset)
                yield return 0;

            _isLoadingAsset = true;
            GetComponent<Renderer>().enabled = false;
            AssetLoader loader = AssetLoader.LoadAsset(PlatformManager.projectData[asset], AssetType.Image, this);
            yield return StartCoroutine(loader.DoWaitForAssetToFill());
            mat.SetTexture("_MainTex", loader.rawAsset as Texture);
            loader.rawAsset = null;
            _isLoadingAsset = false;
        }



        /// <summary>
        /// Swaps the main texture of a named shared material. It rewrites the texture id in that
        /// material's stored _MainTex entry, then starts the download without waiting, so the
        /// method returns before the texture appears.
        /// </summary>
        public void SetMainTexture(string materialName, string assetId)
        {
            Console.Log("Method started successfully with parameters " + materialName + " and " + assetId + " we have " +
                (_childrenRenderers != null ? _childrenRenderers.Length : 0) + " child renderers", this, LogLevel.Scene);

            if (_childrenRenderers == null || _childrenRenderers.Length < 1)
            {
                Console.Log("texture method ended, no renderers", this, LogLevel.Scene);
                return;
            }

            // Only names indexed by SetMaterials can be changed; any other name logs every known
            // key instead.
            if (_sharedMaterials.ContainsKey(materialName))
            {
                if (materials != null && materials.materials.ContainsKey(materialName))
                {
                    for (int i = 0; i < materials.materials[materialName].Properties.Count; i++)
                    {
                        MaterialProperty prop = materials.materials[materialName].Properties[i];

                        for (int j = 0; j < prop.properties.Count; j++)
                        {
                            ShaderProperty shaderProp = prop.properties[j];
                            if (shaderProp.PropertyName == "_MainTex")
                            {
                                TexturePropertyData texturePropertyData = null;
                                if (PlatformManager.JsonHandler != null)
                                    texturePropertyData = PlatformManager.JsonHandler.DeserializeTexturePropertyData(prop.properties[j].Value);

                                // Keeps the stored tiling and offset and changes only the texture
                                // id. Example: an entry pointing at "original" now points at
                                // assetId, so GetMainTextureSerialized returns assetId afterwards.
                                texturePropertyData.texture = assetId;

                                if (PlatformManager.JsonHandler != null)
                                    prop.properties[j].Value = PlatformManager.JsonHandler.SerializeTexturePropertyData(texturePropertyData);

                                // break leaves only the inner loop, so at most the first _MainTex
                                // entry of each MaterialProperty is rewritten.
                                break;
                            }
                        }
                    }
                }
                //new routine to set external textures properly
                StartCoroutine(DoLoadMainTexture(assetId, _sharedMaterials[materialName]));
            }
            else
            {
                Console.Log("texture method ended, no such shared material " + materialName, this, LogLevel.Scene);
                foreach (var sharedMat in _sharedMaterials)
                {
                    Console.Log("[Debug][SharedMaterials] " + sharedMat.Key + " - " + sharedMat.Value.name, this, LogLevel.Scene);
                }
            }
        }

        /// <summary>
        /// Returns the texture asset id stored in the material's first _MainTex entry. The values
        /// "original" and "none", or an empty id, show a warning and return an empty string, as do
        /// missing renderers, an unknown name or a missing description.
        /// </summary>
        public string GetMainTextureSerialized(string materialName)
        {
            if (_childrenRenderers == null || _childrenRenderers.Length < 1)
            {
                Console.Log("texture method ended, no renderers", this, LogLevel.Scene);
                return string.Empty;
            }

            if (_sharedMaterials.ContainsKey(materialName))
            {
                if (materials != null && materials.materials.ContainsKey(materialName))
                {
                    for (int i = 0; i < materials.materials[materialName].Properties.Count; i++)
                    {
                        MaterialProperty prop = materials.materials[materialName].Properties[i];

                        for (int j = 0; j < prop.properties.Count; j++)
                        {
                            ShaderProperty shaderProp = prop.properties[j];
                            if (shaderProp.PropertyName == "_MainTex")
                            {
                                TexturePropertyData texturePropertyData = null;
                                if (PlatformManager.JsonHandler != null)
                                {
                                    texturePropertyData = PlatformManager.JsonHandler.DeserializeTexturePropertyData(prop.properties[j].Value);
                                    if (!string.IsNullOrEmpty(texturePropertyData.texture) && texturePropertyData.texture != "original" && texturePropertyData.texture != "none")
                                        return texturePropertyData.texture;
                                    else
                                    {
                                        SystemDialogUtility.SetDialogBox("Warning", "Read texture asset id from " +
                                            this.gameObject.name + " on material " + materialName + " and it seems null", null, "OK");
                                        return string.Empty;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    Console.Log("Cant get main texture because " + gameObject.name + " has no material system serialization", this, LogLevel.Scene);
                }
            }
            else
            {
                Console.Log("texture method ended, no such shared material " + materialName, this, LogLevel.Scene);
            }
            return string.Empty;
        }

        #endregion

        #region Animation Actions

        /// <summary>
        /// True only when the asset's Animation has a state with that name and the state holds a
        /// clip.
        /// </summary>
        public bool HasAnimation(string animationName)
        {
            Animation animComponent = GetAnimation();
            if (animComponent == null)
                return false;
            if (animComponent[animationName] == null)
                return false;

            AnimationClip animationClip = animComponent[animationName].clip;
            
            if (animationClip == null)
                return false;
            
            return true;
        }


        /// <summary>
        /// Makes the named clip the default, plays it and then sets its speed. Example: speed 0.5
        /// plays at half rate. An unknown name, or a state without a clip, opens an error dialog
        /// instead.
        /// </summary>
        public void PlayAnimation(string animationName, float speed = 1)
        {
            Animation animComponent = GetAnimation();
            if (animComponent != null)
            {
                if (animComponent[animationName] == null)
                {
                    SystemDialogUtility.SetDialogBox("Error", "Animation \"" + animationName + "\" not found on object \"" + gameObject.name +
                        "\", please make sure you dont have extra spaces or lines in the animation name.", null, "OK");
                    return;
                }

                AnimationClip clip = animComponent[animationName].clip;
                if (clip != null)
                {
                    
                    animComponent.clip = clip;
                    animComponent.Play();
                    // The speed is set after Play, on the state looked up by the clip's own name.
                    animComponent[clip.name].speed = speed;
                }
                else
                {
                    SystemDialogUtility.SetDialogBox("Error", "Animation \"" + animationName + "\" not found on object \"" + gameObject.name +
                        "\", please make sure you dont have extra spaces or lines in the animation name.", null, "OK");
                }
            }
        }

        /// <summary>
        /// Does nothing when no Animation is found or nothing is playing.
        /// </summary>
        public void StopAnimation()
        {
            Animation animComponent = GetAnimation();
            if (animComponent != null)
            {
                if (animComponent.isPlaying)
                    animComponent.Stop();
            }
        }

        //If we should check an unknown animation or the one than it came in the asset
        public bool IsAnimationPlaying(string animName = null)
        {
            // With no name it reports whether anything plays; with a name it checks only that
            // state.
            Animation animComponent = GetAnimation();
            if (animComponent != null)
            {
                if (string.IsNullOrEmpty(animName))
                    return animComponent.isPlaying;
                else
                    return animComponent.IsPlaying(animName);
            }
            else return false;
        }

        /// <summary>
        /// Seconds into the current default clip, looked up by that clip's name; 0 when nothing is
        /// playing.
        /// </summary>
        public float GetAnimationTime()
        {
            Animation animComponent = GetAnimation();
            if (animComponent != null && animComponent.isPlaying)
            {
                return animComponent[animComponent.clip.name].time;
            }
            else return 0f;
        }

        /// <summary>
        /// Frame within the current loop of the default clip. Example: a 30 fps, 2 s clip has 60
        /// frames; normalizedTime 2.25 wraps to 0.25, giving frame 15. Unlike GetAnimationTime,
        /// this does not require playback.
        /// </summary>
        public float GetAnimationFrame()
        {
            Animation animComponent = GetAnimation();
            if (animComponent != null)
            {
                float totalFrames = GetAnimationFrameAmount();

                return (GetAnimationRealNormalizedTime() * totalFrames);
            }
            return 0;
        }

        /// <summary>
        /// Seeks the default clip by frame while it plays. Example: frame 30 of 60 sets
        /// normalizedTime to 0.5; frame 75 of 60 is only logged.
        /// </summary>
        public void SetAnimationFrame(float frame)
        {
            Animation animComponent = GetAnimation();
            if (animComponent != null && animComponent.isPlaying)
            {
                float totalFrames = GetAnimationFrameAmount();

                if (frame <= totalFrames)
                    animComponent[animComponent.clip.name].normalizedTime = (frame / totalFrames);
                else
                    Console.Log("Frame provided out of bounds " + frame + "/" + totalFrames + " at " + this.gameObject.name, this, LogLevel.Scene);
            }
        }

        /// <summary>
        /// Requires at least one child and an Animation on the asset's root object; components on
        /// deeper children are not found.
        /// </summary>
        private Animation GetAnimation()
        {
            if (transform.childCount > 0 && asset != null && asset.GetComponent<Animation>() != null)
                return asset.GetComponent<Animation>();
            return null;
        }

        /// <summary>
        /// Frame count is frameRate times the state length; 0 without an Animation or a matching
        /// state.
        /// </summary>
        private float GetAnimationFrameAmount()
        {
            Animation animComponent = GetAnimation();
            if (animComponent != null)
            {
                AnimationState animationState = animComponent[animComponent.clip.name];
                if (animationState != null)
                {
                    float framesPerSecond = animationState.clip.frameRate;
                    return (framesPerSecond * animationState.length);
                }
            }
            return 0;
        }

        /// <summary>
        /// Drops whole loops: normalizedTime 3.4 becomes 0.4, while values up to 1 pass unchanged,
        /// so exactly 1 stays 1.
        /// </summary>
        private float GetAnimationRealNormalizedTime()
        {
            Animation animComponent = GetAnimation();
            if (animComponent != null)
            {
                AnimationState animationState = animComponent[animComponent.clip.name];
                if (animationState != null)
                {
                    if (animComponent[animComponent.clip.name].normalizedTime > 1)
                        return animComponent[animComponent.clip.name].normalizedTime - Mathf.Floor(animComponent[animComponent.clip.name].normalizedTime);
                    else
                        return animComponent[animComponent.clip.name].normalizedTime;
                }
            }
            return 0;
        }

        #endregion

        //setvisibility is not to be used with true, since other triggers as interaction could overwrite
        public override void Activate(bool state)
        {
            // Logged on every call, before the checks below.
            Debug.Log("Visibility "+ state);

            // Hidden or still-loading objects ignore Activate, so it cannot show what SetVisibilty
            // hid or touch a half-built hierarchy.
            if (!isVisible) return;
            if (!isDoneLoading) return;

            // Includes inactive children and this object itself.
            Renderer[] allRenderers = GetComponentsInChildren<Renderer>(true);
            Collider[] allColliders = GetComponentsInChildren<Collider>(true);

            foreach (Renderer rend in allRenderers)
            {
                // Skips a renderer whose object has a MeshObject and children, such as this root
                // once an asset is attached or a nested MeshObject, so their placeholder renderers
                // are left alone.
                if (rend.GetComponent<MeshObject>() == null || rend.transform.childCount <= 0)
                {
                    rend.enabled = state;
                }
            }

            foreach (Collider col in allColliders)
            {
                // Colliders use the same filter, so a root that holds both a MeshObject and
                // children keeps its collider state.
                if (col.GetComponent<MeshObject>() == null || col.transform.childCount <= 0)
                {
                    col.enabled = state;
                }
            }

            // With children, the root placeholder renderer stays hidden; this needs a Renderer on
            // the root.
            if (transform.childCount > 0)
            {
                GetComponent<Renderer>().enabled = false;
            }
        }

        /// <summary>
        /// Parses state into isVisible and applies it with the same filters as Activate. Unlike
        /// Activate, it runs whether or not loading has finished, which lets the load coroutines
        /// apply visibility themselves.
        /// </summary>
        public override void SetVisibilty(string state)
        {
            isVisible = Expressions.StringToBool(state);
            Renderer[] allRenderers = GetComponentsInChildren<Renderer>(true);
            Collider[] allColliders = GetComponentsInChildren<Collider>(true);

            foreach (Renderer rend in allRenderers)
            {
                if (rend.GetComponent<MeshObject>() == null || rend.transform.childCount <= 0)
                {
                    rend.enabled = isVisible;
                }
            }

            foreach (Collider col in allColliders)
            {
                if (col.GetComponent<MeshObject>() == null || col.transform.childCount <= 0)
                {
                    col.enabled = isVisible;
                }
            }

            if (transform.childCount > 0)
            {
                GetComponent<Renderer>().enabled = false;
            }
        }
    }
}
