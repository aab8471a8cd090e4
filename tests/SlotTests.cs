/*
 * Tests for buying power-up slot levels with coins and for overvolt skill strings. They check
 * balances, levels, the slot limit, purchase events and the analytics lines captured in Output,
 * and that lacking coins leads from the modal to the purchase panel.
 */
using Xunit;

/// <summary>Power-up slots bought with coins, and overvolt skills.</summary>
public class SlotTests : Game
{
    [Fact]
    public void BuyingASlotLevelPaysAndWithoutCoinsTheModalLeadsToThePurchasePanel()
    {
        int purchases = 0;
        SlotManager.onPurchase += () => purchases++;
        User.addUserMoney(15000);
        SlotManager.buyNextLevel();
        SlotManager.buyNextLevel();
        // Of 15000 coins, 10000 buys level 1 and leaves 5000, too few for the next level, so one
        // purchase fires and the limit becomes 10.
        Assert.Equal((5000, 1, 10, 1), (User.getUserMoney(), User.getSlotLevel(), SlotManager.getSlotLimit(), purchases));
        Assert.Contains("FlurryAgent.logEvent(firstRun_powerupSlotLevelBought, {level=10, money=10000, ", Output.ToString());
        Assert.Equal("shop.buy.noCredits", ModalPanel.Instance.Text);
        Assert.True(ModalPanel.Instance.IsShown);
        // Confirming the no-credits modal is what opens the purchase panel and logs the ask-to-buy
        // and page-view events.
        ModalPanel.Instance.ClickOk();
        Assert.True(PurchasePanel.Instance.IsShown);
        Assert.Contains("FlurryAgent.logEvent(firstRun_askToBuy, {why=lowCredits, ", Output.ToString());
        Assert.Contains("FlurryAgent.logEvent(firstRun_purchasePageView, {askedToBuy=True, ", Output.ToString());
    }

    [Theory]
    [InlineData(10000, 0, 1)]
    [InlineData(9999, 9999, 0)]
    public void ExactlyTheCostIsEnoughToBuy(int coins, int left, int level)
    {
        User.addUserMoney(coins);
        SlotManager.buyNextLevel();
        Assert.Equal((left, level), (User.getUserMoney(), User.getSlotLevel()));
        Assert.Equal(level == 0, ModalPanel.Instance.IsShown);
    }

    [Fact]
    public void TheUnlimitedLevelIsTheTopAndAFurtherPurchaseKeepsIt()
    {
        User.addUserMoney(50000);
        SlotManager.buyNextLevel();
        SlotManager.buyNextLevel();
        Assert.True(SlotManager.isSlotUnlimited());
        // 50000 minus 10000 and 20000 leaves 20000, and a third purchase at the top level changes
        // neither level nor coins.
        Assert.Equal(2, SlotManager.nextLevel());
        SlotManager.buyNextLevel();
        Assert.Equal((2, 20000), (User.getSlotLevel(), User.getUserMoney()));
    }

    [Fact]
    public void CancellingTheModalClearsItsOk()
    {
        SlotManager.buyNextLevel();
        // With no coins the modal appears, and cancelling it means the later OK opens nothing.
        ModalPanel.Instance.ClickCancel();
        ModalPanel.Instance.ClickOk();
        Assert.False(PurchasePanel.Instance.IsShown);
        Assert.DoesNotContain("askToBuy", Output.ToString());
    }

    [Fact]
    public void OvervoltSkillsReadUnlockAndFill()
    {
        OvervoltCar car = new OvervoltCar();
        // Two of the three characters are '1', giving 2/3, and setting SPEED fills the middle one.
        car.FillOvervoltFromString("101");
        Assert.Equal(2f / 3f, car.FillingOfOvervolt(), 4);
        car.SetOvervoltSkill(OvervoltCar.SkillType.SPEED);
        Assert.Equal(("111", 1f), (car.GetOvervoltStringFormat(), car.FillingOfOvervolt()));
    }
}
