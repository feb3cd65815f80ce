using UnityEngine;

namespace Client
{
    /// <summary>
    /// Base of the cells of the scrolled panels (UI.DecorScrollItem).
    /// </summary>
    public class BasePanelItem : MonoBehaviour
    {
    }
}
