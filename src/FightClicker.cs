/*
 * Runs the fight simulation between the player and the current enemy, or the boss during a boss
 * fight. Initialize subscribes to the fight controller's lifecycle events: starting the fight
 * refreshes the bonuses and enables the drive, while ending or aborting it disables the drive.
 * Each tick, while the drive is on, damage is dealt from cached attack results, which are
 * recomputed every half second. Clicks and spells deal extra damage on top of the ticks. Critical
 * hits occur with a fixed 5% chance, raise the CriticalHit event and can play a sound.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Provides the clicker implementation for the fight screen
/// </summary>
public class FightClicker : Clicker
{

    /// <summary>
    /// A roll of Random.Range(0, 1) at or below 0.05 counts as critical, which gives about one
    /// critical in twenty rolls.
    /// </summary>
    private const float criticalHitProbability = 0.05f;

    public delegate void FightEvent(Entity e);
    public event FightEvent CriticalHit;

    private Entity enemy;
    private AttackResult playerAttack;
    private AttackResult enemyAttack;

    /// <summary>
    /// Counts down to the next recompute of the cached attack results.
    /// </summary>
    private float timerDPS;

    public GameObject ClickEffectPrefab;

    private bool suppressClickEffect;

    public Entity Player
    {
        get;
        private set;
    }

    public Entity Enemy
    {
        // Switches between the regular enemy and the boss singleton on every access, so the rest
        // of the class uses the same code for both.
        get { return FightController.Instance.IsBossFight ? Boss : enemy; }
    }

    public Entity Boss
    {
        get { return BossData.Instance; }
    }

    public override void Initialize()
    {
        if (IsInitialized)
            return;

        // Any exception during subscription leaves IsInitialized false, so a later Initialize call
        // retries it; each handler is taken off before it is added, so the retry adds it once.
        try
        {
            FightController.Instance.OnInitialize -= InitializeEntities;
            FightController.Instance.OnInitialize += InitializeEntities;
            FightController.Instance.OnInitialize -= InitializeData;
            FightController.Instance.OnInitialize += InitializeData;

            FightController.Instance.OnTick -= PerformTick;
            FightController.Instance.OnTick += PerformTick;

            FightController.Instance.OnEndBegan -= DisableDrive;
            FightController.Instance.OnEndBegan += DisableDrive;
            FightController.Instance.OnAbort -= DisableDrive;
            FightController.Instance.OnAbort += DisableDrive;

            FightController.Instance.OnStartEnd -= EnableDrive;
            FightController.Instance.OnStartEnd += EnableDrive;
            FightController.Instance.OnStartBegan -= UpdateBonusValues;
            FightController.Instance.OnStartBegan += UpdateBonusValues;

            SpellController.Instance.GetSpell(Spells.Meteor).OnPerformAction -= OnSpellAction;
            SpellController.Instance.GetSpell(Spells.Meteor).OnPerformAction += OnSpellAction;

            SpellController.Instance.GetSpell(Spells.Flash).OnActiveStart -= OnSpellActivate;
            SpellController.Instance.GetSpell(Spells.Flash).OnActiveStart += OnSpellActivate;
            SpellController.Instance.GetSpell(Spells.Flash).OnActiveStart -= OnSpellAction;
            SpellController.Instance.GetSpell(Spells.Flash).OnActiveStart += OnSpellAction;

            SpellController.Instance.GetSpell(Spells.Flash).OnActiveEnd -= OnSpellAction;
            SpellController.Instance.GetSpell(Spells.Flash).OnActiveEnd += OnSpellAction;

            ClickEffectPrefab = Resources.Load<GameObject>("Prefabs/Fight/FightClickEffect");

            SBonusItemDataContainer.Instance.OnActiveChanged += UpdateBonusValues;

            IsInitialized = true;
        }
        catch (Exception)
        {
            IsInitialized = false;
        }
    }

    /// <summary>
    /// The entities are created once, and each is refreshed whenever the Archers Academy, Wall or
    /// Premium Shop data changes. Because these subscriptions sit inside the null check, they are
    /// added only once.
    /// </summary>
    public void InitializeEntities()
    {
        if (Player == null)
        {
            Player = new Entity(new FighterProperty(), new FighterProperty(), Parties.Player);

            SBuildingsContainer.Instance.GetBuilding(BuildingTypes.ArchersAcademy).BuildingData.OnValueChanged += Player.Refresh;
            SBuildingsContainer.Instance.GetBuilding(BuildingTypes.Wall).BuildingData.OnValueChanged += Player.Refresh;
            SBuildingsContainer.Instance.GetBuilding(BuildingTypes.PremiumShop).BuildingData.OnValueChanged += Player.Refresh;

            Player.Initialize();
        }

        if (enemy == null)
        {
            enemy = new Entity(new FighterProperty(), new FighterProperty(), Parties.Enemy);
            enemy.Initialize();
        }

        // Do this, so that we can enable the details view without any flickering, because the player stats have changed
        // in the meantime
        RefreshResults(true);
    }

    public void InitializeData()
    {
    }

    /// <summary>
    /// A boss enemy is set up from the current level and the player instead of recomputing its
    /// bonuses.
    /// </summary>
    public void UpdateBonusValues()
    {
        if (Player != null)
        {
            Player.CalculatePerClickBonus();
            Player.CalculatePerSecondBonus();
            Player.Refresh(null);
        }
        if (Enemy != null)
        {
            if (Enemy is BossData)
            {
                BossData.Instance.Setup(FightController.Instance.LevelCurrent, ClickerController.Instance.FightClicker.Player);
            }
            else
            {
                Enemy.CalculatePerClickBonus();
                Enemy.CalculatePerSecondBonus();
                Enemy.Refresh(null);
            }
        }
    }

    /// <summary>
    /// Calculates the attacks
    /// </summary>
    /// <param name="deltaTime">Time since last frame</param>
    public override void PerformTick(float deltaTime)
    {
        if (!IsInDrive)
            return;

        // The leftover time is kept rather than reset: a timer at 0.1 with a delta of 0.3 drops to
        // -0.2, triggers a refresh, and becomes 0.3.
        timerDPS -= deltaTime;

        if (timerDPS <= 0)
        {
            RefreshResults(true);

            timerDPS += 0.5f;
        }

        // Net damage is the attacker's damage minus the defender's bonus: a shield damage of 10
        // against a shield bonus of 3 gives 7.
        var playerDeltaAttackShield = playerAttack.ShieldDamage - enemyAttack.ShieldBonus;
        var playerDeltaAttackHealth = playerAttack.HealthDamage - enemyAttack.HealthBonus;
        var enemyDeltaAttackShield = enemyAttack.ShieldDamage - playerAttack.ShieldBonus;
        var enemyDeltaAttackHealth = enemyAttack.HealthDamage - playerAttack.HealthBonus;

        FightDetails.Instance.EnemyDamageText.text = "Shield: " + enemyDeltaAttackShield + "\nHealth: " + enemyDeltaAttackHealth;
        FightDetails.Instance.PlayerDamageText.text = "Shield: " + playerDeltaAttackShield + "\nHealth: " + playerDeltaAttackHealth;

        // A coin flip decides who strikes first. Each side's CanCauseDamage is checked right
        // before its hit, so the order decides which side is checked after the other has already
        // taken damage.
        if (Random.Range(0.0f, 1.0f) <= 0.5f)
        {
            if (Player.CanCauseDamage)
                Enemy.TakeDamage(deltaTime, playerDeltaAttackShield, playerDeltaAttackHealth);
            if (Enemy.CanCauseDamage)
                Player.TakeDamage(deltaTime, enemyDeltaAttackShield, enemyDeltaAttackHealth);
        }
        else
        {
            if (Enemy.CanCauseDamage)
                Player.TakeDamage(deltaTime, enemyDeltaAttackShield, enemyDeltaAttackHealth);

            if (Player.CanCauseDamage)
                Enemy.TakeDamage(deltaTime, playerDeltaAttackShield, playerDeltaAttackHealth);
        }
    }

    /// <summary>
    /// A click has an effect only on the City screen, while the drive is on and clicking is
    /// enabled. Each click rolls its own critical hit, independent of the cached tick results.
    /// </summary>
    public override void PerformClick()
    {
        if (MenuController.Instance.CurrentScreen != Screens.City)
            return;

        if (!IsInDrive)
            return;

        if (!IsClickingEnabled)
            return;

        // It's a critical hit, if the random value is below a certain probability
        var criticalHit = Random.Range(0.0f, 1.0f) <= criticalHitProbability;

        var delta = AttackPerformer.CalculateAttack(false, Player, Enemy, criticalHit);

        // The time factor of 1.0 applies the click's damage once, not scaled by frame time.
        Enemy.TakeDamage(1.0f, delta.ShieldDamage, delta.HealthDamage);

        FightDetails.Instance.PlayerDamageClickText.text = "Shield: " + delta.ShieldDamage + "\nHealth: " + delta.HealthDamage + (criticalHit ? "\ntwas a critical" : string.Empty);

        if (criticalHit && CriticalHit != null)
            CriticalHit(Player);

        if (!suppressClickEffect)
        {
            // The effect is placed at the mouse position and then parented under the fight HUD.
            var effect = UnityEngine.Object.Instantiate(ClickEffectPrefab);
            effect.transform.position = Input.mousePosition;
            effect.transform.SetParent(UIFightHUD.Instance.transform);
        }

        // Every click lowers the cooldown of every available spell by the player's per-click
        // regeneration.
        var spellRegenerationPerClick = (float) ValueMediators.Player.GetSpellRegenerationPerClick();

        foreach (var spell in SpellController.Instance.AvailableSpells.Values)
            spell.Cooldown -= spellRegenerationPerClick;
    }

    /// <summary>
    /// Existing entities are reinitialized rather than recreated. The refresh passes false, so no
    /// critical hit, event or sound can come from a reset.
    /// </summary>
    public override void Reset()
    {
        base.Reset();

        if (Player != null)
            Player.Initialize();

        if (enemy != null)
            enemy.Initialize();

        InitializeData();

        RefreshResults(false);
    }

    /// <summary>
    /// Meteor reuses the click path with the click effect turned off, so all of PerformClick's
    /// screen and drive checks still apply. The flag is cleared again right after the call.
    /// </summary>
    private void OnSpellAction(Spell s)
    {
        switch (s.Type)
        {
            case Spells.Flash:
                break;
            case Spells.Meteor:
                suppressClickEffect = true;

                PerformClick();

                suppressClickEffect = false;
                break;
            case Spells.Rocket:
                break;
            case Spells.DarkRitual:
                break;
            case Spells.Resource:
                break;
        }
    }

    private void OnSpellActivate(Spell s)
    {
        switch (s.Type)
        {
            case Spells.Flash:
                // Flash deals the cached per-tick damage once, with a time factor raised by the
                // spell value: an added value of 2 applies the deltas with a factor of 3.
                var flashDamageAdd = (float) ValueMediators.Player.GetSpellValue(SBuildingsContainer.Instance.GetBuilding(BuildingTypes.MagesAcademy).BuildingData,
                    Data.UpgradeTypes.SpellFlash, -1);
                var playerDeltaAttackShield = playerAttack.ShieldDamage - enemyAttack.ShieldBonus;
                var playerDeltaAttackHealth = playerAttack.HealthDamage - enemyAttack.HealthBonus;
                Enemy.TakeDamage(1.0f + flashDamageAdd, playerDeltaAttackShield, playerDeltaAttackHealth);
                break;
            case Spells.Meteor:
                break;
            case Spells.Rocket:
                break;
            case Spells.DarkRitual:
                break;
            case Spells.Resource:
                break;
        }
    }

    /// <summary>
    /// Nothing is computed until both entities exist.
    /// </summary>
    private void RefreshResults(bool respectCritical)
    {
        if (Player != null && Enemy != null)
        {
            // It's a critical hit, if the random value is below a certain probability
            var firstCriticalHit = Random.Range(0.0f, 1.0f) <= criticalHitProbability && respectCritical;

            // Critical hits are allowed only when respectCritical is true.
            playerAttack = AttackPerformer.CalculateAttack(true, Player, Enemy, firstCriticalHit);

            // The enemy can't perform ciritcal attacks atm. so lets just hardcode it, because we can
            var secondCriticalHit = false;

            enemyAttack = AttackPerformer.CalculateAttack(true, Enemy, Player, secondCriticalHit);

            // We just play the critical animation text events, if it was an actual (nonzero) hit, otherwise they will just crowd the screen
            if (CriticalHit != null)
            {
                // The event is raised only for hits that deal health damage, and the enemy's flag
                // is always false.
                if (firstCriticalHit && playerAttack.HealthDamage != 0)
                    CriticalHit(Player);

                if (secondCriticalHit && enemyAttack.HealthDamage != 0)
                    CriticalHit(Enemy);
            }

            // The critical sound plays only while the fight HUD is fading in.
            if (firstCriticalHit && UIFightHUD.Instance.FadingIn)
                AudioController.Instance.PlayAudioClip("fightCriticalHit");
        }
    }
}
