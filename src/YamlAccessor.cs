/*
 * Reads and writes objects as YAML with YamlDotNet, either on disk or from Unity Resources text
 * assets.
 */
using System.IO;
using UnityEngine;
using YamlDotNet.Serialization;

public class YamlAccessor
{
	public static void Save<T>(string path, T data)
	{
		object obj = Serialize<T>(data);
		// StreamWriter overwrites any existing file at path.
		using (StreamWriter writer = new StreamWriter(path))
		{
			writer.Write(obj);
		}
	}
	private static object Serialize<T>(T data)
	{
		var serializer = new SerializerBuilder().Build();
		return serializer.Serialize(data);
	}
	public static T LoadFromResources<T>(string path)
	{
		// Resources paths take no extension, so StageData/stage_01.yaml becomes
		// StageData/stage_01. A missing asset returns default(T).
		var asset = Resources.Load<TextAsset>(Path.ChangeExtension(path, null));
		if (asset == null)
		{
			return default(T);
		}
		return Deserialize<T>(asset.text);
	}
	public static T LoadFromFile<T>(string path)
	{
		// A missing file gives default(T) here, whereas Load would throw when StreamReader opens
		// it.
		if (!File.Exists(path))
		{
			return default(T);
		}
		return Load<T>(path);
	}
	public static T Load<T>(string path)
	{
		string text = "";
		using (StreamReader reader = new StreamReader(path))
		{
			text = reader.ReadToEnd();
		}
		return Deserialize<T>(text);
	}
	private static T Deserialize<T>(string text)
	{
		using (var reader = new StringReader(text))
		{
			var deserializer = new DeserializerBuilder().Build();
			return deserializer.Deserialize<T>(reader);
		}
	}
}
