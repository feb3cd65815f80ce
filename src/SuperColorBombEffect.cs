/*
 * Component on the color bomb ray prefab, holding one inspector-assigned child object per brick
 * color. Each Activate method switches on only its own child and nothing here switches any child
 * off, so SuperColorBombHitAnimation picks one color for each ray right after instantiating it.
 */
using UnityEngine;

public class SuperColorBombEffect : MonoBehaviour
{
    [SerializeField]
    private GameObject _purple;

    [SerializeField]
    private GameObject _yellow;

    [SerializeField]
    private GameObject _green;

    [SerializeField]
    private GameObject _orange;

    [SerializeField]
    private GameObject _red;

    [SerializeField]
    private GameObject _blue;

    public void ActivateYellow()
    {
        _yellow.SetActive(true);
    }

    public void ActivateOrange()
    {
        _orange.SetActive(true);
    }    
    
    public void ActivateRed()
    {
        _red.SetActive(true);
    }    
    
    public void ActivatePurple()
    {
        _purple.SetActive(true);
    }
    
    public void ActivateBlue()
    {
        _blue.SetActive(true);
    }
    
    public void ActivateGreen()
    {
        _green.SetActive(true);
    }
}
