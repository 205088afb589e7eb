/*
 * Hides the language panel by deactivating the panel's own object.
 */
using UnityEngine;

public class LanguagePanel : MonoBehaviour
{
    public void HidePanel()
    {
        gameObject.SetActive(false);
    }
}
