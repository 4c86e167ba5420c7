using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using GarreDex.Signals;

namespace GarreDex.Core
{
	/// <summary>
	/// This data structure represents a GarreDex world in all its serialized state
	/// </summary>
	[System.Serializable]
	public class LocationData
	{
		/// <summary>
		/// Same name as Location.LocationDataFile; the two must stay equal or a created location
		/// won't be found at its data path.
		/// </summary>
		public const string LOCATION_DATA_FILE_NAME = "LocationData.json";
		
		[JsonProperty("LocationName")]
		public string LocationName;
		[JsonProperty("LocationDescription")]
		public string Description;
		[JsonProperty("LocationFile")]
		public string LocationFile;
		[JsonProperty("LocationLogicFile")]
		public string LocationLogicFile;
		[JsonProperty("AssetExportListFile")]
		public string AssetExportListFile;
		[JsonProperty("AssetArchiveFile")]
		public string AssetArchiveFile;
		[JsonProperty("ParticipateTest")]
		public bool ParticipateTest;
		[JsonProperty("SkyboxAssetId")]
		public string SkyboxAssetId = "c48b97c4-0f6c-4d07-be4a-4183588b6daa";
		[JsonProperty("SunData")]
		public SunData SunData = new SunData();
		[JsonProperty("StartPointData")]
		public StartPointData StartPointData = new StartPointData();
		[JsonProperty("AmbientAudioData")]
		public AmbientAudioData AmbientAudioData = new AmbientAudioData();
		[JsonProperty("Signals")]
		public List<SignalBase> Signals = new List<SignalBase>();

		/// <summary>
		/// Constructor for Newtonsoft.Json, do not call
		/// </summary>
		public LocationData()
		{
		
		}

		/// <summary>
		/// Constructor for new Location Data. Is used once when creating a new location.
		/// </summary>
		/// <param name="locationName">Name of the Location</param>
		/// <param name="locationFile">Name of the location file</param>
		/// <param name="locationLogicFile">Name of file containing state and logic</param>
		/// <param name="assetExportListFile">Name of file containing list of assets to be exported</param>
		/// <param name="assetArchiveFile">Name of file for exported assets</param>
		public LocationData(string locationName, string locationFile, string locationLogicFile, string assetExportListFile, string assetArchiveFile)
		{
			LocationName = locationName;
			LocationFile = locationFile;
			LocationLogicFile = locationLogicFile;
			AssetExportListFile = assetExportListFile;
			AssetArchiveFile = assetArchiveFile;
		}

		/// <summary>
		/// Copies references, not contents: Signals, SunData, StartPointData and AmbientAudioData
		/// are shared with the source, so a change through one is seen through the other.
		/// ParticipateTest is not copied.
		/// </summary>
		public LocationData(LocationData other)
		{
			LocationName = other.LocationName;
			LocationFile = other.LocationFile;
			LocationLogicFile = other.LocationLogicFile;
			AssetExportListFile = other.AssetExportListFile;
			AssetArchiveFile = other.AssetArchiveFile;
			Signals = other.Signals;
			SkyboxAssetId = other.SkyboxAssetId;
			SunData = other.SunData;
			StartPointData = other.StartPointData;
			Description = other.Description;
			AmbientAudioData = other.AmbientAudioData;
		}
	}
	
	[System.Serializable]
	public class SunData
	{
		[JsonProperty("Color")]
		public Color Color = Color.white;
		[JsonProperty("Intensity")]
		public float Intensity = 1f;
		[JsonProperty("YAngle")]
		public float YAngle = -30f;
		[JsonProperty("XAngle")]
		public float XAngle = 50f;
	}

	[System.Serializable]
	public class StartPointData
	{
		[JsonProperty("Position")]
		public Unity.Mathematics.float3 Position = Vector3.zero;
		
		[JsonProperty("Rotation")]
		public Unity.Mathematics.float3 Rotation = Vector3.zero;
	}
	
	[System.Serializable]
	public class AmbientAudioData
	{
		[JsonProperty("AssetGuid")]
		public string AssetGuidString;
		[JsonProperty("Volume")]
		public float Volume = 0.5f;
	}
}
