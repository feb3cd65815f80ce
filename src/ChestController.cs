/*
 * Hides chain child l<n> under chains and shows l<n-1> when n is above 1: 3 hides l3 and shows l2.
 */
using UnityEngine;

public class ChestController : MonoBehaviour
{
    public void DeactivateLevel(int nameOfChild)
    {
        transform.Find("chains").Find("l" + nameOfChild).gameObject.SetActive(false);

        if (nameOfChild > 1)
        {
            transform.Find("chains").Find("l" + (nameOfChild - 1)).gameObject.SetActive(true);
        }
    }
}
