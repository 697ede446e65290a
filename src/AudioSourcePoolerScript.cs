/*
 * Keeps the AudioSource from each pooled object and hands out the next one that is not playing,
 * searching round-robin from the slot it handed out last.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioSourcePoolerScript : PoolerScript
{
	internal List<AudioSource> pooledSources;
	void Start()
	{
		pooledSources = new List<AudioSource>(pooledAmount);
		foreach(GameObject go in pooledObjects)
		{
			go.SetActive(true);
			pooledSources.Add(go.GetComponent<AudioSource>());
		}
	}

	internal AudioSource GetFreeAudioSource()
	{
		// Checks each slot at most once. Returns null if every source is playing or a slot has no
		// source.
		for(int i=0; i<pooledAmount; i++)
		{
			if(++index == pooledAmount)
				index = 0;
			if(pooledSources == null || pooledSources[index] == null)
				return null;
			else if(!pooledSources[index].isPlaying)
			{
				return pooledSources[index];
			}
		}
		return null;
	}
}
