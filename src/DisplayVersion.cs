/*
 * Sets the sibling UILabel to a fixed version string on enable and appends HUMBLE and PREMIUM
 * lines when those settings are on. It then destroys itself, so this runs only once.
 */
using UnityEngine;

public class DisplayVersion : MonoBehaviour
{
    private UILabel label;

    void OnEnable()
    {
        label = GetComponent<UILabel>();
        label.text = "v2.1";

        if (Settings.HumbleBundle)
        {
            label.text += "\nHUMBLE";
        }

        if (Settings.Premium)
        {
            label.text += "\nPREMIUM";
        }
        
        Destroy(this);
    }
}
