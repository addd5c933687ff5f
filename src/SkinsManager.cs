/*
 * Runs the skin shop screen. It lists the skins from SkinsConfig as cells, marks which ones are
 * bought and which one is selected, and lets a tap buy or select a skin. Money, bought ids and the
 * chosen skin paths are kept in User's saved preferences, and the bought ids are reloaded on each
 * enable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SkinsManager : MonoBehaviour {
	public Text moneyTitle;
	public GameObject collectionView;
	public Animation littleMoneyAnimation;
	public GameObject cellPrefab;

	List<Skin> skins = new List<Skin> ();
	List<int> boughtIds = new List<int> ();
	List<SkinCell> cells = new List<SkinCell>();

	private void Start () {
		this.loadBoughtIds ();
		this.loadSkins ();
		this.reloadCollection ();
		this.updateView ();
	}

	/// <summary>
	/// On the first enable Unity runs this before Start, so skins is still empty and the cells get
	/// built by Start.
	/// </summary>
	private void OnEnable() {
		this.loadBoughtIds ();
		this.updateView ();
		this.reloadCollection ();
	}

	public void backClick() {
		GameUtils.Utils.changeActiveSceneToSceneWithName ("Game", true, true);
	}

	void reloadCollection() {
		// Cells are rebuilt only when there are fewer of them than skins; cell i shows skin i.
		if (cells.Count < skins.Count) {
			createCells ();
		}

		for (int i = 0; i < skins.Count; i++) {
			bool isBought = boughtIds.Contains (skins [i].id);
			cells [i].updateSkin (skins [i], isBought, User.currentSkinPrefabPath == skins [i].pathPrefab);
		}
	}

	void createCells() {
		foreach (SkinCell o in cells) {
			Destroy(o.gameObject);
		}

		cells.Clear ();

		for (int i = 0; i < skins.Count; i++) {
			GameObject cellObject = GameObject.Instantiate (cellPrefab, collectionView.transform);
			SkinCell cell = cellObject.GetComponent<SkinCell> ();
			cell.selectCell = this.clickCell;
			cells.Add (cell);
		}
	}

	/// <summary>
	/// A tap on an unbought skin buys it if money covers the price: the price is deducted, the skin
	/// becomes current, and the ids are saved comma-joined, e.g. [1, 3] becomes "1,3". If money is
	/// short, the low-money animation plays. A tap on a bought skin only selects it.
	/// </summary>
	void clickCell(SkinCell cell) {
		int index = cells.IndexOf (cell);
		Skin skin = skins [index];
		bool isBought = boughtIds.Contains (skin.id);
	
		if (!isBought) {
			if (User.countMoney >= skin.price) {
				User.countMoney -= skin.price;
				User.currentSkinPrefabPath = skin.pathPrefab;
				User.currentSkinImagePath = skin.pathImage;
				boughtIds.Add (skin.id);
				User.skinsIdsBought = string.Join (",", boughtIds.Select(x => x.ToString()).ToArray());
				this.reloadCollection ();
				this.updateView ();
			} else {
				littleMoneyAnimation.Play ();
			}
		} else {
			User.currentSkinPrefabPath = skin.pathPrefab;
			User.currentSkinImagePath = skin.pathImage;
			this.reloadCollection ();
		}
	}

	void updateView() {
		float money = User.countMoney;
		moneyTitle.text = money.ToString("N0");
	}

	void loadBoughtIds() {
		string saveDataSkins = User.skinsIdsBought;
		// An empty saved string keeps the current list; User's default "1" yields [1].
		if (saveDataSkins == string.Empty) {
			return;
		}
		boughtIds = saveDataSkins.Split(new char[] { ',' }).Select(int.Parse).ToList();
	}

	void loadSkins() {
		this.skins = SkinsConfig.SharedConfig.skins;
	}

}
