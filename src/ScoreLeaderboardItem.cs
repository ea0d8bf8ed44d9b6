/*
 * Draws one leaderboard row from a profile's score object: first name, weekly score, level, rank
 * badge or number, background style, picture and gift-energy state. Rows are reused, so each
 * setter writes both the shown and the hidden state of what it touches. Row buttons open the
 * profile, send energy through the Facebook dialogs or invite friends.
 */
using System;
using UnityEngine;

/// <summary>
/// A row shows either one player's score or, when bribetiaScoreObject is null, only the
/// invite-friends button.
/// </summary>
public class ScoreLeaderboardItem : MonoBehaviour
{
    public BribetiaLeaderboardObject bribetiaScoreObject;
    public SpriteText rankText;
    public PackedSprite rankedSprite;
    public SpriteText nameSpriteText;
    public SysFontText nameSysfontText;
    public SpriteText scoreText;
    public ScoreLeaderboardItemImageTile imageTile;
    public UIActionBtn generalRowBgButton;
    public UIActionBtn firstRowBgButton;
    public UIActionBtn meRowBgButton;
    public PackedSprite fadedWeekResultBg;
    public SpriteText levelText;
    public UIActionBtn giftEnergyButton;
    public PackedSprite giftEnergyButtonSent;
    public UIActionBtn inviteFriendsButton;
    private int _rank;
    /// <summary>
    /// On the local player's own row this returns the larger of the server weekly score and the
    /// unsynced highscore; for example, 1200 and 1500 give 1500. Other rows use the server score.
    /// It reads bribetiaScoreObject, so it works only on score rows.
    /// </summary>
    public int Score {
        get {
            if (AppManager.Current.cutiesPlayerProfile.lastKnownBribetiaProfile.facebookId == bribetiaScoreObject.bribetiaProfile.facebookId) {
                int unsyncedHighscore = TransactionManager.Current.GetUnsyncedHighscore();
                return Math.Max(bribetiaScoreObject.bribetiaProfile.weekScore, unsyncedHighscore);
            }
            return bribetiaScoreObject.bribetiaProfile.weekScore;
        }
    }
    
    public void SetInviteFriendsButtonItem(){
        // Clearing the score object marks the row as an invite row, which the leaderboard's gift
        // handler relies on to skip it.
        bribetiaScoreObject = null;
        HideScoreLeaderboardItems(true);
    }
    
    private void HideScoreLeaderboardItems(bool hide){ // for every item! (not just Me and first row)
        rankText.Hide(hide);
        rankedSprite.Hide(hide);
        nameSpriteText.Hide(hide);
        nameSysfontText.renderer.enabled = !hide;
        scoreText.Hide(hide);
        imageTile.fallbackImage.Hide(hide);
        imageTile.facebookImage.Hide(hide);
        imageTile.frontImage.Hide(hide);
        imageTile.backImage.Hide(hide);
        generalRowBgButton.Hide(hide);
        firstRowBgButton.Hide(hide);
        meRowBgButton.Hide(hide);
        fadedWeekResultBg.Hide(hide);
        levelText.Hide(hide);
        giftEnergyButton.Hide(hide);
        giftEnergyButtonSent.Hide(hide);
        
        // The invite button always takes the opposite state to the score parts.
        inviteFriendsButton.Hide(!hide);
    }

    public void SetScoreLeaderboardItem(BribetiaLeaderboardObject scoreObject)
    {
        // Unhides everything first, including every background and both gift buttons.
        // UpdateGiftedButton below, and the SetRank call that the leaderboard makes next, hide the
        // ones that do not apply.
        HideScoreLeaderboardItems(false);
        // Must be set before SetScore(Score), since Score reads it.
        bribetiaScoreObject = scoreObject;
        SetName(scoreObject.bribetiaProfile.name);
        SetScore(Score);
        SetImage(scoreObject.bribetiaProfile.facebookId);
        double levelValue = 0;
        // A missing level key leaves levelValue at 0, so the row shows level 0.
        scoreObject.bribetiaProfile.currencies.TryGetValue(Currencies.GetCurrencyKeyFromType(Currencies.Currency.Level), out levelValue);
        SetLevel(levelValue);
        UpdateGiftedButton();
    }
    
    public void UpdateGiftedButton(){
        // Fake profiles and the player's own row show neither gift button. Otherwise the sent
        // marker shows while the cooldown to that Facebook id still has time left.
        if (bribetiaScoreObject.bribetiaProfile.fake || bribetiaScoreObject.bribetiaProfile.facebookId == AppManager.Current.cutiesPlayerProfile.lastKnownBribetiaProfile.facebookId){
            giftEnergyButton.Hide(true);
            giftEnergyButtonSent.Hide(true);
        } else {
            if (FacebookDialogs.Current.GetTimeLeftOnGiftEnergyCooldownToFacebookId(bribetiaScoreObject.bribetiaProfile.facebookId).TotalSeconds <= 0){
                giftEnergyButton.Hide(false);
                giftEnergyButtonSent.Hide(true);
            } else {
                giftEnergyButton.Hide(true);
                giftEnergyButtonSent.Hide(false);
            }
        }
    }

    public void SetRank(int rank, bool leaderboardView)
    {
        this._rank = rank;
        UpdateRank(leaderboardView);

    }
    // leaderboardView = false if it's locked weekResult.
    public void UpdateRank(bool leaderboardView)
    {
        // Background precedence is locked week result, then rank 1, then the player's own row,
        // then the general style; the own-row check reads bribetiaScoreObject.
        if (leaderboardView == false){
            // Locked WeekResult:
            fadedWeekResultBg.Hide(false);
            meRowBgButton.Hide(true);
            firstRowBgButton.Hide(true);
            generalRowBgButton.Hide(true);
        } else if (this._rank == 1){
            // First Row:
            fadedWeekResultBg.Hide(true);
            meRowBgButton.Hide(true);
            firstRowBgButton.Hide(false);
            generalRowBgButton.Hide(true);
        } else if (bribetiaScoreObject.bribetiaProfile.facebookId == AppManager.Current.cutiesPlayerProfile.lastKnownBribetiaProfile.facebookId){
            // Me Row:
            fadedWeekResultBg.Hide(true);
            meRowBgButton.Hide(false);
            firstRowBgButton.Hide(true);
            generalRowBgButton.Hide(true);
        } else {
            // General Row:
            fadedWeekResultBg.Hide(true);
            meRowBgButton.Hide(true);
            firstRowBgButton.Hide(true);
            generalRowBgButton.Hide(false);
        }
        // Ranks 1 to 3 play the sprite animation named by the rank number. Any other rank shows as
        // text; for example, 7 becomes "#7".
        switch (_rank)
        {
            case 1:
                rankedSprite.PlayAnim(_rank.ToString());
                rankedSprite.Hide(false);
                rankText.Hide(true);
                break;
            case 2:
                rankedSprite.PlayAnim(_rank.ToString());
                rankedSprite.Hide(false);
                rankText.Hide(true);
                break;
            case 3:
                rankedSprite.PlayAnim(_rank.ToString());
                rankedSprite.Hide(false);
                rankText.Hide(true);
                break;   
            default: 
                rankText.Text = "#" + _rank.ToString();
                rankText.Hide(false);
                rankedSprite.Hide(true);
                break;
        }
        
    }
    
    private void SetLevel(double levelValue){
        // Drops the fraction; for example, 12.7 shows as 12.
        int roof = (int)Math.Floor(levelValue);
        levelText.Text =  StringFormatter.GetThousandFormattedText(roof);
           
    }

    private void SetName(string name){
        // Shows only the text before the first space, in upper case. Names in which the
        // StringFormatter check finds Unicode characters use the system-font text instead of the
        // sprite font.
        string[] separated = name.Split(' ');
        var firstName = separated[0];
        
        
        if ( StringFormatter.ContainsUnicodeCharacter(name) ){
            nameSysfontText.Text = firstName.ToUpper();
            nameSpriteText.Hide(true);
            nameSysfontText.renderer.enabled = true;
        } else {
            nameSpriteText.Text = firstName.ToUpper();
            nameSpriteText.Hide(false);
            nameSysfontText.renderer.enabled = false;
        }
    }
    
    private void SetScore(int score){
        scoreText.Text = StringFormatter.GetThousandFormattedText(score);
    }
    
    public bool HasCachedImage(string userId)
    {
        return imageTile.HasCachedImage(userId);
    }

    public void SetImage(string userId)
    {
        // With no cached file the fallback picture shows; the leaderboard queues a download that
        // calls this again once the file is saved.
        if (imageTile.HasCachedImage(userId))
        {
            imageTile.UpdateTileWithImageFromCache(userId);
        }
        else
        {
            imageTile.RevertToFallbackImage();
        }
    }
    
    void OpenProfile(){
        // Fake profiles have no profile screen, so the tap does nothing.
        if (!bribetiaScoreObject.bribetiaProfile.fake){
            MenuManager.Current.GoToProfileScreen(this.bribetiaScoreObject);
        }
	}
    
    private void GiftEnergy(){
        // A failure of any check, including a fake profile, shows the no-internet message.
        if (!bribetiaScoreObject.bribetiaProfile.fake && BribetiaManager.Current.IsLoggedIn && BribetiaManager.Current.IsConnected){
            SoundManager.Current.Play(GameSounds.MenuTap);
            
            FacebookDialogs.Current.GiftEnergyToFacebookID(bribetiaScoreObject.bribetiaProfile.facebookId);
        } else {
            CutiesMessageView.Current.ShowMessageView(LocalizationManager.Current.NO_INTERNET_CAPTION, LocalizationManager.Current.NO_INTERNET_TEXT);
        }
	}
    
    private void InviteFriendsButtonPressed(){
        FacebookDialogs.Current.InviteFriends();
    }
    
}
