using System;
using System.Collections.Generic;
using System.Linq;
using DataScripts;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    /// <summary>
    /// One store tab: the type of its items, its tab button and the container of its items.
    /// </summary>
    [Serializable]
    public class ItemTypeData
    {
        public StoreItemType type;
        public Button tab;
        public GameObject itemContainer;

        public List<StoreItemScript> Items { get; private set; }

        public int DefaultItemId { get; private set; }

        public void Initialize(int index)
        {
            Items = itemContainer.GetComponentsInChildren<StoreItemScript>(true).ToList();
            DefaultItemId = Items.Find(item => item.defaultItem).itemId;
            tab.onClick.AddListener(() => StoreManager.Instance.SelectTab(index));
        }
    }
}
