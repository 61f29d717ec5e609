/*
 * Holds replacement assets for one quality setting and applies them on demand. InitializeAssets
 * walks four independent arrays in turn: it points each reference UI atlas at its replacement,
 * swaps material shaders, sets single main textures with uniform tiling, and sets named texture
 * slots with uniform or per-axis tiling. The Material and UIAtlas objects referenced here are
 * changed directly, so anything using them sees the new shaders and textures. Null or empty arrays
 * are skipped, and missing entries only produce warnings, which are shown only when
 * suppressWarnings is false.
 */
using UnityEngine;

// <summary>
// This is the actual replaceable asset list
// </summary>
public class Quality_AssetList : MonoBehaviour {

	/// <summary>
	/// Pairs a reference atlas with the atlas it is redirected to.
	/// </summary>
	[System.Serializable]
	public class Quality_TextureAtlas {
		public UIAtlas referenceAtlas;
		public UIAtlas atlasToUse;
	}
	public Quality_TextureAtlas[] _textureAtlases;

	/// <summary>
	/// Maps one material to its shader: CUSTOM uses customShader, the other handled types use
	/// shaders from SoldaTia.
	/// </summary>
	[System.Serializable]
	public class Quality_Shaders {
		public Material material;
		/// <summary>
		/// DIFFUSE has no case in InitializeAssets, so a material set to it keeps its current
		/// shader.
		/// </summary>
		public enum ShaderType { UNLIT, VERTEX_LIT_DIRECTIONAL, TRANSPARENT_ALPHA_BLENDED, CUSTOM, DIFFUSE };
		public ShaderType shaderToUse;
		public Shader customShader; // if using a custom shader.
	}
	public Quality_Shaders[] _shaders;

	[System.Serializable]
	public class Quality_SingleTextureMaterial {
		public Material material;
		public Texture2D texture;
		/// <summary>
		/// Used for both axes; values below 1 are raised to 1 when applied.
		/// </summary>
		public int tiling = 1;
	}
	public Quality_SingleTextureMaterial[] _singleTextureMaterials;

	[System.Serializable]
	public class Quality_MultiTextureMaterial {
		// Class for containing multiple texture upgrades.
		[System.Serializable]
		public class MultiTextureContainer {
			public string textureId;
			public Texture2D texture;
			public bool aSymmetricalTiling;
			public int tiling = 1;
			public int xTiling = 1;
			public int yTiling = 1;
		}

		public Material material;
		public MultiTextureContainer[] textures;
	}
	public Quality_MultiTextureMaterial[] _multiTextureMaterials;

	/// <summary>
	/// Initializes the texture atlases, materials, etc.
	/// </summary>
	public void InitializeAssets( bool suppressWarnings = true ) {
		// UIAtlases.
		if ( _textureAtlases != null && _textureAtlases.Length > 0 ) {
			for ( int i = 0; i < _textureAtlases.Length; i++ ) {
				// referenceAtlas must be set, as its replacement field is written without a check;
				// a null atlasToUse is still assigned before the warning.
				_textureAtlases[ i ].referenceAtlas.replacement = _textureAtlases[ i ].atlasToUse;
				if ( _textureAtlases[ i ].atlasToUse == null && !suppressWarnings) {
					Debug.LogWarning( "Replacement atlas for " + _textureAtlases[i].referenceAtlas.name + " on AssetList " + this.gameObject.name + " is null.  Did you forget to assign it?" );
				}
			}
		}

		// Shaders.
		if ( _shaders != null && _shaders.Length > 0 ) {
			for ( int i = 0; i < _shaders.Length; i++ ) {
				// Entries without a material are skipped, with an optional warning.
				if ( _shaders[ i ].material != null ) {
					switch ( _shaders[ i ].shaderToUse ) {
						case Quality_Shaders.ShaderType.UNLIT:
							_shaders[ i ].material.shader = SoldaTia.Shader_Unlit;
							break;
						case Quality_Shaders.ShaderType.VERTEX_LIT_DIRECTIONAL:
							_shaders[ i ].material.shader = SoldaTia.Shader_VertexLitDirectional;
							break;
						case Quality_Shaders.ShaderType.TRANSPARENT_ALPHA_BLENDED:
							_shaders[ i ].material.shader = SoldaTia.Shader_TransparentAlphaBlended;
							break;
						case Quality_Shaders.ShaderType.CUSTOM:
							if ( _shaders[ i ].customShader == null && !suppressWarnings ) {
								Debug.LogWarning( "Shader at index " + i + " for AsselList " + gameObject.name + " is set to custom, but no custom shader is present!" );
							}
							_shaders[ i ].material.shader = _shaders[ i ].customShader != null ? _shaders[ i ].customShader : null;
							break;
					}
				} else {
					if ( !suppressWarnings ) {
						Debug.LogWarning( "Shader at index " + i + " for AsselList " + gameObject.name + " is null, or its material is null.  Did you forget to add it?" );
					}
				}
			}
		}
		
		// SingleTextureMaterials.
		if (_singleTextureMaterials != null && _singleTextureMaterials.Length > 0) {
			for ( int i = 0; i < _singleTextureMaterials.Length; i++ ) {
				if (_singleTextureMaterials[i].material != null) {
					// The texture is assigned even when null, which clears the main texture;
					// tiling is only applied for a non-null texture.
					_singleTextureMaterials[i].material.mainTexture = _singleTextureMaterials[i].texture;
					if ( _singleTextureMaterials[ i ].texture == null ) {
						if ( !suppressWarnings ) {
							Debug.LogWarning( "Texture replacement for " + _singleTextureMaterials[ i ].material.name + " in AssetList " + gameObject.name + " is null! Did you forget to assign it?" );
						}
					} else {
						// The clamped value is written back to the entry, e.g. a tiling of 0
						// becomes 1, giving a scale of (1, 1).
						_singleTextureMaterials[i].tiling = Mathf.Max( _singleTextureMaterials[i].tiling, 1);
						_singleTextureMaterials[i].material.mainTextureScale = new Vector2(_singleTextureMaterials[i].tiling, _singleTextureMaterials[i].tiling);
					}		
				} else {
					if ( !suppressWarnings ) {
						Debug.LogWarning( "Material at index " + i + " for single texture materials for AssetList " + gameObject.name + " at index " + i + " is null! Did you forget to assign it?" );
					}
				}
			}
		}
		
		// MultiTextureMaterials.
		if (_multiTextureMaterials != null && _multiTextureMaterials.Length > 0) {
			for ( int i = 0; i < _multiTextureMaterials.Length; i++ ) {
				// All three conditions must hold before any texture is set; otherwise the else
				// branch reports which part is missing.
				if (_multiTextureMaterials[i].material != null && _multiTextureMaterials[ i ].textures != null && _multiTextureMaterials[ i ].textures.Length > 0)
				{
					for( int j = 0; j < _multiTextureMaterials[i].textures.Length; j++ )
					{

						// Entries without a textureId are skipped, since SetTexture needs a
						// property name.
						if( !string.IsNullOrEmpty( _multiTextureMaterials[ i ].textures[ j ].textureId ) ) {
							_multiTextureMaterials[i].material.SetTexture(_multiTextureMaterials[i].textures[j].textureId, _multiTextureMaterials[i].textures[j].texture);
							if ( _multiTextureMaterials[i].textures[j].texture == null ) {
								if ( !suppressWarnings ) {
									Debug.LogWarning( "Texture for multiTextureMaterial " + _multiTextureMaterials[ i ].material.name + " at texture index " + j + " on AssetList " + gameObject.name + " is null or empty!  Did you forget to enter it in?" );
								}
							} else if ( _multiTextureMaterials[ i ].textures[ j ].aSymmetricalTiling ) {
								// Each axis is clamped separately, e.g. x 3 and y 0 give a scale
								// of (3, 1).
								_multiTextureMaterials[ i ].textures[ j ].xTiling = Mathf.Max( _multiTextureMaterials[ i ].textures[ j ].xTiling, 1 );
								_multiTextureMaterials[ i ].textures[ j ].yTiling = Mathf.Max( _multiTextureMaterials[ i ].textures[ j ].yTiling, 1 );
								_multiTextureMaterials[ i ].material.SetTextureScale(_multiTextureMaterials[i].textures[j].textureId, new Vector2(_multiTextureMaterials[i].textures[j].xTiling, _multiTextureMaterials[i].textures[j].yTiling));
							} else {
								_multiTextureMaterials[i].textures[j].tiling = Mathf.Max(_multiTextureMaterials[i].textures[j].tiling, 1);
								_multiTextureMaterials[i].material.SetTextureScale(_multiTextureMaterials[i].textures[j].textureId, new Vector2(_multiTextureMaterials[i].textures[j].tiling, _multiTextureMaterials[i].textures[j].tiling));
							}
						} else {
							if ( !suppressWarnings ) {
								Debug.LogWarning( "TextureID for multiTextureMaterial " + _multiTextureMaterials[ i ].material.name + " at texture index " + j + " on AssetList " + gameObject.name + " is null or empty!  Did you forget to enter it in?" );
							}
						}
					}
				} else {
					// A null material is reported first; a material with no textures gets its own
					// message.
					if ( _multiTextureMaterials[ i ].material == null ) {
						if ( !suppressWarnings ) {
							Debug.LogWarning( "Material for multiTextureMaterials array for AssetList " + gameObject.name + " at index " + i + " is null! Did you forget to assign it?" );
						}
					} else if ( _multiTextureMaterials[ i ].textures == null || _multiTextureMaterials[ i ].textures.Length < 1 ) {
						if ( !suppressWarnings ) {
							Debug.LogWarning( "Texture replacement array for material " + _multiTextureMaterials[ i ].material.name + " in mutliTextureMaterials array for AssetList " + gameObject.name + " is null or empty! Did you forget to assign the textures?" );
						}
					}
				}
			}
		}
	}
}
