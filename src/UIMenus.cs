using UnityEngine;

public enum UIMenus {
	/// <summary>
	/// None is -1, so MAX (10) counts the screens from MainMenu to DisplaySettings.
	/// </summary>
	None = -1,
	MainMenu,			//Title page
	GameScreen,			//Game title & scores
	PlayersScreen,		//Choose number of players
	EndLevelScreen,
	EndMultiplayerScreen,
	Settings,			//Settings and credits
	Characters,			//Choosing a character
	Trails,				//Choosing a trail
	Themes,				//Choosing a theme
	DisplaySettings,

	MAX					//Set the number of screens
}
