/*
 * Round button config asset. IsValid needs the controller and the prefab set and a non-empty name.
 */
using UnityEngine;

public class BaseRoundButtonConfig : ScriptableObject
{
	public RuntimeAnimatorController animatorController;
	public GameObject clickFXPrefab;
	public string clickFXName;

	public bool IsValid
	{
		get
		{
			return animatorController != null
			       && clickFXPrefab != null
			       && !string.IsNullOrEmpty(clickFXName);
		}
	}
}
