/*
 * Builds a 3D point cloud from a text dataset chosen in the "inputs" category. The data manager
 * supplies the file's contents, _parser turns them into a dataset, and _maker builds the cloud
 * from it. When the contents are not ready yet, the build happens in OnCsvDownloaded instead.
 */
using UnityEngine;
using ZenneTra.Serialization;

namespace ZenneTra.Creator {
    public class Widget3DPointCloud : Widget3DObject {
        /// <summary>
        /// Public fields that must be assigned before a dataset is chosen, since both are used
        /// without checks.
        /// </summary>
        public PointCloudMaker _maker;
        public DataSetParserCsv _parser;

        protected WidgetProperty_Asset _csvFile;
        protected WidgetProperty_Asset _templateMesh;

        public Widget3DPointCloud() {

        }

        public override string widgetDefaultName {
            get {
                return "3D Point Cloud";
            }
        }

        public override void RegisterProperties() {
            base.RegisterProperties();
            PropertiesCategoryItem cat = _AddPropertyCategory("inputs", "Data Inputs", -1);
            cat.AddSubItemAsAsset("dataset", AssetType.Text, OnDatasetSelected);
        }

        void OnDatasetSelected(DataAsset obj) {
            // Clearing the selection does nothing, so an existing cloud stays.
            if (obj == null) return;
            Debug.Log($"Selected data set file: {obj.name}");
            string csv = (string)dataManager.GetAsset(obj.id, gameObject, OnCsvDownloaded);

            // Null or empty contents mean the data is not ready; OnCsvDownloaded then performs the
            // build.
            if (!string.IsNullOrEmpty(csv)) {
                _maker.CreatePointCloud(_parser.ParseDataSet(csv));
            }
        }

        void OnCsvDownloaded(object asset, object param) {
            _maker.CreatePointCloud(_parser.ParseDataSet((string)asset));
        }

        public override void OnDoubleClick() {
            base.OnDoubleClick();

            // Uses the same category and key as RegisterProperties to open the dataset picker.
            WidgetProperty_Asset soundProperty = (WidgetProperty_Asset)GetPropertyInCategory("inputs", "dataset");
            soundProperty.OpenSelectAssetWindow();
        }

    }
}
