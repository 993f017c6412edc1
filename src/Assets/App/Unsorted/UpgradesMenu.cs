/*
 * Shows the saved player stats on the upgrades screen and offers buttons to return to the menu or
 * start a game. Update is empty, so the texts change only through the first fill in Start and
 * through OnPurchaseUpgrade after a purchase.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using System.Collections.Generic;

public class UpgradesMenu : MonoBehaviour {

	public Text playerGold;
	public Text playerResourcesMax;
	public Text playerResourcesRecharge;
	public Text playerResourcesStart;
	public Text playerArmySize;
	public Text playerCastleHealth;
	public Text playerKingHealth;

	IEnumerator Start ()
	{
		// Delays the first read of PlayerData until the end of the first frame, after the Start
		// methods of objects loaded with the scene have run.
		yield return new WaitForEndOfFrame ();
		UpdatePlayerData ();
	}

	void Update ()
	{
	}

	void UpdatePlayerData ()
	{
		if (playerGold)
			playerGold.text = "GOLD: " + PlayerData.Instance.gold;
		if (playerResourcesMax)
			playerResourcesMax.text = PlayerData.Instance.resources.ToString ("0") + " MAX";
		if (playerResourcesRecharge)
			playerResourcesRecharge.text = PlayerData.Instance.resourceRecharge.ToString ("0.#") + "/sec";
		// Shows starting resources against the maximum, so 10 of 50 reads "10/50".
		if (playerResourcesStart)
			playerResourcesStart.text = PlayerData.Instance.resourceStart.ToString ("0") + "/" + PlayerData.Instance.resources.ToString ("0");
		if (playerArmySize)
			playerArmySize.text = "ARMY: " + PlayerData.Instance.armySize;
		if (playerCastleHealth)
			playerCastleHealth.text = "CASTLE: " + PlayerData.Instance.castleHealth;
		if (playerKingHealth)
			playerKingHealth.text = "KING: " + PlayerData.Instance.kingHealth;
	}
	
	/// <summary>
	/// Rereads every stat from PlayerData, whichever upgrade was bought.
	/// </summary>
	public void OnPurchaseUpgrade (Upgrade upgrade)
	{
		UpdatePlayerData ();
	}

	public void OnClickQuit ()
	{
		Analytics.Instance.CustomEvent ("onClickMainMenu", new Dictionary<string, object> {{"sender", "UpgradesMenu"}});
		// The scene load completes after this frame, so the click sound below still plays.
		Application.LoadLevel ("MainMenu");
		MasterAudio.PlaySoundAndForget ("Click");
	}

	public void OnClickPlay ()
	{
		Analytics.Instance.CustomEvent ("onClickConquest", new Dictionary<string, object> {{"sender", "UpgradesMenu"}, {"kingNum", PlayerData.Instance.kingNumber}});
		Application.LoadLevel ("Game");
		MasterAudio.PlaySoundAndForget ("Click");
	}
}
