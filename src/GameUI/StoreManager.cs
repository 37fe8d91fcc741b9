/*
 * Runs the store screen as a singleton, with one tab per ItemTypeData entry. InitializeStore sets
 * up each type, opens tab 0 and wires the buy button and gold-change refresh. Selecting a tab
 * clicks the equipped item, and OnItemClicked equips owned items through UseItem. SelectItem then
 * previews the item on storeModel, highlights it and records it as _selectedStoreItem. UpdateUi
 * and UpdateBuyButton read that field. Ownership and the equipped id are stored per type in
 * PlayerPrefs, and the static helpers read them through Instance.
 */
using System;
using System.Collections.Generic;
using DataScripts;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace GameUI
{
        public class StoreManager : MonoBehaviour
        {
                public List<ItemTypeData> typeDatas;
                public Color selectedTabColor, unselectedTabColor;
                public Vector2 selectedTabSize, unselectedTabSize;
                public StoreModelScript storeModel;
                public Button buyButton;
                public TextMeshProUGUI buyButtonPriceText;
                public Button coinRewardButton;
                public static StoreManager Instance { get; private set; }
                /// <summary>
                /// Set only by SelectItem. UpdateUi, UpdateBuyButton and the buy listener
                /// dereference it, so they need a selection made first.
                /// </summary>
                private StoreItemScript _selectedStoreItem;

                private CanvasGroup _canvasGroup;

                private void Awake()
                {
                        // A second instance destroys its whole GameObject and returns before
                        // taking over Instance or the CanvasGroup.
                        if (Instance)
                        {
                                Destroy(gameObject);
                                return;
                        }

                        Instance = this;
                        _canvasGroup = GetComponent<CanvasGroup>();
                }

                private void OnDestroy()
                {
                        if (Instance == this) Instance = null;
                        // The unsubscribe is harmless when InitializeStore never subscribed, so
                        // duplicates destroyed in Awake can run it too.
                        GameManager.GoldCountChanged -= OnGoldCountChanged;
                }

                private void OnEnable()
                {
                }

                private void OnDisable()
                {
                }

                /// <summary>
                /// Call once: each call adds another buy-button listener and another gold handler
                /// that stays until the store is destroyed. Types are initialized before SelectTab because SelectTab
                /// reads their Items and DefaultItemId.
                /// </summary>
                public void InitializeStore()
                {
                        for (var i = 0; i < typeDatas.Count; i++)
                        {
                                typeDatas[i].Initialize(i);
                        }
                        
                        SelectTab(0);

                        buyButton.onClick.AddListener(() =>
                        {
                                // Gold is rechecked at click time, so PurchaseItem is reached only
                                // when the selected item's price is covered.
                                if (GameManager.Instance.GoldCount >= _selectedStoreItem.price)
                                {
                                        PurchaseItem(_selectedStoreItem);
                                }
                               
                        });

                        coinRewardButton.onClick.AddListener(() =>
                        {
                        });
                        
                        
                        //Updating Ui
                        GameManager.GoldCountChanged += OnGoldCountChanged;
                }

                private void OnGoldCountChanged(int gold)
                {
                        UpdateUi();
                }

                

                /// <summary>
                /// The screen is hidden through the CanvasGroup rather than by deactivating the
                /// GameObject, so this component and its gold subscription stay live while
                /// invisible.
                /// </summary>
                public void Show(bool show)
                {
                        _canvasGroup.alpha = show ? 1.0f : 0.0f;
                        _canvasGroup.interactable = show;
                        _canvasGroup.blocksRaycasts = show;
                        
                        if (storeModel)
                        {
                                 coinRewardButton.gameObject.SetActive(true);
                                storeModel.gameObject.SetActive(show);
                        }

                        
                }

                /// <summary>
                /// The preview model is first reset to the equipped character and shirt, with any
                /// dance stopped. Then the tabs are restyled.
                /// </summary>
                public void SelectTab(int tabIndex)
                {
                        //Setting model
                        storeModel.SetActiveCharacter(CharacterInUse());
                        // The saved or default shirt id must match a shirt item. Otherwise
                        // GetItemWithData returns null and reading shirtTexture throws.
                        var shirt = GetItemWithData(StoreItemType.Shirt, ItemIdInUse(StoreItemType.Shirt)).shirtTexture;
                        storeModel.SetCharacterTexture(shirt);

                        storeModel.StopAnimation();
                        
                        //Updating tabs
                        for (var i = 0; i < typeDatas.Count; i++)
                        {
                                var tab = typeDatas[i].tab;
                                var tabContainer = typeDatas[i].itemContainer;

                                var selected = i == tabIndex;

                                if (selected)
                                {
                                        // In the opened tab, the equipped item is clicked before
                                        // its UI is refreshed. This equips it again and makes it
                                        // the current selection.
                                        foreach (var itemScript in typeDatas[i].Items)
                                        {
                                                if (ItemIdInUse(typeDatas[i].type) == itemScript.itemId)
                                                        OnItemClicked(itemScript);
                                                
                                                itemScript.UpdateUi();
                                        }
                                }

                                
                                tab.GetComponent<Image>().color = selected ? selectedTabColor : unselectedTabColor;
                                tab.GetComponent<RectTransform>().sizeDelta = selected ? selectedTabSize : unselectedTabSize;
                                tabContainer.SetActive(selected);
                                
                                //bring to top
                                var rectTransform = tabContainer.transform.GetChild(0).GetComponent<RectTransform>();
                                var y = rectTransform.offsetMax.y;
                                rectTransform.offsetMax = Vector2.zero;
                                rectTransform.offsetMin += Vector2.down * y;
                                
                                

                        }
                }

                /// <summary>
                /// Owned items are equipped immediately, while unowned ones are only previewed. The
                /// buy button shows only for unowned items.
                /// </summary>
                public void OnItemClicked(StoreItemScript storeItem)
                {
                        var itemPurchased = IsItemPurchased(storeItem);
                        if (itemPurchased)
                        {
                               UseItem(storeItem); 
                        }
                        
                        buyButton.gameObject.SetActive(!itemPurchased);
                        
                        SelectItem(storeItem);

                }

                /// <summary>
                /// Shirts go to both the player and the bonus-level characters, and characters go
                /// only to the player. Animations change nothing live, but their id is still saved
                /// as in use.
                /// </summary>
                private static void UseItem(StoreItemScript storeItem)
                {
                        switch (storeItem.itemType)
                        {
                                case StoreItemType.Shirt:
                                        PlayerController.Instance.SetCharacterTexture(storeItem.shirtTexture);
                                        GamePlayManager.Instance.bonusLevelCharactersController.SetCharacterTexture(storeItem.shirtTexture);
                                        break;
                                case StoreItemType.Animation:
                                        break;
                                case StoreItemType.Character:
                                        PlayerController.Instance.SetCharacterType(storeItem.characterPrefabId);
                                        break;
                        }
                        
                        PlayerPrefs.SetInt(PlayerPrefKeys.StoreItemInUse(storeItem.itemType), storeItem.itemId);

                }

                /// <summary>
                /// Like the two lookups below, this resolves the saved id to its item and reads one
                /// field. An id with no matching item gives a null item and throws.
                /// </summary>
                public Texture ShirtInUse()
                {
                        return GetItemWithData(StoreItemType.Shirt, ItemIdInUse(StoreItemType.Shirt)).shirtTexture;
                }
                
                public int AnimationInUse()
                {
                        return GetItemWithData(StoreItemType.Animation, ItemIdInUse(StoreItemType.Animation)).animationClipId;
                }
                
                public int CharacterInUse()
                {
                        return GetItemWithData(StoreItemType.Character, ItemIdInUse(StoreItemType.Character)).characterPrefabId;
                }

                /// <summary>
                /// The saved id wins. When no key is stored, the type's DefaultItemId is returned
                /// instead.
                /// </summary>
                public static int ItemIdInUse(StoreItemType itemType)
                {
                        var typeData = Instance.typeDatas.Find(itemTypeData => itemTypeData.type == itemType);
                        var defaultId = typeData.DefaultItemId;
                        
                        return PlayerPrefs.GetInt(PlayerPrefKeys.StoreItemInUse(itemType), defaultId);
                }

                private void SelectItem(StoreItemScript storeItemScript)
                {
                        switch (storeItemScript.itemType)
                        {
                                case StoreItemType.Shirt:
                                        storeModel.SetCharacterTexture(storeItemScript.shirtTexture);
                                        break;
                                case StoreItemType.Animation:
                                        storeModel.PlayAnimation(storeItemScript.animationClipId);
                                        break;
                                case StoreItemType.Character:
                                        storeModel.SetActiveCharacter(storeItemScript.characterPrefabId);
                                        break;
                                default:
                                        // Any StoreItemType value outside the three handled cases
                                        // fails here, before the highlight or selection changes.
                                        throw new ArgumentOutOfRangeException();
                        }

                        var items = typeDatas.Find(data => data.type == storeItemScript.itemType).Items;
                        // Items are matched by itemId, so every item in the type that shares the
                        // chosen id is highlighted.
                        foreach (var itemScript in items)
                        {
                                itemScript.ItemSelected(itemScript.itemId == storeItemScript.itemId);
                        }

                        _selectedStoreItem = storeItemScript;
                        UpdateBuyButton();
                }

                public StoreItemScript GetItemWithData(StoreItemType itemType, int itemId)
                {
                        // This returns the first match, or null when the type's list has no item
                        // with that id.
                        return typeDatas.Find(typeData => typeData.type == itemType).Items.Find(itemScript => itemScript.itemId == itemId);
                        
                }

                /// <summary>
                /// The shirt whose shirtTexture is the same Texture instance is returned. Null
                /// means no shirt uses it.
                /// </summary>
                public StoreItemScript GetItemDataFromTexture(Texture texture)
                {
                        return typeDatas.Find(typeData => typeData.type == StoreItemType.Shirt).Items
                                .Find(itemScript => itemScript.shirtTexture == texture);
                }
                
                public static bool IsItemPurchased(StoreItemScript itemScript)
                {
                        // Free and default items count as owned without any PlayerPrefs entry.
                        if (itemScript.price == 0 || itemScript.defaultItem) return true;
                
                        // Ids are stored as underscore-wrapped tokens, so a lookup for id 1
                        // searches "_1_" and does not match within "_3__12_". A missing key reads
                        // as an empty string, so nothing is owned.
                        return PlayerPrefs.GetString(PlayerPrefKeys.PurchasedStoreItems(itemScript.itemType)).Contains($"_{itemScript.itemId}_");
                }

                /// <summary>
                /// Gold is not checked here; the buy-button listener does that. Buying an owned
                /// item again appends another token, and Contains still matches.
                /// </summary>
                public void PurchaseItem(StoreItemScript storeItem)
                {
                        GameManager.Instance.GoldCount -= storeItem.price;
                        var playerPrefsString = PlayerPrefs.GetString(PlayerPrefKeys.PurchasedStoreItems(storeItem.itemType));
                        playerPrefsString += $"_{storeItem.itemId}_";
                        PlayerPrefs.SetString(PlayerPrefKeys.PurchasedStoreItems(storeItem.itemType), playerPrefsString);
                        
                        buyButton.gameObject.SetActive(false);
                        
                        UseItem(storeItem);


                        // Equipping happens before the refresh, so the item labels already show
                        // this item as in use.
                        UpdateUi();
                }

                /// <summary>
                /// Only the selected item's type is refreshed, because the other tabs refresh when
                /// SelectTab opens them.
                /// </summary>
                private void UpdateUi()
                {
                        var items = typeDatas.Find(data => data.type == _selectedStoreItem.itemType).Items;
                        foreach (var itemScript in items)
                        {
                              itemScript.UpdateUi();
                        }
                        
                        UpdateBuyButton();
                }


                /// <summary>
                /// The button is enabled when the price is at most the current gold. For example,
                /// price 200 and gold 150 disables it.
                /// </summary>
                private void UpdateBuyButton()
                {
                        var price = _selectedStoreItem.price;
                        buyButtonPriceText.text = price.ToString();
                        buyButton.interactable = price <= GameManager.Instance.GoldCount;
                }

                private void AdManager_OnRewardedReady()
                {
                        coinRewardButton.gameObject.SetActive(true);
                }
        }
}
