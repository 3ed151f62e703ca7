/*
 * Loads a CSV asset for a scene object, parses it into point-cloud data and builds the cloud, then
 * keeps renderers and colliders under the object in step with its visibility. OnStart calls
 * LoadCsv, which runs DoLoadCsv as a coroutine. That coroutine downloads the file, hands the text
 * to CreateBiMesh and finally sets isDoneLoading. Activate does nothing until isDoneLoading is
 * set. When they act, Activate and SetVisibilty both end by disabling the object's own Renderer,
 * so only renderers below it can show.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

namespace GalvoVo
{
	public class BiObject : BasicObject
	{	
		[HideInInspector]
		public string rawCsvData  = string.Empty;
		public void LoadCsv(string	myAssetID) {		
			// An empty ID still marks loading as finished, so Activate's isDoneLoading check can
			// pass without any load.
			if (!string.IsNullOrEmpty(myAssetID))
				StartCoroutine (DoLoadCsv (myAssetID));
			else 
				isDoneLoading = true;
		}

		public IEnumerator DoLoadCsv(string myAssetID) {
            if (myAssetID != string.Empty && PlatformManager.projectData[myAssetID] == null)
            {
                SystemDialogUtility.SetDialogBox("Warning", "The csv file for object " + gameObject.name + " is not found in the project data. Make sure the project is published.", null, "OK");
                isDoneLoading = true;
                yield break;
            }
            assetID = myAssetID;
			rawCsvData = string.Empty;

			string url = Expressions.MakeLocalLinkFile (PlatformManager.projectData [myAssetID].storageLink);
			Console.Log ("Loading Csv File " + url,this, LogLevel.Scene);
			WWW csvLoader = new WWW(url);
			
			// The timeout counts only stalled time: timeo grows while progress is unchanged and
			// resets on any change, so a slow but moving download never times out, while progress
			// stuck for frames adding up to AssetLoader.timeout seconds ends the loop.
			float timeo = 0.0f;
			float lastProgress = csvLoader.progress;
			while (!csvLoader.isDone && timeo < AssetLoader.timeout) {
				yield return 0;
				if (csvLoader.progress == lastProgress)
					timeo += Time.deltaTime;
				else {
					timeo = 0.0f;
					lastProgress = csvLoader.progress;
				}
			}
			
			// A reported error and a stall both end loading with isDoneLoading set and no mesh
			// built.
			if (csvLoader.error!= null && csvLoader.error.Length != 0 || timeo >= AssetLoader.timeout)  {
				Console.LogError ("Csv Loading " + csvLoader.error,this);	
				isDoneLoading = true;
				yield break;
			}
            rawCsvData = csvLoader.text;
			while(string.IsNullOrEmpty(rawCsvData))
				yield return 0;
            Console.Log("Csv loaded successfully. ", this, LogLevel.Scene);
			CreateBiMesh();
			SetVisibilty(isVisible.ToString());
			isDoneLoading=true;	
		}

		void CreateBiMesh() {
			DataSetParserCsv    parser   = GetComponent<DataSetParserCsv>();
			PointCloudMaker     meshMaker = GetComponent<PointCloudMaker>();
			// Both components must sit on this same GameObject; without either, no point cloud is
			// built.
			if (parser == null || meshMaker == null) {
				Console.LogError("Bi widget " + gameObject.name + " doesn't have parser or mesh maker. Check the components", this);
				return;
			}
			if (string.IsNullOrEmpty(rawCsvData)) {
				Console.LogError("Bi widget " + gameObject.name + " doesn't have csv data loaded (text is empty)", this);
				return;
			}
			List<WAPointCloud> pdata = parser.ParseDataSet(rawCsvData);
			meshMaker.CreatePointCloud(pdata);
		}


		
		#region BasicObject member overrides
		public override void OnStart ()
		{
            base.OnStart();
			// This is in case OnStart is called after a resume - don't want to load the csv
			if (string.IsNullOrEmpty(rawCsvData) && assetID != string.Empty)
				LoadCsv(assetID);
			else
				isDoneLoading = true;
		}
		
		public override void OnUpdate()
		{
			base.OnUpdate();
		}
		

		public override void Activate (bool state)
		{
			Debug.Log("Visibility " + state);
			if (isVisible && isDoneLoading)
			{
				Renderer[] r = GetComponentsInChildren<Renderer>(true);
				Collider[] c = GetComponentsInChildren<Collider>(true);
	
				foreach (Renderer rend in r)
					rend.enabled = state;
				
				foreach (Collider col in c)
					col.enabled = state;

				GetComponent<Renderer>().enabled = false;				
			}
		}
		

		public override void SetVisibilty (string state)
		{
			isVisible = Expressions.StringToBool(state);
	
			Renderer[] r = GetComponentsInChildren<Renderer>(true);
			Collider[] c = GetComponentsInChildren<Collider>(true);

			foreach (Renderer rend in r)
				rend.enabled = isVisible;
			
			foreach (Collider col in c)
				col.enabled = isVisible;

			GetComponent<Renderer>().enabled = false;
		}

        #endregion
	}
}
