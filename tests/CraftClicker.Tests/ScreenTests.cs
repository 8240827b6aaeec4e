/*
 * Tests the scene's screens, menu, notifications, building button, easing curves, question popup
 * and premium shop. Each test builds its scene objects through Game.Root with a setup callback,
 * then drives the controllers' shared Instance objects and asserts on their state. Because those
 * instances are shared, the tests sit in one collection so that none of them runs alongside
 * another test of that collection.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace CraftClicker.Tests
{
    /// <summary>
    /// xUnit runs the tests of the "Game" collection one after another, never in parallel.
    /// </summary>
    [Collection("Game")]
    public class ScreenTests
    {
        /// <summary>A screen of the scene with nothing of its own to set up.</summary>
        class PlainScreen : UIScreen
        {
            /// <summary>
            /// Left empty, so only the base class's initialization runs for these screens.
            /// </summary>
            protected override void InitializeCustom()
            {
            }
        }

        [Fact]
        public void ATapOnABuildingOpensItsScreenAndTheRatingIsAskedOnce()
        {
            Game.Village();
            // the scene's menu with its buttons, and one screen for each member, None the rating request
            Game.Root<UIMenu>(m =>
            {
                m.FightButton = new GameObject("btn_Fight");
                new GameObject("panel_Main").AddComponent<Animator>().transform.SetParent(m.transform);
                foreach (string button in new[] { "btn_MenuClosed", "btn_MenuOpened", "btn_Shop", "btn_Help", "btn_Settings" })
                    new GameObject(button).AddComponent<Button>().transform.SetParent(m.transform);
            });
            foreach (Screens member in Enum.GetValues(typeof(Screens)))
            {
                if (member == Screens.None)
                    Game.Root<UIScreenRating>(s => { s.Identifier = member; s.HasStatusbar = false; });
                else
                    Game.Root<PlainScreen>(s => { s.Identifier = member; s.HasStatusbar = false; });
            }
            // Initialize is called only after every Screens member has a screen, and the test
            // checks that it succeeded before going on.
            ScreenController.Instance.Initialize();
            Assert.True(ScreenController.Instance.IsInitialized);

            Building academy = SBuildingsContainer.Instance.GetBuilding(BuildingTypes.ArchersAcademy);
            academy.AttachedScreen = Screens.ArchersAcademy;
            // The unlock is bought only if it isn't already, so the test still works when the
            // academy was unlocked earlier. Its prices are added to the resources first so that
            // Buy can pay them.
            if (!academy.Unlock.HasBeenBought)
            {
                foreach (PriceInformation price in academy.Unlock.Prices)
                    GameResources.Add(price.Price, price.Currency, false);
                academy.Unlock.Buy();
            }
            // The click goes through the AttachedScreen set above, so both the current screen and
            // that screen's active flag must show ArchersAcademy.
            academy.PerformClick();
            Assert.Equal(Screens.ArchersAcademy, MenuController.Instance.CurrentScreen);
            Assert.True(ScreenController.Instance.Get(Screens.ArchersAcademy).IsActive);

            MenuController.Instance.CloseScreen(Screens.ArchersAcademy);
            // The first opening of None shows the rating request and stores "True" under
            // RatingShown.
            MenuController.Instance.OpenScreen(Screens.None);
            Assert.True(UIScreenRating.Instance.IsActive);
            Assert.True(UIScreenRating.Instance.gameObject.activeSelf);
            Assert.Equal("True", PlayerPrefs.GetString("RatingShown"));

            // back from the request (UIScreen.Exit), and on the way to the city again
            MenuController.Instance.CloseScreen(Screens.None);
            // RatingShown is already set now, so this opening leaves the rating inactive and None
            // stays the current screen. This is how the test checks that the rating is asked only
            // once.
            MenuController.Instance.OpenScreen(Screens.None);
            Assert.False(UIScreenRating.Instance.IsActive);
            Assert.Equal(Screens.None, MenuController.Instance.CurrentScreen);
        }

        [Fact]
        public void NotificationsAddedAgainAfterClearingAreInitialized()
        {
            NotificationController notifications = NotificationController.Instance;
            UINotification last = null;
            // The second round adds fresh notifications after ClearNotificationEntries, which
            // checks that clearing doesn't stop Initialize from setting up new entries.
            for (int round = 0; round < 2; round++)
            {
                notifications.ClearNotificationEntries();
                foreach (Notifications member in Enum.GetValues(typeof(Notifications)))
                    last = Game.Root<UINotification>(n => { n.Identifier = member; new GameObject("panel").transform.SetParent(n.transform); });
                notifications.Initialize();
                Assert.True(last.IsInitialized);
            }
            // Cleared again so that later tests in the collection don't find these entries.
            notifications.ClearNotificationEntries();
        }

        [Fact]
        public void ADisabledBuildingButtonIgnoresPressAndHold()
        {
            BuildingButton button = Game.Root<BuildingButton>(b => b.interactable = false);
            int fired = 0;
            button.onPress.AddListener(() => fired++);
            button.onLongClick.AddListener(() => fired++);
            // A left press is sent while the button isn't interactable. The 60 frames that follow
            // give a long click time to fire, yet neither listener may count.
            button.OnPointerDown(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });
            Engine.RunFrames(60);
            Assert.Equal(0, fired);
            // The button is a scene root, so it is destroyed to keep it out of later tests.
            UnityEngine.Object.Destroy(button.gameObject);
        }

        [Fact]
        public void EasingCurvesRunFromZeroToOneWithoutJumps()
        {
            foreach (EasingTypes type in new[] { EasingTypes.Quadratic, EasingTypes.Exponential, EasingTypes.Elastic, EasingTypes.Bounce })
            {
                foreach (Func<float, EasingTypes, float, float, float> ease in new Func<float, EasingTypes, float, float, float>[] { Easings.EaseIn, Easings.EaseOut, Easings.EaseInOut })
                {
                    // Just after the start the value must be within 0.01 of 0, and just before the
                    // end within 0.01 of 1. Every call gets the same two extra arguments.
                    Assert.InRange(ease(0.001f, type, 1.70158f, 0.3f), -0.01f, 0.01f);
                    Assert.InRange(ease(0.999f, type, 1.70158f, 0.3f), 0.99f, 1.01f);
                    // Across 0.4999 to 0.5001 the value may change by less than 0.01, so no curve
                    // jumps at its midpoint.
                    Assert.InRange(ease(0.5001f, type, 1.70158f, 0.3f) - ease(0.4999f, type, 1.70158f, 0.3f), -0.01f, 0.01f);
                }
            }
            // quadratic out decelerates: three quarters of the way at half the time
            Assert.Equal(0.75f, Easings.EaseOut(0.5f, EasingTypes.Quadratic), 5);
        }

        [Fact]
        public void AQuestionAskedFromAnAnswerStaysOpenUntilAnswered()
        {
            Game.Root<UIPopupQuestion>(q => q.Type = Popups.Confirm);
            bool answered = false;
            UIPopupQuestion question = MenuController.Instance.ShowQuestionPopup();
            // The Ok callback asks a second question through ShowQuestionPopup while the first
            // answer is still being handled.
            question.Setup("popup_Quit", () => MenuController.Instance.ShowQuestionPopup().Setup("popup_Quit", () => answered = true, null), null);
            question.Ok();
            // After the first Ok the popup stays visible and is still ActivePopup, which means the
            // same object now holds the nested question.
            Assert.True(question.gameObject.activeSelf);
            Assert.Same(question, MenuController.Instance.ActivePopup);
            // The second Ok runs the inner callback, which sets answered, and only then is the
            // popup hidden.
            question.Ok();
            Assert.True(answered);
            Assert.False(question.gameObject.activeSelf);
        }

        [Fact]
        public void ThePremiumShopMovesItsListPanelOnceOverReopenings()
        {
            // Set inside the setup callback so that the test can measure the list panel
            // afterwards.
            RectTransform panel = null;
            // the shop's content with its scroll view, the list panel and the items' container
            UIScreenPremiumCurrencyShop shop = Game.Root<UIScreenPremiumCurrencyShop>(s =>
            {
                s.Identifier = Screens.PremiumCurrencyShop;
                s.HasStatusbar = false;
                var content = new GameObject("panel_Content");
                content.transform.SetParent(s.transform);
                UIScreenContent screenContent = content.AddComponent<UIScreenContent>();
                screenContent.ListScrollRectangle = content.AddComponent<ScrollRect>();
                panel = (RectTransform)new GameObject("panel_List").transform;
                panel.SetParent(content.transform);
                screenContent.ListItemsContainer = (RectTransform)new GameObject("panel_Items").transform;
                screenContent.ListItemsContainer.SetParent(panel);
            });
            shop.Initialize();
            Assert.True(shop.IsInitialized);
            Vector2 size = panel.sizeDelta;
            Vector3 position = panel.localPosition;
            // Both openings must leave the panel 130 taller and 65 lower than right after
            // Initialize. If the shift were applied on every opening, the second round would show
            // 260 and 130 instead.
            for (int opening = 0; opening < 2; opening++)
            {
                shop.IsActive = true;
                shop.TriggerOpen();
                shop.Close();
                Assert.Equal(size.y + 130, panel.sizeDelta.y);
                Assert.Equal(position.y - 65, panel.localPosition.y);
            }
        }
    }
}
