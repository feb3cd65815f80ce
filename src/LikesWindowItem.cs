/*
 * One row of the likes table: Load fills its three texts, and the two color methods change only
 * the background's alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class LikesWindowItem : MonoBehaviour
{
    [SerializeField] Text whoTF;
    [SerializeField] Text designNameTF;
    [SerializeField] Text whenTF;
    [SerializeField] Image background;

    public void Load(string userName, string designName, string formattedDate)
    {
        whoTF.text = userName;
        designNameTF.text = designName;
        whenTF.text = formattedDate;
    }

    public void SetEvenBackgroundColor()
    {
        Color backgroundColor = background.color;
        // Keeps the RGB and makes the row fully transparent; the odd variant sets alpha to 1
        // instead.
        backgroundColor.a = 0;
        background.color = backgroundColor;
    }

    public void SetOddBackgroundColor()
    {
        Color backgroundColor = background.color;
        backgroundColor.a = 1;
        background.color = backgroundColor;
    }
}
