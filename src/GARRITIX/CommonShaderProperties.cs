/*
 * Names shader properties as serializable enum members, with Other as the catch-all.
 */
using UnityEngine;

namespace GARRITIX {
	[System.Serializable]
	public enum CommonShaderProperties {
		_MainTex,
		_BumpMap,
		_Cube,
		_DecalTex,
		_Detail,
		_ParallaxMap,
		Other
	}
}
