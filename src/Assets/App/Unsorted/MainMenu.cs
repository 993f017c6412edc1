/*
 * Runs the main menu. Start hides the upgrades and feedback panels and fills the king name field
 * from PlayerData, and Update shows a dot while any Upgrade in the scene can be bought. The
 * buttons load the game or upgrades scene and send an analytics event.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DarkTonic.MasterAudio;
using System.Collections.Generic;

public class MainMenu : MonoBehaviour {

	public InputField kingInput;

	public GameObject upgradesPanel;
	public GameObject feedbackPanel;
	public GameObject upgradesDot;

	void Start ()
	{
		if (upgradesPanel)
			upgradesPanel.SetActive (false);
		if (feedbackPanel)
			feedbackPanel.SetActive (false);
		if (kingInput)
			kingInput.text = PlayerData.Instance.kingName;
	}

	void Update ()
	{
		if (upgradesDot)
		{
			// Searches the scene every frame, so the dot stays on while at least one upgrade
			// returns true from CanPurchase.
			Upgrade[] upgrades = FindObjectsOfType<Upgrade> ();
			Upgrade purchasable = Array.Find (upgrades, u => u.CanPurchase ());
			upgradesDot.SetActive (purchasable != null);
		}
	}

	public void OnClickPlay () 
	{
		Application.LoadLevel ("Game");
		Analytics.Instance.CustomEvent ("onClickConquest", new Dictionary<string, object> {{"sender", "MainMenu"}, {"kingNum", PlayerData.Instance.kingNumber}});
	}

	public void OnClickUpgrades ()
	{
		Application.LoadLevel ("Upgrades");
		Analytics.Instance.CustomEvent ("onClickUpgrades", new Dictionary<string, object> {{"sender", "MainMenu"}});
	}

	public void OnClickFeedback ()
	{
		if (feedbackPanel)
			feedbackPanel.SetActive (!feedbackPanel.activeSelf);
	}

	public void OnEditKingName ()
	{
		// Writes the field's text into PlayerData and saves it on each edit, then reports the name
		// to analytics.
		PlayerData.Instance.kingName = kingInput.text;
		PlayerData.Instance.Save ();
		Analytics.Instance.CustomEvent ("onNameKing", new Dictionary<string, object> {{"name", PlayerData.Instance.kingName}});
	}
}
