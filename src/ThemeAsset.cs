/*
 * Adds a theme's presentation data to a customisable asset: background and logo texture names, the
 * menu moon sprite, node sprites and colours, trail start colours, and vocoder audio track names
 * with their extension. The values are set in serialized fields and exposed read-only. The array
 * properties return the stored arrays themselves, so changing their elements changes the asset.
 */
using UnityEngine;
using System;

[Serializable]
public class ThemeAsset : CustomisationAsset {

	[SerializeField]
	private string bgTexture;
	[SerializeField]
	private string logoTexture;

	[SerializeField]
	private Sprite menuMoonSprite;

	[SerializeField]
	private Sprite[] nodeSprites;
	[SerializeField]
	private Sprite[] specialNodeSprites;
	[SerializeField]
	private Color[] nodeColors;

	[SerializeField]
	private bool trailColorCanChange = true;
	[SerializeField]
	private Color[] trailStartColors;

	[SerializeField]
	private string vocoderAudioExtension;
	[SerializeField]
	private string[] vocoderAudioTracks;

	public string BGTexture { get{ return bgTexture; } }
	public string LogoTexture { get{ return logoTexture; } }

	public Sprite MenuMoonSprite { get{ return menuMoonSprite; } }

	public Sprite[] NodeSprites { get{ return nodeSprites; } }
	public Sprite[] SpecialNodeSprites { get{ return specialNodeSprites; } }
	public Color[] NodeColors { get{ return nodeColors; } }
	public Color[] TrailStartColors { get{ return trailStartColors; } }
	public bool TrailColorCanChange { get{ return trailColorCanChange; } }
	public string VocoderAudioExtension { get{ return vocoderAudioExtension; } }
	public string[] VocoderAudioTracks { get{ return vocoderAudioTracks; } }
}
