/*
 * A skin entry from the skins JSON config: resource paths, price and id.
 */
using System;
using UnityEngine;

[Serializable]
public class Skin {
	public string pathImage;
	public string pathPrefab;
	public float price;
	public int id;
}
