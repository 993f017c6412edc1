/*
 * Base for bought upgrades whose level persists in PlayerData.upgradeLevels under the GameObject's
 * name. Start restores that level, and Update keeps the button and price colour in step with the
 * player's gold. Purchase deducts the price, lets the subclass change PlayerData, raises the
 * level, saves, and sends an analytics event. A level of -1 marks a one-time upgrade: its price
 * stays goldBase, its level never rises, and once bought CanPurchase returns false.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public abstract class Upgrade : MonoBehaviour
{
	/// <summary>
	/// The price is goldBase times the integer part of level times interestRate. For goldBase 10,
	/// level 3 and interestRate 1.5, that is 10 times 4, which gives 40.
	/// </summary>
	[JsonIgnore]
	public int Gold { get { return level == -1 ? goldBase : goldBase*((int)(level*interestRate)); } }

	public int level = 1;
	[JsonIgnore]
	public int goldBase = 10;
	[JsonIgnore]
	public float interestRate = 1;
	[JsonIgnore]
	public float amount = 10;

	[JsonIgnore]
	public UnityEngine.UI.Button button;
	[JsonIgnore]
	public UnityEngine.UI.Text price;

	private bool purchased = false;

	// Use this for initialization
	void Start()
	{
		if (PlayerData.Instance.upgradeLevels.ContainsKey(name))
		{
			level = PlayerData.Instance.upgradeLevels[name];
			purchased = true;
		}

		if (price)
		{
			if (purchased && level == -1)
				price.text = "-";
			else
				price.text = Gold.ToString("0");
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (button)
			button.interactable = CanPurchase();

		if (price)
			price.color = (PlayerData.Instance.gold >= Gold) ? Color.yellow : Color.red;
	}

	protected abstract void OnPurchase();

	public void Purchase()
	{
		if (PlayerData.Instance.gold >= Gold)
		{
			// The cost is captured before the level rises, so the analytics event records the
			// price actually paid.
			int cost = Gold;
			PlayerData.Instance.gold -= Gold;
			MasterAudio.PlaySoundAndForget("Coins Use");

			OnPurchase();

			if (level != -1)
				level++;
			purchased = true;

			PlayerData.Instance.upgradeLevels[name] = level;
			PlayerData.Instance.Save();

			Analytics.Instance.CustomEvent("onPurchaseUpgrade",  new Dictionary<string, object>() { { "upgrade", name }, { "level", level }, {"cost",cost}, { "gold", PlayerData.Instance.gold }});

			if (this.price)
			{
				if (level == -1)
					this.price.text = "-";
				else
					this.price.text = Gold.ToString("0");
			}
		}
	}

	public virtual bool CanPurchase()
	{
		if (level == -1 && purchased)
			return false;
		return PlayerData.Instance.gold >= Gold;
	}
}

public class UpgradeCastle : Upgrade
{
	protected override void OnPurchase()
	{
		PlayerData.Instance.castleHealth += (int)amount;
	}
}

public class UpgradeArmySize : Upgrade
{
	protected override void OnPurchase()
	{
		PlayerData.Instance.armySize += (int)amount;
	}
}

public class UpgradeResourceCapacity : Upgrade
{
	protected override void OnPurchase()
	{
		PlayerData.Instance.resources += amount;
	}
}

public class UpgradeResourceSpeed : Upgrade
{
	protected override void OnPurchase()
	{
		PlayerData.Instance.resourceRecharge += amount;
	}
}

public class UpgradeResourceStart : Upgrade
{
	public bool clampToResourceMax;

	protected override void OnPurchase()
	{
		PlayerData.Instance.resourceStart += amount;

		// With clampToResourceMax set, the starting resources never exceed capacity, and
		// CanPurchase refuses once they reach it.
		if (clampToResourceMax && PlayerData.Instance.resourceStart > PlayerData.Instance.resources)
			PlayerData.Instance.resourceStart = PlayerData.Instance.resources;
	}

	public override bool CanPurchase()
	{
		if (clampToResourceMax && PlayerData.Instance.resourceStart >= PlayerData.Instance.resources)
			return false;

		return base.CanPurchase();
	}
}

public class UpgradeKingHealth : Upgrade
{
	protected override void OnPurchase()
	{
		PlayerData.Instance.kingHealth += amount;
	}
}

public class UpgradeSpell : Upgrade
{
	public Spell spell;

	protected override void OnPurchase()
	{
		PlayerData.Instance.spells.Add(spell.name);
	}
}
