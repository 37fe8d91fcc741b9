/*
 * A single store entry's UI, showing whether the item is owned, affordable or equipped by asking
 * StoreManager's static lookups. UpdateUi sets the label text, the price panel and both lock
 * indicators. ItemSelected changes only the label and the highlight sprite. Clicks go to
 * StoreManager.Instance.OnItemClicked, which decides whether to equip, preview or offer a
 * purchase.
 */
using DataScripts;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameUI
{
        public class StoreItemScript : MonoBehaviour, IPointerClickHandler
        {
                public int itemId;
                public StoreItemType itemType;
                public int price; // price = 0 is assuming the item is free 
                public Image background;
                public Image itemTexture;
                public Sprite selectedItemSprite;
                public Sprite unselectedItemSprite;
                public TextMeshProUGUI useText;
                public GameObject pricePanel;
                public TextMeshProUGUI priceText;
                public GameObject lockedPanel;
                public GameObject lockIcon;
                
                /// <summary>
                /// When true, IsItemPurchased counts this item as owned whatever its price, so it
                /// never shows a price or lock.
                /// </summary>
                public bool defaultItem;
                [HideInInspector] public Texture shirtTexture;
                [HideInInspector] public int animationClipId;
                [HideInInspector] public int characterPrefabId;
                
                public Color shirtColor;

                public void UpdateUi()
                {
                        // An item counts as unlockable when it is already owned or the current
                        // gold covers its price. For example, price 100 and gold 150 on an unowned
                        // item shows the price and locked panels but hides the lock icon.
                        var unlocked = StoreManager.IsItemPurchased(this);
                        var canUnlock = GameManager.Instance.GoldCount >= price || unlocked;

                        var itemInUse = StoreManager.ItemIdInUse(itemType);

                        var useText = "使用";
                        var usingText = "装备中";
                        
                        // A use text left unassigned is looked up once by child name and cached.
                        // If the child is missing, Find returns null and GetComponent throws.
                        if (this.useText == null)
                        {
                                this.useText = transform.Find("UseText").GetComponent<TextMeshProUGUI>();
                        }
                        
                        if (priceText == null)
                        {
                                priceText = transform.Find("PricePanel/PriceText").GetComponent<TextMeshProUGUI>();
                        }

                        // The equipped label is chosen by comparing the saved in-use id for this
                        // item's type with itemId.
                        this.useText.text = itemInUse == itemId ? usingText : useText;
                        priceText.text = price.ToString();

                        // Only owned items show the use label. Unowned items show the price and
                        // locked panels instead.
                        this.useText.gameObject.SetActive(unlocked);
                        pricePanel.SetActive(!unlocked);
                        lockedPanel.SetActive(!unlocked);
                        lockIcon.SetActive(!canUnlock);
                        
                        
                }

                /// <summary>
                /// This repeats the label logic of UpdateUi but leaves the price and lock panels
                /// alone. value only decides which background sprite is shown.
                /// </summary>
                public void ItemSelected(bool value)
                {
                        var useText = "使用";
                        var usingText = "装备中";

                        if (this.useText == null)
                        {
                                this.useText = transform.Find("UseText").GetComponent<TextMeshProUGUI>();
                        }
                        this.useText.text = StoreManager.ItemIdInUse(itemType) == itemId ? usingText : useText;
                        this.useText.gameObject.SetActive(StoreManager.IsItemPurchased(this));
                        background.sprite = value ? selectedItemSprite : unselectedItemSprite;
                }

                /// <summary>
                /// Only the price panel is hidden here. The locked panel and lock icon keep their
                /// state until UpdateUi runs.
                /// </summary>
                public void ItemPurchased()
                {
                        pricePanel.SetActive(false);
                }

                /// <summary>
                /// Routing goes through the singleton, so StoreManager.Instance must exist when the
                /// item is clicked.
                /// </summary>
                public void OnPointerClick(PointerEventData eventData)
                {
                        StoreManager.Instance.OnItemClicked(this);
                }
                
        }
}
