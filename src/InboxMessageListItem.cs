/*
 * Shows one inbox message as a row with a title, text, avatar or gift icon, and accept buttons.
 * SetMessage fills the row and stores the currency and amount parsed from the payload. It then
 * picks the gift layout (currency icon and amount) or the energy layout (sender avatar). The two
 * accept handlers claim the payload through BribetiaManager and mark the message claimed. The
 * player's energy, coins or diamonds are credited only inside the success callback, with the
 * activity view shown while the request runs.
 */
using System;
using System.Collections;
using UnityEngine;

public class InboxMessageListItem : MonoBehaviour
{
	public BribetiaMessage message;
	public SpriteText nameSpriteText;
	public SysFontText nameSysfontText;
	public SpriteText scoreText;
	public ScoreLeaderboardItemImageTile imageTile;
	public PackedSprite giftTypeSprite;
	public UIActionBtn acceptAndSendButton;
	public UIActionBtn acceptButton;
	public SpriteText giftAmount;
	public float transaction;
	public Currencies.Currency currency;

	public void SetMessage(BribetiaMessage message)
	{
		this.message = message;
		// A claimed message keeps both buttons disabled so its payload cannot be claimed twice
		// from this row.
		acceptAndSendButton.controlIsEnabled = !message.claimed;
		acceptButton.controlIsEnabled = !message.claimed;
		SetTitle(message.title);
		SetText(message.text);
		// Passing the fields as out arguments stores the parsed currency and amount on the row,
		// where SetAsGift and the energy layout read them.
		TryParseTransaction(out currency, out transaction);
		if (message.type == BribetiaMessage.Type.Gift)
		{
			SetAsGift();
		}
		else if (message.type == BribetiaMessage.Type.EnergyAccepted || message.type == BribetiaMessage.Type.EnergyRequest)
		{
			// Send-back is allowed only when no gifting cooldown remains for the sender, meaning
			// zero or negative seconds left.
			bool allowSendback = !(FacebookDialogs.Current.GetTimeLeftOnGiftEnergyCooldownToFacebookId(this.message.sender).TotalSeconds > 0d);
			SetAsEnergy(allowSendback);
		}
	}

	public void SetAsEnergy(bool allowSendback)
	{
		FromPerson(true);
		// Exactly one of the two buttons is visible: accept-and-send when send-back is allowed,
		// plain accept otherwise.
		acceptAndSendButton.Hide(!allowSendback);
		acceptButton.Hide(allowSendback);
	}

	public void SetAsGift()
	{
		if (currency == Currencies.Currency.Diamonds)
		{
			giftTypeSprite.PlayAnim("diamonds");
		}
		else if (currency == Currencies.Currency.Coins)
		{
			giftTypeSprite.PlayAnim("coins");
		}
		// The cast truncates, so an amount of 12.7 shows as "x12".
		giftAmount.Text = "x" + (int)transaction;
		FromPerson(false);
		acceptAndSendButton.Hide(true);
		acceptButton.Hide(false);
	}

	/// <summary>
	/// True shows the sender's avatar and hides the gift icon and amount; false does the reverse.
	/// </summary>
	public void FromPerson(bool fromPerson)
	{
		giftTypeSprite.Hide(fromPerson);
		giftAmount.Hide(fromPerson);
		imageTile.facebookImage.Hide(!fromPerson);
		imageTile.fallbackImage.Hide(!fromPerson);
	}

	/// <summary>
	/// The first payload entry that has both keys and a numeric transaction wins, and later entries
	/// are ignored. Each entry is cast to Hashtable. If no entry qualifies, including a null or
	/// empty payload, the result is Unknown currency, zero and false.
	/// </summary>
	public bool TryParseTransaction(out Currencies.Currency currency, out float transaction)
	{
		if (message.payload != null && message.payload.Count > 0)
		{
			foreach (object item in message.payload)
			{
				Hashtable hashtable = (Hashtable)item;
				if (hashtable.ContainsKey("transaction") && hashtable.ContainsKey("currency"))
				{
					currency = Currencies.GetCurrencyFromString(hashtable["currency"].ToString());
					if (float.TryParse(hashtable["transaction"].ToString(), out transaction))
					{
						return true;
					}
				}
			}
		}
		currency = Currencies.Currency.Unknown;
		transaction = 0f;
		return false;
	}

	private void SetTitle(string title)
	{
		string text = title;
		if (text.Length > 20)
		{
			// 17 characters plus the ellipsis gives at most 20, so a 25-character title becomes 20
			// characters.
			text = text.Substring(0, 17) + "...";
		}
		// Text with Unicode characters goes to the system-font label; anything else uses the
		// sprite label. The other label is hidden.
		if (StringFormatter.ContainsUnicodeCharacter(text))
		{
			nameSysfontText.Text = text.ToUpper();
			nameSpriteText.Hide(true);
			nameSysfontText.renderer.enabled = true;
		}
		else
		{
			nameSpriteText.Text = text.ToUpper();
			nameSpriteText.Hide(false);
			nameSysfontText.renderer.enabled = false;
		}
	}

	private void SetText(string text)
	{
		scoreText.Text = text.ToUpper();
	}

	public bool HasCachedImage(string userId)
	{
		return imageTile.HasCachedImage(userId);
	}

	public void SetImage(string userId)
	{
		// Without a cached image the tile falls back to its default picture.
		if (imageTile.HasCachedImage(userId))
		{
			imageTile.UpdateTileWithImageFromCache(userId);
			return;
		}
		imageTile.RevertToFallbackImage();
	}

	/// <summary>
	/// Claims the energy payload, then sends an EnergyAccepted message back to the sender. The
	/// energy is added once the claim succeeds, and the cooldown once the reply is sent too; either
	/// failure also hides the activity view.
	/// </summary>
	public void AcceptAndSend()
	{
		if (message.payload != null && message.payload.Count > 0 && !message.claimed)
		{
			CutiesActivityView.Current.ShowActivityView();
			BribetiaManager.Current.ClaimMessagePayload(message, delegate
			{
				// Marking the message claimed before the reply is sent makes the guard above
				// reject a second press.
				message.claimed = true;
				float transaction;
				Currencies.Currency currency;
				if (TryParseTransaction(out currency, out transaction))
				{
					AppManager.Current.cutiesPlayerProfile.TryToAddBoughtEnergy((int)transaction);
				}
				BribetiaMessage bribetiaMessage = new BribetiaMessage();
				bribetiaMessage.recipient = message.sender;
				bribetiaMessage.type = BribetiaMessage.Type.EnergyAccepted;
				BribetiaManager.Current.SendMessage(bribetiaMessage.ToHashtable(), delegate
				{
					FacebookDialogs.Current.RegisterGiftedEnergy(bribetiaMessage.recipient);
					CutiesActivityView.Current.HideActivityView();
					// claimed is already true here, so this disables the button.
					acceptAndSendButton.controlIsEnabled = !message.claimed;
				}, delegate
				{
					CutiesActivityView.Current.HideActivityView();
				});
			}, delegate
			{
				CutiesActivityView.Current.HideActivityView();
			});
		}
	}

	public void ClaimPayload()
	{
		if (message.payload != null && message.payload.Count > 0 && !message.claimed)
		{
			CutiesActivityView.Current.ShowActivityView();
			BribetiaManager.Current.ClaimMessagePayload(message, delegate
			{
				message.claimed = true;
				// The button is disabled and the spinner hidden before the reward is applied, so
				// the currency animation plays with the row visible.
				acceptButton.controlIsEnabled = !message.claimed;
				CutiesActivityView.Current.HideActivityView();
				float transaction;
				Currencies.Currency currency;
				if (TryParseTransaction(out currency, out transaction))
				{
					int startAmount = AppManager.Current.cutiesPlayerProfile.GetTotalDiamonds();
					int numberOfIcons = (int)transaction;
					float incrementTotalTime = numberOfIcons * 0.1f;
					switch (currency)
					{
					case Currencies.Currency.Diamonds:
						startAmount = AppManager.Current.cutiesPlayerProfile.GetTotalDiamonds();
						numberOfIcons = (int)transaction;
						incrementTotalTime = numberOfIcons * 0.1f;
						// The profile bar is frozen at the pre-claim totals so the increment
						// animation can count up from startAmount to the new total.
						MenuManager.Current.profileBar.OverideProfileBar(AppManager.Current.cutiesPlayerProfile.GetTotalCoins(), AppManager.Current.cutiesPlayerProfile.GetTotalLevel(), startAmount);
						if (AppManager.Current.cutiesPlayerProfile.TryToAddDiamonds((int)transaction))
						{
							MenuManager.Current.profileBar.OverrideAndIncrementCurrencyOverTime(Currencies.Currency.Diamonds, startAmount, AppManager.Current.cutiesPlayerProfile.GetTotalDiamonds(), numberOfIcons, giftTypeSprite.transform.position, 0.5f, incrementTotalTime);
						}
						else
						{
							// If the currency could not be added, the freeze is lifted without
							// animating.
							MenuManager.Current.profileBar.StopOverrideProfileBar();
						}
						break;
					case Currencies.Currency.Coins:
						startAmount = AppManager.Current.cutiesPlayerProfile.GetTotalCoins();
						// Coins show one flying icon per 100: 250 coins gives 2 icons and 0.2
						// seconds of counting, while 5 diamonds gives 5 icons and 0.5 seconds.
						numberOfIcons = (int)transaction / 100;
						incrementTotalTime = numberOfIcons * 0.1f;
						MenuManager.Current.profileBar.OverideProfileBar(AppManager.Current.cutiesPlayerProfile.GetTotalCoins(), AppManager.Current.cutiesPlayerProfile.GetTotalLevel(), AppManager.Current.cutiesPlayerProfile.GetTotalDiamonds());
						if (AppManager.Current.cutiesPlayerProfile.TryToAddCoins((int)transaction))
						{
							MenuManager.Current.profileBar.OverrideAndIncrementCurrencyOverTime(Currencies.Currency.Coins, startAmount, AppManager.Current.cutiesPlayerProfile.GetTotalCoins(), numberOfIcons, giftTypeSprite.transform.position, 0.5f, incrementTotalTime);
						}
						else
						{
							MenuManager.Current.profileBar.StopOverrideProfileBar();
						}
						break;
					case Currencies.Currency.Energy:
						AppManager.Current.cutiesPlayerProfile.TryToAddBoughtEnergy((int)transaction);
						break;
					}
				}
			}, delegate
			{
				CutiesActivityView.Current.HideActivityView();
			});
		}
	}
}
