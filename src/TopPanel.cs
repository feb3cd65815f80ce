/*
 * Writes a count into the hardCount text and, after a short delay, widens a parent named "bg" to
 * fit it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using System;

[Serializable]
public class TopPanel 
{
	[SerializeField] Text hardCount;

	public void SetHardCount(int value)
	{
		if (hardCount != null)
		{
			// "# ##0" inserts a literal space, so 1234 shows as "1 234".
			hardCount.text = string.Format("{0:# ##0}", value);
            // TopPanel is not a MonoBehaviour, so the coroutine runs on MainBehavior.Instance.
            MainBehavior.Instance.StartCoroutine(ChangeHardBgSize());
		}
	}

    IEnumerator ChangeHardBgSize()
    {
        yield return new WaitForSeconds(0.1f);
        Vector2 hardSize = hardCount.GetComponent<RectTransform>().sizeDelta;
        if (hardCount.transform.parent.name == "bg")
            hardCount.transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(240 + hardSize.x, 110);
    }
}
