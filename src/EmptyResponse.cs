/*
 * Reply type for calls with nothing to read, such as RequestStat.Log.
 */
using System;
using UnityEngine;

[Serializable]
public class EmptyResponse
{
	public EmptyResponse() {}
}
