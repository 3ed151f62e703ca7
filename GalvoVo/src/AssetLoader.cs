/*
 * Loads a model, image or sound from a local path into rawAsset, one load at a time across all
 * loaders, hands the result to whoever watches the component, and then removes itself. LoadAsset
 * attaches a loader to the requesting object and starts DoLoadAsset. DoLoadAsset waits on the
 * shared isLoading flag, reads the data through LoadFileToBytes or a WWW request, and stores the
 * result in rawAsset. It then waits until rawAsset is set back to null before destroying the
 * component, whose OnDestroy clears isLoading so the next waiting loader can proceed.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;

namespace GalvoVo
{
    public class AssetLoader : MonoBehaviour
    {
        /// <summary>
        /// Shared by every loader: true while one loader is working, so the others wait in
        /// DoLoadAsset. It is set only in DoLoadAsset and cleared only in OnDestroy, so a loader
        /// that is never destroyed keeps holding it.
        /// </summary>
        public static bool isLoading = false;
		/// <summary>
		/// Stall limit for sound loading: the seconds during which WWW progress does not change,
		/// not the total load time.
		/// </summary>
		public static float timeout = 10; // seconds

		/// <summary>
		/// Result of a load. Consumers read it and must set it back to null, because DoLoadAsset
		/// waits for that before the loader destroys itself.
		/// </summary>
		public UnityEngine.Object rawAsset;
        private byte[] _fileBytes;

        public static AssetLoader LoadAsset(ProjectItem projectItem, AssetType type, BasicObject sender)
        {
            // The loader lives on the sender's GameObject, so DoLoadAsset reaches a BasicObject on
            // that object through GetComponent, and destroying the loader leaves the sender in
            // place.
            var assetLoader = sender.gameObject.AddComponent<AssetLoader> ();
            assetLoader.StartCoroutine (assetLoader.DoLoadAsset (projectItem, type));
            return assetLoader;
        }

        public IEnumerator DoLoadAsset(ProjectItem projectItem, AssetType type)
        {   
            var basicObject = gameObject.GetComponent<BasicObject>();
            basicObject.isStartedLoading = true;

            // Waits one frame at a time until no other loader holds the flag. The check and the
            // set below run in the same frame with no yield between them, so two loaders cannot
            // both get past this point.
            while (isLoading)
            {   
                yield return 0;
            }
            

            isLoading = true;

            yield return 0;

            Console.Log("Doing Load Asset " + gameObject.name + " " + projectItem.storageLink, this, LogLevel.Scene);
            string url = projectItem.storageLink;

            switch (type)
            {
                case AssetType.Model:

                   yield return StartCoroutine(LoadFileToBytes(url));

                    //Assetbundling
                    Console.Log("Creating AssetBundle from read file bytes", this, LogLevel.Scene);
                    // LoadFromMemory returns null for bytes that are not a bundle. The break then
                    // skips to DestroyImmediate, leaving rawAsset null.
                    AssetBundle bundle = AssetBundle.LoadFromMemory(_fileBytes);
                    if (bundle == null)
                    {
                        Console.LogError("AssetBundle Loading error from " + url, this);
                        break;
                    }
                    // The RAM figure is GC.GetTotalMemory scaled by 0.000001, that is the managed
                    // heap in millions of bytes, shown with two decimals.
                    Console.Log("AssetBundle created successfully. RAM: " + ((GC.GetTotalMemory(false) * 0.000001).ToString("F2")), this, LogLevel.Scene);

                    //Loading raw asset from bundle
                    string[] allAssetNames = bundle.GetAllAssetNames();
                    for (int i = 0; i < allAssetNames.Length; i++)
                    {

                        // Only the first asset whose lowercase name contains "model" is loaded. A
                        // bundle with no such name leaves rawAsset null.
                        if (allAssetNames[i].ToLower().Contains("model"))
                        {
                            rawAsset = bundle.LoadAsset(allAssetNames[i]);
                            while (rawAsset == null)
                            {
                                Console.Log("waiting for object from assetbundle", this, LogLevel.Scene);
                                yield return 0;
                            }
                            // Unload(false) releases the bundle's own data but keeps the already
                            // loaded asset in rawAsset usable.
                            bundle.Unload(false);

                            yield return StartCoroutine(DoWaitForRawAssetToClear());
                            break;
                        }

                    }
                    break;

                case AssetType.Image:
                   
                    yield return StartCoroutine(LoadFileToBytes(url));

                    // The zero size is only a starting value; LoadImage resizes the texture to the
                    // dimensions of the decoded image.
                    Texture2D tempTexture = new Texture2D(0, 0);

                    Console.Log("Creating Texture from read file bytes", this, LogLevel.Scene);
                    if(!tempTexture.LoadImage(_fileBytes))
                    {
                        Console.LogError("Image Loading error from " + url, this);
                    } else {
                        Console.Log("Texture created successfully. RAM: " + ((GC.GetTotalMemory(false) * 0.000001).ToString("F2")), this, LogLevel.Scene);
                        rawAsset = tempTexture;
                        yield return StartCoroutine(DoWaitForRawAssetToClear());
                    }
                   

                    break;
					
				case AssetType.Sound:
						
					Console.Log("Loading Audio File " + Expressions.MakeLocalLinkFile(url), this, LogLevel.Scene);
					WWW audioLoader = new WWW (Expressions.MakeLocalLinkFile(url));

					// Example with timeout 10: if progress sticks at 0.4, t grows by each frame's
					// deltaTime until it reaches 10 and the loop exits. Any change in progress
					// resets t to 0.
					float t = 0f;
					float lastProgress = audioLoader.progress;
					while (!audioLoader.isDone && t < timeout)
					{
						yield return 0;
						if (audioLoader.progress == lastProgress)
						{
							t += Time.deltaTime;
						}
						else
						{
							t = 0f;
							lastProgress = audioLoader.progress;
						}
					}

					// The t < timeout check separates a stall from a finished load, because a
					// stalled loop exits without any error being set.
					if (string.IsNullOrEmpty (audioLoader.error) && audioLoader.audioClip != null && t < timeout) {
						Console.Log("Getting AudioClip from loaded file ", this, LogLevel.Scene);
						rawAsset = audioLoader.audioClip;
						while (rawAsset == null) {
							yield return 0;
						}

						Console.Log("AudioClip loaded successfully. RAM: " + ((GC.GetTotalMemory(false) * 0.000001).ToString("F2")), this, LogLevel.Scene);

						yield return StartCoroutine(DoWaitForRawAssetToClear());
					} else {
						Console.LogError("Audio Loading " + audioLoader.error, this);

					}

					break;

                default:
                    Console.Log("Wrong asset type", this, LogLevel.Scene);
                    break;
            }

            // Removing the component runs OnDestroy, which releases isLoading for the next waiting
            // loader.
            DestroyImmediate(this);
        }

        /// <summary>
        /// For consumers: finishes in the first frame in which rawAsset is non-null.
        /// </summary>
        public IEnumerator DoWaitForAssetToFill()
        {
            while (rawAsset == null)
            {
                yield return 0;
            }
        }

        IEnumerator LoadFileToBytes(string url)
        {
            Console.Log("Checking if the file exists", this, LogLevel.Scene);

            //Check for existence
            if (!File.Exists(url))
            {
                Console.Log("File not found", this, LogLevel.Scene);
                // A missing file destroys the loader, which runs OnDestroy and releases isLoading.
                DestroyImmediate(this);
                yield break;
            }
            Console.Log("File found. Starting to read file", this, LogLevel.Scene);

            using (FileStream streamer = new FileStream(url, FileMode.Open, FileAccess.Read))
            {
                _fileBytes = new byte[streamer.Length];

                var numBytesToRead = (int)streamer.Length;

                var numBytesRead = 0;
                // Reads at most 524288 bytes per frame. For example, a 1,200,000-byte file is read
                // as 524288, 524288 and 151424 bytes over three frames, with the Clamp keeping
                // each request within the bytes still to read.
                var batchSize = 524288;

                while (numBytesToRead > 0)
                {
                    Console.Log("Reading " + Mathf.Clamp(batchSize, 1, numBytesToRead).ToString() + " of total of " + numBytesToRead.ToString() + " left to read. RAM: " + ((GC.GetTotalMemory(false) * 0.000001).ToString("F2")), this, LogLevel.Scene);
                    var n = streamer.Read(_fileBytes, numBytesRead, Mathf.Clamp(batchSize, 1, numBytesToRead));
                    // A zero return means the stream ended early, so the loop stops and the unread
                    // part of _fileBytes stays zero.
                    if (n == 0)
                        break;

                    numBytesRead += n;
                    numBytesToRead -= n;
                    yield return 0;
                }
            }

            Console.Log("File Reading completed", this, LogLevel.Scene);
        }


        IEnumerator DoWaitForRawAssetToClear()
        {
            while (rawAsset != null)
            {
                yield return 0;
            }
        }

        void OnDestroy()
        {
            isLoading = false;
        }
    }
}
