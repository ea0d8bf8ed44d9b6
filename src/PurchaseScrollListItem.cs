/*
 * Shows one row of a purchase list, set up either for an item bought with in-game currency or for
 * a real-money purchase. Each setup shows its own price and buy button, hides the other's, and
 * stores the item and owning PurchaseScreen. Both buy buttons call back into this component, and
 * the pressed handlers pass the stored item to the screen's matching buy method.
 */
using System;
using UnityEngine;

public class PurchaseScrollListItem : MonoBehaviour
{
	public SpriteText name;
	public SpriteText description;
	public SpriteText inGameCoinCost;
	public SpriteText moneyCost;
	public SpriteText saveLabel;
	public SpriteText moreSaveLabel;
	public PackedSprite saveBadge;
	public UIActionBtn inGameCoinBuyButton;
	public UIActionBtn moneyBuyButton;
	private PurchaseScreen _screen;
	public PackedSprite icon;
	public PackedSprite inGameCoinCostIcon;
	private IAP _iap;
	private InGameCoinItem _inGameCoinItem;

	private void hideInGameCoin(bool hide)
	{
		inGameCoinBuyButton.Hide(hide);
		inGameCoinCost.Hide(hide);
		inGameCoinCostIcon.Hide(hide);
	}

	private void hideMoney(bool hide)
	{
		moneyCost.Hide(hide);
		moneyBuyButton.Hide(hide);
	}

	public void ConfigurePurchaseScrollListItemWithInGameCoinItem(InGameCoinItem item, PurchaseScreen screen)
	{
		_inGameCoinItem = item;
		_screen = screen;
		hideInGameCoin(false);
		hideMoney(true);
		string costText = StringFormatter.GetThousandFormattedText(item.cost);
		inGameCoinCost.Text = costText;
		float iconSpacing = 0.015f;
		// Energy items are priced in diamonds; every other category is priced in coins.
		if (item.category != "energy")
		{
			inGameCoinCostIcon.PlayAnim(Currencies.GetCurrencyKeyFromType(Currencies.Currency.Coins));
		}
		else
		{
			inGameCoinCostIcon.PlayAnim(Currencies.GetCurrencyKeyFromType(Currencies.Currency.Diamonds));
		}
		// The currency icon is placed left of the cost label by the text's width plus a 0.015 gap,
		// so it stays next to cost strings of any length.
		inGameCoinCostIcon.transform.localPosition = VectorUtility.SetX(inGameCoinCostIcon.transform.localPosition, inGameCoinCost.transform.localPosition.x - iconSpacing - inGameCoinCost.GetWidth(costText));
		name.Text = item.name;
		description.Text = item.description;
		saveLabel.Hide(true);
		saveBadge.Hide(true);
		moreSaveLabel.Hide(true);
		// The icon uses the product's own animation if the sprite has one, else the category's. If
		// neither exists, the icon keeps whatever it showed before.
		if (icon.GetAnim(item.productIdentifier) != null)
		{
			icon.PlayAnim(item.productIdentifier);
		}
		else if (icon.GetAnim(item.category) != null)
		{
			icon.PlayAnim(item.category);
		}
		moneyBuyButton.scriptWithMethodToInvoke = this;
		inGameCoinBuyButton.scriptWithMethodToInvoke = this;
	}

	public void ConfigurePurchaseScrollListItemWithIAP(IAP iap, PurchaseScreen screen, double saveBonusPercentage)
	{
		_iap = iap;
		_screen = screen;
		hideInGameCoin(true);
		hideMoney(false);
		moneyCost.Text = iap.ServerData.formattedPrice;
		name.Text = iap.displayName;
		description.Text = iap.description;
		// The save badge and labels appear only for a positive bonus, with the percentage text on
		// saveLabel.
		if (saveBonusPercentage > 0.0)
		{
			saveLabel.Hide(false);
			saveBadge.Hide(false);
			moreSaveLabel.Hide(false);
			saveLabel.Text = StringFormatter.GetPercentage(saveBonusPercentage);
		}
		else
		{
			saveLabel.Hide(true);
			saveBadge.Hide(true);
			moreSaveLabel.Hide(true);
		}
		if (icon.GetAnim(iap.ProductIdentifier) != null)
		{
			icon.PlayAnim(iap.ProductIdentifier);
		}
		else if (iap.payload.ContainsKey("type") && iap.payload["type"].ToString().Equals("pass") && icon.GetAnim("energypass") != null)
		{
			icon.PlayAnim("energypass");
		}
		else if (icon.GetAnim(iap.category) != null)
		{
			icon.PlayAnim(iap.category);
		}
		moneyBuyButton.scriptWithMethodToInvoke = this;
		inGameCoinBuyButton.scriptWithMethodToInvoke = this;
	}

	private void InGameCoinBuyButtonPressed()
	{
		// The button does nothing unless this row was set up with an in-game item.
		if (_inGameCoinItem != null)
		{
			_screen.TryToBuyInGameCoinItem(_inGameCoinItem);
		}
	}

	private void MoneyBuyButtonPressed()
	{
		// The button does nothing unless this row was set up with a real-money purchase.
		if (_iap != null)
		{
			_screen.TryToBuyIAP(_iap);
		}
	}
}
