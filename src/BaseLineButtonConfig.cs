/*
 * Asset holding one flash prefab per BaseLineButton type and the name given to each instance.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BaseLineButtonConfig", menuName = "GarmeRel/BaseLineButtonConfig", order = 2)]
public class BaseLineButtonConfig : ScriptableObject
{
    public GameObject clickFXSettingsPrefab;
    public GameObject clickFXPlayPrefab;
    public string clickFXName;

    public GameObject GetPrefab(BaseLineButton.BaseLineButtonType prefabIndex)
    {
        switch (prefabIndex)
        {
            case BaseLineButton.BaseLineButtonType.Settings: return clickFXSettingsPrefab;
            case BaseLineButton.BaseLineButtonType.PlayGame: return clickFXPlayPrefab;
        }

        // Reached only for values outside the enum, which then gives null.
        return null;
    }
}
