using Alvario.Modules.Core;
using Alvario.Modules.FormulaEvaluator;
using CraftClicker.Bonus;
using Xunit;

namespace CraftClicker.Tests
{
    [Collection("Game")]
    public class BootTests
    {
        [Fact]
        public void BootTakesBalancingFromResourcesAndLoadsLanguage()
        {
            // The file share is unreachable here, so the four balancing files come from Resources/Config.
            IFormulaEvaluatorModule evaluator = ModuleManager.GetModule<IFormulaEvaluatorModule>();
            Assert.NotNull(evaluator);
            Assert.True(evaluator.Evaluate("GetArcherDPSUpgradePrice(2)") > evaluator.Evaluate("GetArcherDPSUpgradePrice(1)"));

            Assert.True(SModifierContainer.Instance.IsInitialized);
            Assert.NotNull(SModifierContainer.Instance.Get("critBonus"));
            // Item schemas are read when the bonus item container initializes them.
            SItemSchemaContainer.Instance.Initialize();
            Assert.Equal(20, SItemSchemaContainer.Instance.Count);

            Assert.Equal(1 + evaluator.Evaluate("GetCrystalBonus(" + GameResources.CrystalsCommitted + ")"), DataCrystal.Instance.AbsoluteBonus, 5);
            Assert.Equal("Do you want to quit the game?", LanguageLoader.Instance.GetTranslation("popup_Quit"));
            Assert.Equal(GameController.States.Running, GameController.Instance.State);
        }
    }
}
