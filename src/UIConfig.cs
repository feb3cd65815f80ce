using System;
using UnityEngine;

/// <summary>
/// UI settings asset held by Main: the configs of the shared button kinds.
/// </summary>
[CreateAssetMenu(fileName = "UIConfig", menuName = "GarmeRel/UIConfig", order = 1)]
public class UIConfig : ScriptableObject
{
	[Serializable]
	public class ButtonsConfig
	{
		public BaseLineButtonConfig baseLineButton;
		public BaseRoundButtonConfig baseRoundButton;
	}

	public ButtonsConfig buttons;
}
