/*
 * Holds a component's references to one console entry and its label and button.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConsoleItemView : MonoBehaviour {

	public ConsoleItem item;
	public Text label;
	public Button button;
}
