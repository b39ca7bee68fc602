/*
 * Settings screen. On opening it lays out its buttons and shows the current sound and trail icons.
 * It toggles sound and trail length, saving each change, and starts the remove-ads purchase or a
 * restore. It also switches to other screens or opens external links through MainMenu.FollowLink.
 * A successful purchase flows through OnRemoveAds into SetAdsRemoved.
 */
using UnityEngine;

public class SettingsMenu : MenuBase
{
    public UISprite soundButton, displayButton, steamButton, restorePurchasesButton, achievementButton, trailButton, backButton, soundSprite, trailSprite;

    public override void Init()
    {
        base.Init();
    }

    void ResetButtons()
    {
        // hide these by default
        displayButton.transform.parent.gameObject.SetActive(false);
        steamButton.transform.parent.gameObject.SetActive(false);

        // The order matters: restore purchases takes the display button's anchors first, and the
        // achievement button then copies them, so it lands in the display button's slot. Reversing
        // the steps would give it restore purchases' own earlier anchors.
        restorePurchasesButton.leftAnchor = displayButton.leftAnchor;
        restorePurchasesButton.rightAnchor = displayButton.rightAnchor;
        restorePurchasesButton.topAnchor = displayButton.topAnchor;
        restorePurchasesButton.bottomAnchor = displayButton.bottomAnchor;

        // Both branches hide restore purchases and move the achievement button into its slot.
        if (Settings.Premium || Settings.HumbleBundle)
        {
            restorePurchasesButton.transform.parent.gameObject.SetActive(false);

            achievementButton.leftAnchor = restorePurchasesButton.leftAnchor;
            achievementButton.rightAnchor = restorePurchasesButton.rightAnchor;
            achievementButton.topAnchor = restorePurchasesButton.topAnchor;
            achievementButton.bottomAnchor = restorePurchasesButton.bottomAnchor;
        }
        else
        {
            restorePurchasesButton.transform.parent.gameObject.SetActive(false);

            achievementButton.leftAnchor = restorePurchasesButton.leftAnchor;
            achievementButton.rightAnchor = restorePurchasesButton.rightAnchor;
            achievementButton.topAnchor = restorePurchasesButton.topAnchor;
            achievementButton.bottomAnchor = restorePurchasesButton.bottomAnchor;
        }
        
        // Icons are refreshed from the current settings each time the screen opens.
        soundSprite.spriteName = Settings.AudioOn ? "SoundOn" : "SoundOff";
        trailSprite.spriteName = Settings.ShortTrailMode ? "TrailShort" : "TrailLong";

        // The anchors changed above, so the panel re-anchors to apply them.
        panel.ResetAndUpdateAnchors();
    }

    protected override void ScreenOpening()
    {
        base.ScreenOpening();
        ResetButtons();
    }

    protected override void ScreenClosing()
    {
        base.ScreenClosing();
    }
    
    public void OpenCustomisationFromMain()
    {
        // This static flag records that the customise screen was reached from the main menu; the
        // end-screen entry point below sets it to false.
        CustomiseMenu.enteredFromMain = true;
        UIStateManager.SwitchScreen(UIMenus.Characters);
    }

    public void OpenCustomisationFromEnd()
    {
        CustomiseMenu.enteredFromMain = false;
        UIStateManager.SwitchScreen(UIMenus.Characters);
    }

    public void BackToMain()
    {
        // Settings are saved before leaving the screen.
        Settings.SaveData();
        UIStateManager.SwitchScreen(UIMenus.MainMenu);
    }

    public void OpenAchievements()
    {
        CALVAVEX_ScoresAndAchievements.ShowAchievements();
        SetInput(true);
    }

    public void ToggleSound()
    {
        Settings.AudioOn = !Settings.AudioOn;

        // Sound state is written to the "soundOn" player preference as 1 or 0, and also saved
        // through Settings.
        PlayerPrefs.SetInt("soundOn", Settings.AudioOn ? 1 : 0);
        Settings.SaveData();
        SetInput(true);

        soundSprite.spriteName = Settings.AudioOn ? "SoundOn" : "SoundOff";

        AudioController.AudioOn = Settings.AudioOn;
        PlayPositive();
    }

    public void RemoveAds()
    {
        // Does nothing for players who are already premium or hold the Humble Bundle flag. If the
        // store is not connected, it plays an error sound and shows a failure message instead of
        // purchasing.
        if (!Settings.Premium && !Settings.HumbleBundle)
        {
            if (CALVAVEX_IAP.IsConnected)
            {
                PlayPositive();

                CALVAVEX_IAP.PurchaseProduct("iap_remove_ads", OnRemoveAds);

                SetInput(true);
            }
            else
            {
                PlayError();

                CALVAVEX_Messages.ShowMessage("Purchase Failed", "We are unable to complete your request at this time", "Close", null);
            }            
        }
    }

    void OnRemoveAds(bool successful)
    {
        // Only success acts. The flag is set on the Settings menu instance obtained from
        // UIStateManager.
        if (successful)
        {
            Debug.Log("**** Settings -> OnRemoveAds");

            CALVAVEX_Analytics.LogEvent("Ads", "Remove");

            // call back to set ads removed
            (UIStateManager.GetMenu(UIMenus.Settings) as SettingsMenu).SetAdsRemoved();
        }


    }

    public void RestorePurchases()
    {
        CALVAVEX_IAP.RestorePurchases(OnRestorePurchases);
    }

    void OnRestorePurchases(bool successful)
    {
        // The restore result is ignored; either outcome leads to the same call.
        SetInput(true);
    }

    public void SetAdsRemoved()
    {
        Debug.Log("**** Settings -> SetAdsRemoved");

        // Premium is set before the main menu refreshes, so its checks see the new value. The data
        // is saved before ads are disabled.
        Settings.Premium = true;
        (UIStateManager.GetMenu(UIMenus.MainMenu) as MainMenu).CheckPremium();
        (UIStateManager.GetMenu(UIMenus.MainMenu) as MainMenu).ResetButtons();
        ResetButtons();

        CALVAVEX_Ads.HideBanner(true);
        ResetButtons();

        Settings.SaveData();
        CALVAVEX_Ads.SetAdsEnabled(false);
    }

    public void ToggleLineLife()
    {
        // ResetButtons runs before the flip, so the trail icon is set again at the end to match
        // the new value.
        ResetButtons();
        Settings.ShortTrailMode = !Settings.ShortTrailMode;
        Settings.SaveData();

        if (Settings.ShortTrailMode)
        {
            CALVAVEX_Messages.ShowMessage("Short Line", "The line length is now much shorter so you should not experience any lag", "Close", null);
        }
        else
        {
            CALVAVEX_Messages.ShowMessage("Long Line", "The line length is now back to the original length. If you experience lag please disable", "Close", null);
        }

        trailSprite.spriteName = Settings.ShortTrailMode ? "TrailShort" : "TrailLong";
    }

    public void LinkToCALVAVEX()
    {
        // Each link handler passes a fixed address to MainMenu.FollowLink.
        MainMenu.FollowLink("http://www.studio.example/games");
    }

    public void LinkToCALVAVEXTwitter()
    {
        MainMenu.FollowLink("https://social.example/studio");
    }

    public void LinkToCALVAVEXFacebook()
    {
        MainMenu.FollowLink("https://friends.example/studio");
    }

    public void LinkToCALVAVEXYoutube()
    {
        MainMenu.FollowLink("https://video.example/user/studio");
    }

    public void LinkToBatterie()
    {
        MainMenu.FollowLink("https://music.example/composer");
    }

    public void LinkToBuySoundtrack()
    {
        MainMenu.FollowLink("http://composer.example/listen/");
    }

    public void OpenSteamCommunity()
    {
    }

    public void OpenDisplaySettings()
    {
        UIStateManager.SwitchScreen(UIMenus.DisplaySettings);
    }
}
