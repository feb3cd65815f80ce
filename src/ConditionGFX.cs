/*
 * Holds the sprites and effect prefabs that represent level conditions and serves them through one
 * scene-wide instance set in Awake. Condition types map to fixed sprites, and colour conditions
 * pick a sprite by 1-based colour id. Lookups that miss return an error sprite, throw, or return
 * null, depending on the method.
 */
using System;
using UnityEngine;

// ReSharper disable once CheckNamespace
public class ConditionGFX : MonoBehaviour 
{
    [SerializeField]
    private Sprite _error;

    [SerializeField]
    private Sprite[] _colors;

    [SerializeField]
    private Sprite _paintDrop;
    [SerializeField]
    private Sprite _shell;
    [SerializeField]
    private Sprite _treasure;
    [SerializeField]
    private Sprite _caterpillar;

    [SerializeField]
    private GameObject[] _gemsEffectPrefabs;
    [SerializeField]
    private GameObject[] _mechanicsEffectPrefabs;

    [Header("Condition bubble effects")] 
    public GameObject conditionBubblePrefab;

    public static ConditionGFX Instance { get; private set; }

    /// <summary>
    /// A second instance throws, so only one may exist in a loaded scene.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            throw new Exception();
        }
    }

    public Sprite GetSprite(int conditionDataType, int colorId = -1)
    {
        switch (conditionDataType)
        {
            case ConditionDataType.COLOR:
                return GetSimpleColorSprite(colorId);
            case ConditionDataType.SHELL:
                return _shell;
            case ConditionDataType.GUIDE_VERT:
                return _paintDrop;
            case ConditionDataType.TREASURE:
                return _treasure;
            case ConditionDataType.GUIDE_HOR:
                return _caterpillar;
        }

        // Any unlisted condition type falls through to the error sprite.
        return _error;
    }

    private Sprite GetSimpleColorSprite(int colorId)
    {
		// Colour ids start at 1, so id 1 selects element 0. The default colorId of -1 gives index
		// -2, which logs a message and returns the error sprite.
		var arrayInd = colorId - 1;
		if (arrayInd >= 0 && arrayInd < _colors.Length)
		{
			return _colors[arrayInd];
		}

		Debug.Log("Нельзя создать иконку кондишена - нет цвета с id: " + colorId);
		return _error;
    }

	public GameObject GetColorGemEffect(int colorId)
	{
	    var arrayInd = colorId - 1;
		if (arrayInd >= 0 && arrayInd < _gemsEffectPrefabs.Length)
		{
			return _gemsEffectPrefabs[arrayInd];
		}

		// Unlike the sprite lookup, a missing gem effect is an exception rather than a fallback.
		throw new Exception("Нет эффекта для цвета с id: " + colorId);
	}

    public GameObject GetMechanicsEffect(string name)
    {
        for (var i = 0; i < _mechanicsEffectPrefabs.Length; i++)
        {
            // Linear search by GameObject name; the first match wins, and null is returned when
            // nothing matches.
            if (_mechanicsEffectPrefabs[i].name == name)
                return _mechanicsEffectPrefabs[i];
        }
        return null;
    }
}
