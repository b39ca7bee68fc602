/*
 * Character picker for the customise screens. It logs an analytics screen when opened and builds
 * one button per index, with the count given by Characters.MAX. Index -1 becomes a RANDOM button
 * that shows the shared random sprite and sits at a raised position. Every other index takes its
 * data from CustomisationManager.GetCharacter, and the three Christmas characters get their own
 * icon anchors.
 */
using UnityEngine;

public class CharactersMenu : CustomiseMenu
{
    protected override void ScreenOpened()
    {
        base.ScreenOpened();
        CALVAVEX_Analytics.LogScreen("customise-characters");
    }

    protected override CustomiseButton InitialiseButton(CustomiseMenu menu, GameObject buttonPrefab, int index)
    {
        CharacterButton buttonComponent = Instantiate(buttonPrefab).AddComponent<CharacterButton>();
        buttonComponent.myCharacter = (Characters)index;
        buttonComponent.Init(menu);

        // Index -1 has no asset. It is highlighted when Settings.PlayerCharacter holds that same
        // -1 value.
        if (index == -1)
        {
            buttonComponent.buttonObject.asset = null;
            buttonComponent.buttonObject.icon.sprite2D = CustomisationManager.Instance.randomSprite;
            buttonComponent.buttonObject.SetButtonHighlight(Settings.PlayerCharacter == buttonComponent.myCharacter, false, newlyUnlockedColour);
            buttonComponent.buttonObject.flavourText.text = "RANDOM";
            buttonComponent.buttonObject.flavourText.enabled = true;
            buttonComponent.buttonObject.icon.bottomAnchor.Set(0.445f, 14);
            buttonComponent.buttonObject.icon.topAnchor.Set(0.885f, -14);
            // Only the random button is moved, to local y 64, keeping its x and z.
            buttonComponent.buttonObject.transform.localPosition = new Vector3(buttonComponent.buttonObject.transform.localPosition.x, 64.0f, buttonComponent.buttonObject.transform.localPosition.z);
        }
        else
        {
            buttonComponent.buttonObject.SetData(CustomisationManager.GetCharacter(buttonComponent.myCharacter));

            // The ski Santa and reindeer icons use the random button's anchors, while plain
            // Santa's icon sits 0.1 lower at both edges.
            if (buttonComponent.myCharacter == Characters.Xmas2015SantaSki || buttonComponent.myCharacter == Characters.Xmas2015Reindeer)
            {
                buttonComponent.buttonObject.icon.bottomAnchor.Set(0.445f, 14);
                buttonComponent.buttonObject.icon.topAnchor.Set(0.885f, -14);
            }
            else if (buttonComponent.myCharacter == Characters.Xmas2015Santa)
            {
                buttonComponent.buttonObject.icon.bottomAnchor.Set(0.345f, 14);
                buttonComponent.buttonObject.icon.topAnchor.Set(0.785f, -14);
            }
        }
        return buttonComponent;
    }

    protected override int GetLength()
    {
        return (int)Characters.MAX;
    }
}
