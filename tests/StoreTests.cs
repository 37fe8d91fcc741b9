/*
 * Drives the store through its UI by passing tap commands to Run, whose "show" command returns a
 * text dump that the tests search. Each test sets GoldCount first, so prices decide which
 * purchases succeed. Restart reloads the game to check that choices persist.
 */
using DataScripts;
using GameUI;
using UnityEngine;
using Xunit;

public class StoreTests : GameTest
{
    /// <summary>
    /// Returns the live item data, so a test can read its textures or change its fields before the
    /// store uses them.
    /// </summary>
    private static StoreItemScript Item(StoreItemType type, int id) => StoreManager.Instance.GetItemWithData(type, id);

    [Fact]
    public void BuyingTakesTheGoldAndWearsTheItemButTooLittleGoldBuysNothing()
    {
        // 120 is between the prices of shirt 1 (50) and shirt 2 (200), so only shirt 1 can be
        // bought.
        GameManager.Instance.GoldCount = 120;
        var store = Run("tap openStoreButton", "tap shirtItem2", "show");
        Assert.Contains("shirtItem2 (tap, locked)\n  PriceText: 200", store);
        Assert.Contains("buyButton (button, can't be pressed)\n  buyButtonPriceText: 200", store);
        Assert.Equal(Item(StoreItemType.Shirt, 2).shirtTexture, StoreManager.Instance.storeModel.material.mainTexture);

        Run("tap buyButton");

        Assert.Equal(120, GameManager.Instance.GoldCount);
        Assert.False(StoreManager.IsItemPurchased(Item(StoreItemType.Shirt, 2)));

        var bought = Run("tap shirtItem1", "tap buyButton", "show");

        Assert.Equal(70, GameManager.Instance.GoldCount);
        Assert.Contains("shirtItem1 (tap)\n  UseText: 装备中", bought);
        Assert.Equal(Item(StoreItemType.Shirt, 1).shirtTexture, PlayerController.Instance.playerData.skinTexture);
    }

    [Fact]
    public void WhatIsWornReachesThePlayerAndTheBonusCharactersAlsoAfterARestart()
    {
        GameManager.Instance.GoldCount = 1000;
        Run("tap openStoreButton", "tap shirtItem1", "tap buyButton", "tap shirtItem0", "tap characterTab",
            "tap characterItem2", "tap buyButton", "tap danceTab", "tap danceItem1", "tap buyButton");

        Restart();

        var player = PlayerController.Instance;
        Assert.Equal(2, player.SelectedCharacter.characterId);
        Assert.Equal(1, player.playerData.finishAnimationId);
        Assert.Equal("shirtItem0", player.playerData.skinTexture.name);
        Assert.Equal("shirtItem0",
            GamePlayManager.Instance.bonusLevelCharactersController.allActors[0].playerData.skinTexture.name);
        Assert.True(StoreManager.IsItemPurchased(Item(StoreItemType.Shirt, 1)));
        // Shirt 1 costs 50, character 2 costs 500 and dance 1 costs 100. Tapping shirt 0 only
        // changes what is worn and costs nothing.
        Assert.Equal(1000 - 50 - 500 - 100, GameManager.Instance.GoldCount);
    }

    [Fact]
    public void ACharacterItemDressesThePlayerAndTheModelInItsPrefabNotItsItemId()
    {
        // Item 1 now points at prefab 2, so both checks expect 2, not the item id.
        Item(StoreItemType.Character, 1).characterPrefabId = 2;
        GameManager.Instance.GoldCount = 1000;
        Run("tap openStoreButton", "tap characterTab", "tap characterItem1", "tap buyButton", "tap shirtTab");

        Assert.Equal(2, PlayerController.Instance.SelectedCharacter.characterId);
        Assert.Equal(2, StoreManager.Instance.storeModel.character.SelectedCharacter.characterId);
    }

    [Fact]
    public void ADestroyedStoreNoLongerFollowsTheGold()
    {
        var store = StoreManager.Instance;
        Run("tap openStoreButton", "tap shirtItem1");
        Object.Destroy(store.gameObject);
        // Unity destroys objects at the end of a frame, so a step is needed first.
        Engine.Step();

        GameManager.Instance.GoldCount = 1000;

        // 1000 gold would pay for shirt 1, so a still-disabled button shows the gold change was
        // ignored.
        Assert.False(store.buyButton.interactable);
    }
}
