/*
 * Loads a JSON config as text and turns it into T with Json.NET. The text comes either from a
 * Unity text resource under the Configs folder or from a file of the same name in the persistent
 * data folder. GetData gets the text through GetAsset and hands it to the overridable
 * OnTextAssetLoaded.
 */
using Newtonsoft.Json;
using System.IO;
using UnityEngine;

namespace Core
{
	public class JsonDataService<T> : IDataService<T>
	{
		private const string DEFAULT_PATH = "Configs/";

	    protected string _configName;
		private bool _loadFromResources = true;

	    public JsonDataService(string fileName) : this(fileName, true)
		{
	    }

	    public JsonDataService(string fileName, bool loadFromResources)
		{
		    _configName = fileName;
			_loadFromResources = loadFromResources;
		}

		private string GetAsset()
		{
			string assetBundleManifest = null;
			if (_loadFromResources)
			{
				var asset = Resources.Load<TextAsset>(DEFAULT_PATH + _configName);
				assetBundleManifest = asset != null ? asset.text : null;
			}
			else
			{
				var fileName = Application.persistentDataPath + "/" + _configName;
				if (File.Exists(fileName))
				{
					using (var stream = new StreamReader(fileName))
					{
						return stream.ReadToEnd();
					}
				}
			}

			return assetBundleManifest;
		}

		public T GetData()
		{
			string dataAsJson = GetAsset();

			// A missing resource, a missing file and empty text all log an error and return
			// default(T), which is null for reference types.
			if (string.IsNullOrEmpty(dataAsJson))
			{
				Debug.LogError("can't find res: " + _configName);
				return default(T);
			}

			return OnTextAssetLoaded(dataAsJson);
		}

        protected virtual T OnTextAssetLoaded(string txt)
		{
			return JsonConvert.DeserializeObject<T>(txt);
		}
	}
}
