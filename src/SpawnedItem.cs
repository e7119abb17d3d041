/*
 * Pairs a spawned Transform with its PackBase.
 */
using UnityEngine;

public struct SpawnedItem{
	public Transform trans;
	public PackBase packBase;
	
	public SpawnedItem(Transform t, PackBase pb){
		trans = t;
		packBase = pb;
	}
}
