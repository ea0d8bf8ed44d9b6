/*
 * Fills and opens a modal that describes one booster. It sets the caption, plays the booster's
 * icon animation, writes its description and shows only the sprite group tied to that booster. The
 * unlock variant shows the modal once per booster across sessions. The stored callback runs when
 * OK is pressed, or straight away when the unlock modal is skipped.
 */
using System;
using UnityEngine;

[System.Serializable]
public class BoosterInfoSprites
{
   /// <summary>
   /// ShowScreen shows these sprites only when this entry's type matches the booster being shown,
   /// and hides them otherwise.
   /// </summary>
   public BoosterType boosterType;
   public PackedSprite[] sprites;
}

public class BoosterInfoScreen : GameScreen
{
    public PackedSprite boosterInfoIcon;
    public SpriteText boosterDescription;
    public BoosterInfoSprites[] boosterInfoSprites;
    System.Action _modalDoneCallback;

    public void Show(BoosterType boosterType, Action modalDoneCallback)
    {
        _modalDoneCallback = modalDoneCallback;
        panelCaption.Text = Booster.GetFormattedName(boosterType);
        ShowScreen(boosterType);
    }
    
    public void ShowAsUnlocked(BoosterType boosterType, Action modalDoneCallback)
    {
        _modalDoneCallback = modalDoneCallback;
        panelCaption.Text = LocalizationManager.Current.BOOSTERS_UNLOCKED_PANEL_CAPTION;
        
        // A PlayerPrefs flag per booster type limits the unlock modal to a single showing; once it
        // is 1, later calls go straight to the callback.
        int hasShownPopup = PlayerPrefs.GetInt("SHOWN_BOOSTERS_UNLOCKED_" + boosterType.ToString(), 0);
        if (hasShownPopup == 0){
            PlayerPrefs.SetInt("SHOWN_BOOSTERS_UNLOCKED_" + boosterType.ToString(),1);
            SoundManager.Current.Play(GameSounds.LevelUp);
            ShowScreen(boosterType);
        } else {
            // go to menu if not any unlocked ones to show
            if (_modalDoneCallback != null){
                _modalDoneCallback();
            }
        }
               
    }

    void ShowScreen(BoosterType boosterType)
    {
        // The icon animation is looked up by the booster type's name.
        boosterInfoIcon.PlayAnim(boosterType.ToString());
        boosterDescription.Text = Booster.GetDescription(boosterType);

        foreach (BoosterInfoSprites bInfo in boosterInfoSprites){
            if (bInfo.boosterType == boosterType){
                foreach (PackedSprite sprite in bInfo.sprites){
                    sprite.Hide(false);
                }
            } else {
                foreach (PackedSprite sprite in bInfo.sprites){
                    sprite.Hide(true);
                }
            }
        }
        
        GameScreensManager.Current.ShowModalScreen(GameScreenType.BoosterInfo);
    }

    void OKButtonPressed()
    {
        if (_modalDoneCallback != null)
        {
            _modalDoneCallback();
        }
            
    }
}
