/*
 * A serializable record that pairs a DTDPlatform with a key and a secret, stored as XML attributes
 * named platform, key and secret. The parameterless constructor, which XmlSerializer needs,
 * defaults to Android and empty strings.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

namespace DTDEditor
{
	[Serializable]
	public class DTDCredentials
	{
		public DTDCredentials()
		{
			Platform	= DTDPlatform.Android;
			Key 		= string.Empty;
			Secret 		= string.Empty;
		}

		public DTDCredentials( DTDPlatform platform, string key, string secret )
		{
			this.Platform 	= platform;
			this.Key 		= key;
			this.Secret 	= secret;
		}

		[XmlAttribute("platform")]
		public DTDPlatform Platform;

		[XmlAttribute("key")]
		public string Key;

		[XmlAttribute("secret")]
		public string Secret;
	}
}
