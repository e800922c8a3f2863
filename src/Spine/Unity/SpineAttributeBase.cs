/*
 * Declares property attributes holding field names as strings; SpineAtlasRegion derives directly
 * from PropertyAttribute, not SpineAttributeBase.
 */
using UnityEngine;

namespace Spine.Unity {
	public abstract class SpineAttributeBase : PropertyAttribute {
		public string dataField = string.Empty, startsWith = string.Empty;
	}

	public class SpineAtlasRegion : PropertyAttribute {
		public string atlasAssetField;

		public SpineAtlasRegion (string atlasAssetField = "") {
			this.atlasAssetField = atlasAssetField;
		}
	}
}
