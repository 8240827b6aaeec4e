using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Alvario.Modules.Core;
using Alvario.Modules.FormulaEvaluator;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace CraftClicker.Tests
{
    [Collection("Game")]
    public class SpellTests
    {
        /// <summary>The village stood up (Game.Village) and the fight clicker's entities made.</summary>
        static void Scene()
        {
            Game.Village();
            ClickerController.Instance.FightClicker.InitializeEntities();
        }

        /// <summary>A spell ready to cast: no cooldown left and not active; no fight runs.</summary>
        static Spell Ready(Spells type)
        {
            Scene();
            // a fight ended by a spell would need the fight screen (UIFight)
            FightController.Instance.AbortFight();
            Spell spell = SpellController.Instance.GetSpell(type);
            spell.EndActive();
            spell.EndCooldown();
            return spell;
        }

        /// <summary>The spell bar's button.</summary>
        static void Cast(string name)
        {
            // FightVFX's static placement list loads the fight prefabs (Prefabs/Fight/...), which only the engine's
            // project has: on the stand-in SetSpellActive throws there, after the spell is enabled.
            try { SpellController.Instance.SetSpellActive(name); }
            catch (TypeInitializationException) { }
        }

        /// <summary>FightController raises OnTick every game tick while a fight runs.</summary>
        static void FightTick(float seconds)
        {
            FightController.Instance.OnTick(seconds);
        }

        [Fact]
        public void MeteorCastActsRunsOutAndCoolsDownWithItsCooldownSaved()
        {
            Spell meteor = Ready(Spells.Meteor);
            int actions = 0;
            meteor.OnPerformAction += s => actions++;

            Cast("Meteor");
            Assert.True(meteor.IsActive);
            Assert.Equal(meteor.DurationMax, meteor.Duration);
            Assert.False(meteor.IsUsable);
            // SpellController hooks the fight tick on its first game tick
            Engine.RunFrame();

            // FightClicker turns each action into a click on the enemy
            FightTick(1.01f);
            Assert.Equal((int)ModuleManager.GetModule<IFormulaEvaluatorModule>().Evaluate("meteorValueBase"), actions);
            FightTick(meteor.Duration);
            Assert.False(meteor.IsActive);
            Assert.True(meteor.IsCooling);
            Assert.InRange(meteor.Cooldown, meteor.CooldownMax / 2, meteor.CooldownMax);

            FightTick(1f);
            Assert.Equal(meteor.Cooldown, PlayerPrefs.GetFloat("Meteor", -1f));
            float cooldown = meteor.Cooldown;
            Engine.RunFrame();
            Assert.True(meteor.Cooldown < cooldown);

            FightTick(meteor.Cooldown);
            Assert.False(meteor.IsCooling);
            Assert.True(meteor.IsUsable);
        }

        [Fact]
        public void CastNeedsAReadySpellAndAnExactNameAndDarkRitualIsCounted()
        {
            Spell ritual = Ready(Spells.DarkRitual);
            DataMage mage = (DataMage)SBuildingsContainer.Instance.GetBuilding(BuildingTypes.MagesAcademy).BuildingData;
            int counted = mage.DarkRitualCounter;

            Cast("darkRitual");
            Assert.False(ritual.IsActive);
            Cast("DarkRitual");
            Assert.True(ritual.IsActive);
            Assert.Equal(counted + 1, PlayerPrefs.GetInt("DarkRitualCounter", -1));

            // neither an active nor a cooling spell casts again
            Cast("DarkRitual");
            ritual.EndActive();
            Cast("DarkRitual");
            Assert.False(ritual.IsActive);
            Assert.Equal(counted + 1, mage.DarkRitualCounter);

            SpellController.Instance.EndCooldowns();
            Assert.True(ritual.IsUsable);
        }

        [Fact]
        public void SavedCooldownIsRestoredAndTicksBeforeAnyCast()
        {
            Scene();
            PlayerPrefs.SetFloat("Rocket", 2f);
            // A new session: the spell controller is a singleton without a reset, so it is built again from the save.
            typeof(SpellController).GetField("unique", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Spell rocket = SpellController.Instance.GetSpell(Spells.Rocket);
            Assert.True(rocket.IsCooling);
            Assert.False(rocket.IsUsable);

            Engine.RunFrames(3);
            Assert.InRange(rocket.Cooldown, 0.01f, 1.99f);
            Assert.Equal(rocket.Cooldown, PlayerPrefs.GetFloat("Rocket", -1f));

            // the shop's end of all cooldowns is saved too
            SpellController.Instance.EndCooldowns();
            Assert.Equal(0f, PlayerPrefs.GetFloat("Rocket", -1f));
        }

        [Fact]
        public void DestroyedSpellBarIsCalledNoMore()
        {
            Scene();
            // the fight screen's spell bar, gone with its screen while the controllers stay
            UISpellBar bar = Game.Root<UISpellBar>(b => b.SpellButtons = new List<Button>());
            UnityEngine.Object.DestroyImmediate(bar.gameObject);
            Assert.DoesNotContain(FightController.Instance.OnTick.GetInvocationList(), d => ReferenceEquals(d.Target, bar));
            Assert.DoesNotContain(SpellController.Instance.GetSpell(Spells.Flash).OnActiveStart.GetInvocationList(), d => ReferenceEquals(d.Target, bar));
        }

        [Fact]
        public void FlashShowsItsFlashesOnEveryCast()
        {
            Spell spell = Ready(Spells.Flash);
            // Stands in for a spell_Flash prefab that FightVFX places and hands to the flash controller.
            Flash flash = Game.Root<Flash>(f => f.gameObject.AddComponent<Animator>());
            flash.gameObject.SetActive(false);
            FlashController.Instance.Add(flash);
            FlashController.Instance.Initialize();

            for (int cast = 0; cast < 2; cast++)
            {
                Cast("Flash");
                Assert.True(spell.IsActive);
                // FightVFX.Activate's part of the cast
                FlashController.Instance.ActivateFX();
                FightTick(0.01f);
                Assert.True(flash.gameObject.activeSelf);

                flash.AnimationEnd();
                FightTick(spell.Duration);
                SpellController.Instance.EndCooldowns();
            }
        }
    }
}
