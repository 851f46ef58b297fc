/*
 * Serializable string-key and AudioClip pair, plus one static dictionary mapping keys to clips for
 * all instances.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

using System;

[Serializable]
public class SoundStorage
{
	public static Dictionary<string, AudioClip> sounds = new Dictionary<string, AudioClip>();
	public string key = null;
	public AudioClip sound = null;
}
