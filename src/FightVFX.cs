/*
 * Builds the fight scene's decorations, monsters and spell effects from prefab entries under the
 * City's panel_FightVFX object, then switches the spell effects on and off. Initialize sorts the
 * static entry list by bottom edge and instantiates every entry. It registers monsters with
 * MonsterController and meteors or flashes with their controllers, then initializes the listed
 * controllers. IsInitialized turns true only when the local setup and each listed controller are
 * ready, so callers can keep calling Initialize until it does. Activate and Deactivate forward to
 * the meteor and flash controllers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FightVFX : IInitializable
{
    private const float yOffset = -107; // This is the distance between the anchor and the center. => half the height of the monster -20, spell -84, -107 for monster
    private static FightVFX instance;
    /// <summary>
    /// Set only after every entry was instantiated without an exception, so a later Initialize does
    /// not create the scene objects a second time.
    /// </summary>
    private bool initialized;
    // these things need to be initialized before the effects can be used
    private readonly List<IInitializable> toInitialize = new List<IInitializable>
    {
        MonsterController.Instance,
        CatapultController.Instance,
        MeteorController.Instance,
        FlashController.Instance
    };

    /// <summary>
    /// Spell controllers that Activate and Deactivate toggle; the monster and catapult controllers
    /// are only initialized by this class, not toggled.
    /// </summary>
    private List<FXController> effects = new List<FXController>
    {
        MeteorController.Instance,
        FlashController.Instance
    };

    private FightVFX()
    {
    }

    /// <summary>
    /// Creates the single instance on first access; the private constructor leaves this as the only
    /// way to get one.
    /// </summary>
    public static FightVFX Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new FightVFX();
            }
            return instance;
        }
    }

    // vertical order like 2d is basically z order and we use y axis
    public class VerticalDepthSort : IComparer<SetupEntry>
    {
        /// <summary>
        /// Orders entries by the y of their bottom edge, which is offset y minus half the prefab's
        /// rect height. For example, an entry at y 639 with a 200-high rect gives 539. A null entry
        /// sorts before any other.
        /// </summary>
        public int Compare(SetupEntry a, SetupEntry b)
        {
            if (a == null && b == null)
            {
                return 0;
            }
            if (a == null || b == null)
            {
                return a == null ? -1 : 1;
            }
            var aY = a.OffsetPosition.y - (a.Prefab.GetComponent<RectTransform>().rect.height) / 2;
            var bY = b.OffsetPosition.y - (b.Prefab.GetComponent<RectTransform>().rect.height) / 2;
            return aY == bY ? 0 : (aY < bY ? -1 : 1);
        }
    }

    /// <summary>
    /// Prefab resource paths with their anchored offsets; one position can hold different prefabs,
    /// such as a monster and an elite at (-235, 453). Spell entries are flagged so Initialize looks
    /// for Meteor or Flash components on them.
    /// </summary>
    private static readonly List<SetupEntry> entries = new List<SetupEntry>
    {
        new SetupEntry("Prefabs/Fight/Instantiation/catapult_Right", new Vector2(263f, 639f)),
        new SetupEntry("Prefabs/Fight/Instantiation/catapult_Left", new Vector2(-192f, 799f)),
        new SetupEntry("Prefabs/Fight/Instantiation/img_Tree1", new Vector2(247f, 503f)),
        new SetupEntry("Prefabs/Fight/Instantiation/img_Tree2", new Vector2(-239f, 679f)),
        new SetupEntry("Prefabs/Fight/Instantiation/img_Rock", new Vector2(263f, 896f)),
        new SetupEntry("Prefabs/Fight/Instantiation/monster", new Vector2(291f, 323f)),
        new SetupEntry("Prefabs/Fight/Instantiation/monster", new Vector2(-272f, 330f)),
        new SetupEntry("Prefabs/Fight/Instantiation/monster", new Vector2(-109f, 372f)),
        new SetupEntry("Prefabs/Fight/Instantiation/monster", new Vector2(116f, 302f)),
        new SetupEntry("Prefabs/Fight/Instantiation/monster", new Vector2(127f, 409f)),
        new SetupEntry("Prefabs/Fight/Instantiation/monster", new Vector2(-5f, 445f)),
        new SetupEntry("Prefabs/Fight/Instantiation/monster", new Vector2(-235f, 453f)),
        new SetupEntry("Prefabs/Fight/Instantiation/monster", new Vector2(-272f, 589f)),
        new SetupEntry("Prefabs/Fight/Instantiation/monster", new Vector2(109f, 545f)),
        new SetupEntry("Prefabs/Fight/Instantiation/monster", new Vector2(-142f, 516f)),
        new SetupEntry("Prefabs/Fight/Instantiation/monster", new Vector2(-21f, 607f)),
        new SetupEntry("Prefabs/Fight/Instantiation/monster", new Vector2(-135f, 689f)),
        new SetupEntry("Prefabs/Fight/Instantiation/monster", new Vector2(95f, 700f)),
        new SetupEntry("Prefabs/Fight/Instantiation/monster", new Vector2(291f, 754f)),
        new SetupEntry("Prefabs/Fight/Instantiation/monster", new Vector2(-12f, 765f)),
        new SetupEntry("Prefabs/Fight/Instantiation/monster", new Vector2(-18f, 308f)),
        new SetupEntry("Prefabs/Fight/Instantiation/monster_Elite", new Vector2(269f, 337f)),
        new SetupEntry("Prefabs/Fight/Instantiation/monster_Elite", new Vector2(95f, 509f)),
        new SetupEntry("Prefabs/Fight/Instantiation/monster_Elite", new Vector2(-235f, 453f)),
        new SetupEntry("Prefabs/Fight/Instantiation/monster_Elite", new Vector2(-85f, 584f)),
        new SetupEntry("Prefabs/Fight/Instantiation/monster_Elite", new Vector2(134f, 713f)),
        new SetupEntry("Prefabs/Fight/Instantiation/monster_Elite", new Vector2(-65f, 371f)),
        new SetupEntry("Prefabs/Fight/Instantiation/monster_Boss", new Vector2(-35f, 568f)),
        new SetupEntry("Prefabs/Fight/spell_Flash", new Vector2(-12f, 639f)) {IsSpell = true},
        new SetupEntry("Prefabs/Fight/spell_Flash", new Vector2(184f, 251f)) {IsSpell = true},
        new SetupEntry("Prefabs/Fight/spell_Flash", new Vector2(45, 361f)) {IsSpell = true},
        new SetupEntry("Prefabs/Fight/spell_Flash", new Vector2(-217f, 502f)) {IsSpell = true},
        new SetupEntry("Prefabs/Fight/spell_Flash", new Vector2(177f, 712f)) {IsSpell = true},
        new SetupEntry("Prefabs/Fight/spell_Meteor", new Vector2(-135f, 442f)) {IsSpell = true},
        new SetupEntry("Prefabs/Fight/spell_Meteor", new Vector2(145f, 668f)) {IsSpell = true},
        new SetupEntry("Prefabs/Fight/spell_Meteor", new Vector2(-41f, 754f)) {IsSpell = true},
        new SetupEntry("Prefabs/Fight/spell_Meteor", new Vector2(29f, 546f)) {IsSpell = true},
        new SetupEntry("Prefabs/Fight/spell_Meteor", new Vector2(219, 291f)) {IsSpell = true},
        new SetupEntry("Prefabs/Fight/spell_Meteor", new Vector2(252, 789f)) {IsSpell = true},
        new SetupEntry("Prefabs/Fight/spell_Meteor", new Vector2(-202, 293f)) {IsSpell = true},
        new SetupEntry("Prefabs/Fight/spell_Meteor", new Vector2(45f, 378f)) {IsSpell = true},
    };

    /// <summary>
    /// True only after the entries were built and every controller in toInitialize reported ready,
    /// as set at the end of Initialize.
    /// </summary>
    public bool IsInitialized { get; set; }

    public void Initialize()
    {
        // Once fully initialized, further calls do nothing; otherwise each call retries whatever
        // is not ready yet.
        if (!IsInitialized)
        {
            if (!initialized)
            {
                try
                {
                    // Sorting ascending and then reversing means entries whose bottom edge sits
                    // higher are instantiated first and the lowest last. Both calls reorder the
                    // shared static list in place.
                    entries.Sort(new VerticalDepthSort());
                    entries.Reverse();
                    var city = GameObject.Find("City");
                    // Without the City object or its panel, the method returns before
                    // IsInitialized is updated and before any controller is initialized;
                    // initialized stays false, so a later call tries again.
                    if (city == null)
                    {
                        return;
                    }
                    var panel = GameUtility.GetChild(city.transform, "panel_FightVFX");
                    if (panel == null)
                    {
                        return;
                    }
                    for (int i = 0; i < entries.Count; i++)
                    {
                        var entryHolder = entries[i].InstantiateEntry(panel);
                        // A Monster component takes priority; only entries flagged as spells are
                        // checked for Meteor and then Flash. Entries matching none of these are
                        // only placed in the panel.
                        var monster = entryHolder.GetComponent<Monster>();
                        if (monster != null)
                        {
                            MonsterController.Instance.AddMonster(monster);
                        }
                        else
                        {
                            if (entries[i].IsSpell)
                            {
                                var meteor = entryHolder.GetComponent<Meteor>();
                                if (meteor != null)
                                {
                                    MeteorController.Instance.Add(meteor);
                                }
                                else
                                {
                                    var flash = entryHolder.GetComponent<Flash>();
                                    if (flash != null)
                                    {
                                        FlashController.Instance.Add(flash);
                                    }
                                }
                            }
                        }
                    }
                    initialized = true;
                }
                catch (Exception e)
                {
                    // The exception is logged, not rethrown; initialized stays false, so the code
                    // below still runs and leaves IsInitialized false.
                    Debug.Log(e);
                }
            }
            // more robust not to bind this in case they somehow aren't initialized
            IsInitialized = initialized;
            // Each controller's Initialize runs even after a failure, so every one gets its
            // chance; the &= keeps IsInitialized true only if all of them and the local setup are
            // ready.
            foreach (var initializable in toInitialize)
            {
                initializable.Initialize();
                IsInitialized &= initializable.IsInitialized;
                if (!initializable.IsInitialized)
                {
                    Debug.Log(initializable.GetType() + " is not initialized yet!");
                }
            }
        }
    }

    /// <summary>
    /// Starts the effect of each controller in effects, in list order.
    /// </summary>
    public void Activate()
    {
        foreach (var effect in effects)
        {
            effect.ActivateFX();
        }
    }

    public void Deactivate()
    {
        foreach (var effect in effects)
        {
            effect.DeactivateFX();
        }
    }
}
