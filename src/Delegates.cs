using UnityEngine;

public delegate void GameManagerDelegate(int time, int countSwipes, bool showVideoAd);
public delegate void GameFieldDelegate();
public delegate void TriggerDelegate(GameObject first, GameObject second);
public delegate void DirectionChanged();
public delegate void SkinCellDelegate(SkinCell cell);
public delegate void ChangeLanguageDelegate();
public delegate void ShopManagerDidPurchase();
