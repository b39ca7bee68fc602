/*
 * Button handler whose GotoLink opens the studio's social page through MainMenu.FollowLink.
 */
using UnityEngine;

public class FakeBannerHandler : MonoBehaviour
{
    public void GotoLink()
    {
        MainMenu.FollowLink("https://social.example/studio");
    }
}
