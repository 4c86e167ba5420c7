/*
 * Loads a list of texture frames through an asset guid, shows one frame at a time on the mesh
 * renderer's material and keeps m_ContentRatio at that frame's width-to-height ratio, calling
 * AdjustSize when it changes. SetAsset, Refresh and AfterDeserialization all load frames into
 * SetImages starting at index 0. Update, the public paging calls and the three signal handlers all
 * move the shared m_Index and then display through UpdateImage. m_NextUpdate is pushed one
 * interval ahead whenever images or autoplay are set, so the next autoplay step always waits a
 * full interval. Persistent settings live in the nested Data object that GetData and SetData
 * exchange.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Core.AssetManagment;
using GarreDex.Signals;

namespace GarreDex.Core.Components
{

	/// <summary>
	/// Screen showing a list of texture frames, paged by autoplay, calls or boolean signals.
	/// </summary>
	public class ImageCollectionScreenData : ScreenData
	{
		private Guid m_AssetGuid;
		private List<TextureFrame> m_TextureFrames;
		/// <summary>
		/// Can sit past the end when SetImages gets a large start index. With 4 frames and index 7,
		/// looping autoplay goes to 8 % 4 = 0, while manual NextImage stops at once.
		/// </summary>
		private int m_Index;

		/// <summary>
		/// Stays null while no sizing pass is running; the coroutine clears it when it ends.
		/// </summary>
		private Coroutine m_InitialAdjustScreenCoroutine;
		/// <summary>
		/// Time.time at or after which Update advances to the next frame.
		/// </summary>
		private float m_NextUpdate;

		public bool IsLooping => m_Data.m_IsLooping;
		public float DisplayInterval => m_Data.m_DisplayInterval;
		public Guid AssetGuid => m_AssetGuid;
		public bool AutoPlay => m_Data.m_AutoPlay;

		public SignalConnector AutoPlaySignalConnector => m_Data.m_AutoPlaySignalConnector;

		public SignalConnector NextImageSignalConnector => m_Data.m_NextImageSignalConnector;

		public SignalConnector PreviousImageSignalConnector => m_Data.m_PreviousImageSignalConnector;

		/// <summary>
		/// Autoplay advances once per display interval from the last reset of m_NextUpdate.
		/// </summary>
		private void Update()
		{
			if (m_TextureFrames == null ||
				m_TextureFrames.Count == 0)
				return;

			if (m_Data.m_AutoPlay && 
				m_NextUpdate <= Time.time)
			{
				m_NextUpdate = Time.time + m_Data.m_DisplayInterval;
				NextImage();
			}
		}

		public void SetAsset(Guid guid)
		{
			// The old guid's callback is removed before the new one is added, so a single refresh
			// registration follows the current asset.
			DeregisterAssetRefreshCallback(m_AssetGuid);

			m_AssetGuid = guid;

			RegisterAssetRefreshCallback(guid);

			ChangeImageCollectionAsset(m_AssetGuid, 0);
		}

		public override void AfterDeserialization()
		{
			base.AfterDeserialization();

			// SetImages ignores a null list, so an unresolved asset leaves m_TextureFrames unset
			// and Update returns early.
			List<TextureFrame> list = GetObjectFromAssetGuid<List<TextureFrame>>(m_Data.m_AssetGuidAsString);

			SetImages(list, 0);

			// Registers the refresh callback only if the stored guid string is a valid guid.
			if (Guid.TryParse(m_Data.m_AssetGuidAsString, out m_AssetGuid))
				RegisterAssetRefreshCallback(m_AssetGuid);

			// Setup Signals
			m_Data.m_AutoPlaySignalConnector.IncomingBoolActions -= SetAutoPlay;
			m_Data.m_AutoPlaySignalConnector.IncomingBoolActions += SetAutoPlay;
			m_Data.m_AutoPlaySignalConnector.Setup();

			m_Data.m_NextImageSignalConnector.IncomingBoolActions -= NextImage;
			m_Data.m_NextImageSignalConnector.IncomingBoolActions += NextImage;
			m_Data.m_NextImageSignalConnector.Setup();

			m_Data.m_PreviousImageSignalConnector.IncomingBoolActions -= PreviousImage;
			m_Data.m_PreviousImageSignalConnector.IncomingBoolActions += PreviousImage;
			m_Data.m_PreviousImageSignalConnector.Setup();
		}

		public class Data : DataScreen
		{
			[JsonProperty("m_AssetGuidAsString")] public string m_AssetGuidAsString;

			public override List<string> GetAssetReferences()
			{
				return new List<string>
				{
					m_AssetGuidAsString
				};
			}

			/// <summary>
			/// These defaults hold for new screens and for JSON that lacks the field.
			/// </summary>
			[JsonProperty("m_IsLooping")] public bool m_IsLooping = true;
			[JsonProperty("m_DisplayInterval")] public float m_DisplayInterval = 3;
			[JsonProperty("m_AutoPlay")] public bool m_AutoPlay = true;

			[JsonProperty("m_AutoPlaySignalConnector")]
			public SignalConnector m_AutoPlaySignalConnector = new(SignalTypes.Boolean, SignalTypes.Unknown);

			[JsonProperty("m_NextImageSignalConnector")]
			public SignalConnector m_NextImageSignalConnector = new(SignalTypes.Boolean, SignalTypes.Unknown);

			[JsonProperty("m_PreviousImageSignalConnector")]
			public SignalConnector m_PreviousImageSignalConnector = new(SignalTypes.Boolean, SignalTypes.Unknown);
		}

		private Data m_Data = new Data();

		protected override DataScreen SubData => m_Data;

		public override DataBase GetData()
		{
			return m_Data;
		}

		public override void SetData(DataBase data)
		{
			// The as cast gives null when data is not a Data instance.
			m_Data = data as Data;
		}

		public void ChangeImageCollectionAsset(Guid assetGuid, int startIndex)
		{
			List<TextureFrame> objectFromAssetGuid = GetObjectFromAssetGuid<List<TextureFrame>>(assetGuid);

			SetImages(objectFromAssetGuid, startIndex);

			// The guid and its string are stored even when no list was found and SetImages
			// returned early.
			m_AssetGuid = assetGuid;
			m_Data.m_AssetGuidAsString = assetGuid.ToString();
		}

		public void SetImages(List<TextureFrame> textureFrames, int startIndex)
		{
			if (textureFrames == null)
				return;

			m_TextureFrames = textureFrames;
			m_Index = startIndex;

			// A start index past the end keeps the list and index but leaves the texture
			// unchanged.
			if (m_TextureFrames.Count < startIndex + 1)
				return;
			if (m_TextureFrames[startIndex] == null)
				return;

			// m_Index equals startIndex here, and the checks above ensure it is in range.
			m_MeshRenderer.material.mainTexture = m_TextureFrames[m_Index].Texture;
			m_MeshRenderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;

			// Only one sizing pass runs at a time; later calls during it use its first texture.
			if (m_InitialAdjustScreenCoroutine == null)
			{
				m_InitialAdjustScreenCoroutine = StartCoroutine(InitialAdjustScreenCoroutine());
			}

			m_NextUpdate = Time.time + m_Data.m_DisplayInterval;
		}

		#region Mouse Input Handlers

		public void NextImage()
		{
			// Only autoplay with looping wraps: with 4 frames, index 3 goes to 0. Manual paging
			// stops at the last frame.
			if (m_TextureFrames == null || m_TextureFrames.Count == 0)
				return;

			if (m_Data.m_AutoPlay && IsLooping)
			{
				m_Index = (m_Index + 1) % m_TextureFrames.Count;
			}
			else
			{
				if (m_Index >= m_TextureFrames.Count - 1) return;

				m_Index++;
			}

			UpdateImage();
		}

		public void PreviousImage()
		{
			// Paging back never wraps; it stops at the first frame.
			if (m_Index <= 0) return;

			m_Index--;

			UpdateImage();
		}

		public void ChangeIsLooping(bool isLooping)
		{
			m_Data.m_IsLooping = isLooping;
		}

		public void ChangeDisplayInterval(float displayInterval)
		{
			m_Data.m_DisplayInterval = displayInterval;
		}

		public void SetAutoPlay(bool autoPlay)
		{
			m_Data.m_AutoPlay = autoPlay;

			// Restarting the timer makes a newly enabled autoplay wait one full interval before
			// its first step.
			m_NextUpdate = Time.time + m_Data.m_DisplayInterval;
		}

		#endregion

		private IEnumerator InitialAdjustScreenCoroutine()
		{
			// The texture is captured once, so the ratio comes from the frame shown when the pass
			// began.
			var texture = m_TextureFrames[m_Index].Texture;

			// Waits until the texture reports a size, so the ratio is never divided by zero.
			yield return new WaitUntil(() => texture.width != 0 && texture.height != 0);

			UpdateContentRatio();
			AdjustSize();

			m_InitialAdjustScreenCoroutine = null;
		}

		private void UpdateContentRatio()
		{
			Texture2D texture = m_TextureFrames[m_Index].Texture;

			// A texture without a size keeps the previous ratio.
			if (texture.width == 0 || texture.height == 0) return;

			m_ContentRatio = (float)texture.width / texture.height;
		}

		#region Private Methods

		private void UpdateImage()
		{
			if (m_TextureFrames == null || 
				m_Index < 0 || m_Index >= m_TextureFrames.Count) return;
			
			TextureFrame tf = m_TextureFrames[m_Index];

			if (tf == null) return;

			// Compared after UpdateContentRatio, so two frames of the same shape skip AdjustSize.
			float prevContentRatio = m_ContentRatio;

			UpdateContentRatio();

			// Resizes only when the aspect ratio changes.
			if (prevContentRatio != m_ContentRatio)
			{
				AdjustSize();
			}

			// The texture is swapped after any resize. Wrap mode is set to clamp each time because
			// the texture is new.
			m_MeshRenderer.material.mainTexture = tf.Texture;
			m_MeshRenderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
		}

		/// <summary>
		/// Signals act only on a true new value.
		/// </summary>
		private void PreviousImage(bool oldValue, bool newValue)
		{
			if (newValue)
				PreviousImage();
		}

		private void NextImage(bool oldValue, bool newValue)
		{
			if (newValue)
				NextImage();
		}

		/// <summary>
		/// A false signal does not stop autoplay.
		/// </summary>
		private void SetAutoPlay(bool oldValue,  bool newValue)
		{
			if (newValue)
				SetAutoPlay(true);
		}

		#endregion

		protected override void Refresh(Asset asset)
		{
			// Any refresh of the asset reloads the collection and returns to the first frame.
			SetAsset(asset.MetaData.Id);
		}
	}
}
