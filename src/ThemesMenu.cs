/*
 * Theme picker for the customise screens. It logs its screen on opening and builds one button per
 * index, with the count given by Themes.MAX. Index -1 becomes a RANDOM button with the shared
 * random sprite, fixed icon anchors and local y 64. Every other index takes its data from
 * CustomisationManager.GetTheme.
 */
using UnityEngine;

public class ThemesMenu : CustomiseMenu
{

    protected override void ScreenOpened()
    {
        base.ScreenOpened();
        CALVAVEX_Analytics.LogScreen("customise-themes");
    }

    protected override CustomiseButton InitialiseButton(CustomiseMenu menu, GameObject buttonPrefab, int index)
    {
        ThemeButton buttonComponent = Instantiate(buttonPrefab).AddComponent<ThemeButton>();
        buttonComponent.myTheme = (Themes)index;
        buttonComponent.Init(menu);

        if (index == -1)
        {
            buttonComponent.buttonObject.asset = null;
            buttonComponent.buttonObject.icon.sprite2D = CustomisationManager.Instance.randomSprite;
            // Unlike the character picker, the random theme button is never shown highlighted.
            buttonComponent.buttonObject.SetButtonHighlight(false, false, newlyUnlockedColour);
            buttonComponent.buttonObject.flavourText.text = "RANDOM";
            buttonComponent.buttonObject.flavourText.enabled = true;
            buttonComponent.buttonObject.icon.bottomAnchor.Set(0.445f, 14);
            buttonComponent.buttonObject.icon.topAnchor.Set(0.885f, -14);
            buttonComponent.buttonObject.transform.localPosition = new Vector3(buttonComponent.buttonObject.transform.localPosition.x, 64.0f, buttonComponent.buttonObject.transform.localPosition.z);
        }
        else
        {
            buttonComponent.buttonObject.SetData(CustomisationManager.GetTheme(buttonComponent.myTheme));
        }

        return buttonComponent;
    }

    protected override int GetLength()
    {
        return (int)Themes.MAX;
    }

}
