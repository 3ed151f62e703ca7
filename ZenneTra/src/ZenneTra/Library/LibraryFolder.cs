/*
 * A tree node for the library, holding lists of child folders and assets that the constructor
 * creates empty. The parentFolder back reference is set by callers, because AddFolder does not set
 * it.
 */
using System.Collections.Generic;

namespace ZenneTra.Library {
	public class LibraryFolder {
		public string name;
        public string id;
		public List<LibraryFolder> folders;
		public List<DataAsset> assets;
		public LibraryFolder parentFolder;
		
		public LibraryFolder (string name) {
			this.name = name;
			folders = new List<LibraryFolder>();
			assets = new List<DataAsset>();
		}
		
		public void AddFolder (LibraryFolder folder) {
			folders.Add(folder);
		}
		
		public void AddAsset (DataAsset asset) {
			assets.Add(asset);
		}
	}
}
