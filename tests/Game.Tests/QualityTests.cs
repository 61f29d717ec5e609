using System;
using UnityEngine;
using Xunit;
using QualityLevel = GameManager.QualityLevel;
using DeviceType = GameManager.DeviceType;
using ShaderType = Quality_AssetList.Quality_Shaders.ShaderType;

/// <summary>
/// Quality settings: the game rates the device once (memory, screen shape) as HD or SD; a level load applies
/// the matching quality profiles (Quality_AssetList prefabs: atlas redirections and shaders) through
/// QualityManager, and scene objects drop what the device should not show (QualityBased_ and
/// PlatformBased_DestroyOnLoad) or apply their own profile (SetQualityOnLoad).
/// </summary>
public class QualityTests : GameTest, IDisposable
{
	private readonly int _memory = SystemInfo.systemMemorySize;

	// Rule: a level load applies Global, EquipmentAndDrops, the area's and then the level's own HD profile (the
	// level's redirection wins, another level's is not applied); shaders are set as listed: unlit, a missing
	// custom shader clears it, "diffuse" leaves the material alone.
	[Fact]
	public void LevelLoadAppliesItsHdProfilesWithTheLevelsOwnLast()
	{
		UIAtlas reference = Atlas("Atlases/Reference");
		UIAtlas area = Atlas("Atlases/Desert"), level = Atlas("Atlases/Desert_02"), other = Atlas("Atlases/Desert_01");
		Material unlit = new Material((Shader)null), custom = new Material(Shader.Find("Old")), diffuse = new Material(Shader.Find("Old"));
		World.RegisterCorePrefabs();
		Profile("Global/GlobalQuality_HD")._shaders = new[] { ShaderEntry(unlit, ShaderType.UNLIT), ShaderEntry(custom, ShaderType.CUSTOM), ShaderEntry(diffuse, ShaderType.DIFFUSE) };
		Profile("EquipmentAndDrops/EquipmentAndDropsQuality_HD");
		Profile("Desert/DesertQuality_HD", reference, area);
		Profile("Desert/DesertQuality_02_HD", reference, level);
		Profile("Desert/DesertQuality_01_HD", reference, other);
		Application.RegisterScene(Constants.DESERT_02, "desert_01_02", () =>
		{
			World.BuildSceneCore();
			new GameObject("LevelInitializer").AddComponent<LevelInitializer>();
		});

		Application.LoadLevel(Constants.DESERT_02);
		EngineLoop.RunFrames(2);

		Assert.False(EngineLoop.QuitRequested, Errors);
		Assert.Equal(QualityLevel.HighRez, GameManager.Quality);
		Assert.Same(level, reference.replacement);
		Assert.Same(SoldaTia.Shader_Unlit, unlit.shader);
		Assert.Null(custom.shader);
		Assert.Same(Shader.Find("Old"), diffuse.shader);
		AssertNoErrors();
	}

	// Rule: a device under 512 MB is rated SD (a small phone, no breakable physics) and gets the _SD profiles,
	// the arctic levels' own ones named Arctic_0N.
	[Fact]
	public void LowMemoryDeviceGetsTheStandardProfilesAndNoBreakablePhysics()
	{
		SystemInfo.systemMemorySize = 256;
		UIAtlas reference = Atlas("Atlases/Reference");
		UIAtlas sd = Atlas("Atlases/Arctic_SD"), hd = Atlas("Atlases/Arctic_HD");
		World.EnterLevel(Constants.ARCTIC_01, "arctic_01_01");
		Profile("Global/GlobalQuality_SD");
		Profile("EquipmentAndDrops/EquipmentAndDropsQuality_SD");
		Profile("Arctic/ArcticQuality_SD");
		Profile("Arctic/Arctic_01_SD", reference, sd);
		Profile("Arctic/Arctic_01_HD", reference, hd);

		QualityManager.Initialize();

		Assert.Equal(QualityLevel.LowRez, GameManager.Quality);
		Assert.Equal(DeviceType.iPhone, GameManager.Device);
		Assert.False(Constants.USE_BREAKABLE_PHYSICS);
		Assert.Same(sd, reference.replacement);
		AssertNoErrors();
	}

	// Rule: on an HD phone with a 3:2 screen, scene objects listed for HD or for that device are removed at load,
	// others lose only the script; a SetQualityOnLoad object applies its HD profile, not its SD one.
	[Fact]
	public void SceneObjectsDropWhatTheDeviceShouldNotShowAndApplyTheirOwnProfile()
	{
		UIAtlas reference = Atlas("Atlases/Reference");
		UIAtlas hd = Atlas("Atlases/Town_HD"), sd = Atlas("Atlases/Town_SD");
		Profile("Town/TownProps_HD", reference, hd);
		Profile("Town/TownProps_SD", reference, sd);
		GameObject hdOnly = null, sdOnly = null, wideOnly = null, thisPhone = null;
		World.EnterLevel(Constants.TOWN_SCENE, "town_01_01", () =>
		{
			new GameObject("Main Camera").AddComponent<Camera>().aspect = 1.5f;
			hdOnly = ByQuality(QualityLevel.HighRez);
			sdOnly = ByQuality(QualityLevel.LowRez, QualityLevel.MediumRez);
			wideOnly = ByPlatform(DeviceType.iPhone_Retina_Wide);
			thisPhone = ByPlatform(DeviceType.iPad, DeviceType.iPhone_Retina);
			SetQualityOnLoad setter = new GameObject("Props").AddComponent<SetQualityOnLoad>();
			setter.highDefRef = "Quality/Town/TownProps_HD";
			setter.standardDefRef = "Quality/Town/TownProps_SD";
		});
		EngineLoop.RunFrame();

		Assert.Equal(DeviceType.iPhone_Retina, GameManager.Device);
		Assert.False(hdOnly);
		Assert.False(thisPhone);
		Assert.True(sdOnly && !sdOnly.GetComponent<QualityBased_DestroyOnLoad>());
		Assert.True(wideOnly && !wideOnly.GetComponent<PlatformBased_DestroyOnLoad>());
		Assert.Same(hd, reference.replacement);
		AssertNoErrors();
	}

	public new void Dispose()
	{
		SystemInfo.systemMemorySize = _memory;
		base.Dispose();
	}

	private static GameObject ByQuality(params QualityLevel[] levels)
	{
		GameObject go = new GameObject("Foliage " + levels[0]);
		go.AddComponent<QualityBased_DestroyOnLoad>().qualitiesIncluded = levels;
		return go;
	}

	private static GameObject ByPlatform(params DeviceType[] devices)
	{
		GameObject go = new GameObject("Effect " + devices[0]);
		go.AddComponent<PlatformBased_DestroyOnLoad>().platformsIncluded = devices;
		return go;
	}

	/// <summary>An atlas asset (a prefab carrying a UIAtlas).</summary>
	private static UIAtlas Atlas(string path)
	{
		return Resources.CreatePrefab(path).AddComponent<UIAtlas>();
	}

	/// <summary>A quality profile prefab under Quality/, redirecting reference to use when both are given.</summary>
	private static Quality_AssetList Profile(string path, UIAtlas reference = null, UIAtlas use = null)
	{
		Quality_AssetList list = Resources.CreatePrefab("Quality/" + path).AddComponent<Quality_AssetList>();
		if (reference != null)
		{
			list._textureAtlases = new[] { new Quality_AssetList.Quality_TextureAtlas { referenceAtlas = reference, atlasToUse = use } };
		}
		return list;
	}

	private static Quality_AssetList.Quality_Shaders ShaderEntry(Material material, ShaderType type)
	{
		return new Quality_AssetList.Quality_Shaders { material = material, shaderToUse = type };
	}
}
