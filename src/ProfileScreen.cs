/*
 * Fills the profile panel from a profile object with the uppercased name, the all-time high score,
 * and gold, silver and bronze medal counts, each number formatted by StringFormatter.
 */
using System;
using UnityEngine;

public class ProfileScreen : GameScreen
{
    public SpriteText nameSpriteText;
    public SysFontText nameSysfontText;

    public SpriteText allTimeHighCaption;
    public SpriteText allTimeHighText;
    
    public SpriteText earnedMedalsCaption;
    
    public SpriteText numberOfGoldMedals;
    public SpriteText numberOfSilverMedals;
    public SpriteText numberOfBronzeMedals;

    void Start()
    {
        allTimeHighCaption.Text = LocalizationManager.Current.PROFILE_PANEL_ALL_TIME_HIGH_CAPTION;
        earnedMedalsCaption.Text = LocalizationManager.Current.PROFILE_PANEL_EARNED_MEDALS_CAPTION;
    }

    public void UpdateProfileScreen(BribetiaProfileObject profile)
    {
        // Names that ContainsUnicodeCharacter flags are drawn with the system-font text while the
        // sprite text is hidden; other names use the sprite text and disable the system-font
        // renderer, so only one is visible.
        if (StringFormatter.ContainsUnicodeCharacter(profile.name))
        {
            nameSysfontText.Text = profile.name.ToUpper();
            nameSpriteText.Hide(true);
            nameSysfontText.renderer.enabled = true;
        }
        else
        {
            nameSpriteText.Text = profile.name.ToUpper();
            nameSpriteText.Hide(false);
            nameSysfontText.renderer.enabled = false;
        }
        
        allTimeHighText.Text = StringFormatter.GetThousandFormattedText(profile.highscore);
        
        // Ranks 1, 2 and 3 give the gold, silver and bronze counts.
        numberOfGoldMedals.Text = StringFormatter.GetThousandFormattedText(profile.GetMedalsOfRank(1));
        numberOfSilverMedals.Text = StringFormatter.GetThousandFormattedText(profile.GetMedalsOfRank(2));
        numberOfBronzeMedals.Text = StringFormatter.GetThousandFormattedText(profile.GetMedalsOfRank(3));
    }
}
