/*
 * Fetches an optional sponsor image at start-up and keeps it in a static map from key to Sprite.
 * Start creates the map with the "sample" key set to null, checks for an internet connection, and
 * only then downloads a JSON config. The config points to an image with an expiry time and size;
 * an unexpired image of allowed size is downloaded into a texture and stored under its key. A null
 * value means the sponsor is inactive, which CheckIfActive reports.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BSponsorshipManager : MonoBehaviour {

	[Serializable]
	class ConfigFile {
		[Serializable]
		public class ConfigItem {
			[Serializable]
			public class Dimension {
				public int width;
				public int height;
			}
			public string expirationDate;
			public string path;
			public Dimension dimensions;
		}

		public ConfigItem sampleImage;

	}

	public static Dictionary<string, Sprite> ImageMapping { get; private set; }

	public GameObject SponsorContainer;
	public Image SponsorImage;

	public const string sampleKey = "sample";

	public const string BaseURL = "http://cdn.sponsor.example/games/party-dash/";


	IEnumerator Start() {
		yield return new WaitForSeconds(0.1f);
		// The map is null until this point, so lookups made during the first 0.1 s hit null.
		ImageMapping = new Dictionary<string, Sprite>();
		ImageMapping.Add(sampleKey, null);

		StartCoroutine(
			BInternetConnection.IsInternetAvailable((isConnected) => {
				if (isConnected) {
					StartCoroutine(getConfig());
				}
			})
		);
	}

	public static Sprite GetSponsorImage(string _key) {
		// Unlike CheckIfActive, this does not check for a null map.
		if (ImageMapping.ContainsKey(_key)) {
			return ImageMapping[_key];
		}
		return null;
	}

	public static bool CheckIfActive(string _key) {
		return ImageMapping != null && ImageMapping.ContainsKey(_key) && ImageMapping[_key] != null;
	}

	private IEnumerator getConfig() {
		WWW www = new WWW(Utilities.URLAntiCacheRandomizer(BaseURL + "config.json"));

		yield return www;

		ConfigFile configFile = null;

		if (string.IsNullOrEmpty(www.error)) {
			
			try {
				// A parse exception is swallowed, leaving configFile null, so bad JSON skips the
				// image.
				configFile = JsonUtility.FromJson<ConfigFile>(www.text);
			} catch {
				
			}

			if (configFile != null) {
				if (!string.IsNullOrEmpty(configFile.sampleImage.path)) {
					yield return StartCoroutine(getImage(sampleKey, configFile.sampleImage, 1f));
				}
			}
		}

	}

	IEnumerator getImage(string _key, ConfigFile.ConfigItem _item, float _ppu) {
		// Parsed expiry is compared with the current UTC time; once it has passed, nothing is
		// downloaded and the key stays null.
		var expireTime = DateTime.Parse(_item.expirationDate);
		var currentTime = DateTime.UtcNow;

		if (currentTime <= expireTime) {
			yield return StartCoroutine(downloadImg(_key, _item.dimensions.width, _item.dimensions.height, BaseURL + _item.path, _ppu));
		}
	}

	IEnumerator downloadImg(string _key, int _width, int _height, string url, float _ppu) {
		// Rejects zero, negative or too-large sizes before a texture is made.
		if (_width <= 0 || _height <= 0 || _width > SystemInfo.maxTextureSize || _height > SystemInfo.maxTextureSize) {
			yield break;
		}

		Texture2D texture = new Texture2D(_width, _height, TextureFormat.ETC_RGB4, false);

		WWW www = new WWW(Utilities.URLAntiCacheRandomizer(url));

		yield return www;

		if (string.IsNullOrEmpty(www.error)) {
			
			try {
				www.LoadImageIntoTexture(texture);
				// The sprite covers the whole texture, with a centered pivot and the given pixels
				// per unit.
				ImageMapping[_key] = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), _ppu);
			} catch {
				Destroy(texture);
			}
		}
		else
			Destroy(texture);
	}

}
