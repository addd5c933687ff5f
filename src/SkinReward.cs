/*
 * A time and id pair read from the config's rewards list.
 */
using System;
using UnityEngine;

[Serializable]
public class SkinReward {
	public int time;
	public int id;
}
