/*
 * Rebalances the Treebot survivor's four skill slots from BepInEx config values. Awake binds every
 * config entry, loads the TreebotBody prefab, pulls its primary, secondary, utility and special
 * skill families from its SkillLocator, and hands each family to a matching method. Those methods
 * either write cooldown and stock straight into the families' SkillDef assets or install On hooks
 * that copy config values into entity-state fields just before the original OnEnter runs.
 * AddTokens then overwrites the skill description strings so the displayed numbers follow the same
 * config values.
 */
using BepInEx;
using BepInEx.Configuration;
using EntityStates.Treebot.TreebotFlower;
using R2API;
using R2API.Utils;
using RoR2;
using RoR2.Skills;
using RoR2.Projectile;
using UnityEngine;
using EntityStates.Treebot.Weapon;
using EntityStates.Treebot;

namespace RexTweaks
{
    /// <summary>
    /// The hard dependency makes BepInEx load R2API before this plugin, and the submodule attribute
    /// asks R2API to enable LanguageAPI, which AddTokens needs, and LoadoutAPI.
    /// </summary>
    [BepInDependency("com.bepis.r2api", BepInDependency.DependencyFlags.HardDependency), BepInPlugin(PluginGUID, PluginName, PluginVersion), R2APISubmoduleDependency(nameof(LanguageAPI), nameof(LoadoutAPI))]

    public class Main : BaseUnityPlugin
    {
        // Plugin Info
        public const string PluginGUID = "VELREZO.VELREZORexTweaks";
        public const string PluginAuthor = "VELREZO";
        public const string PluginName = "VELREZORexTweaks";
        public const string PluginVersion = "1.1.0";

        // Variables
        public SkillLocator skillLocator;
        /// <summary>
        /// Holds the TreebotBody prefab after Awake; the assignment inside Awake's if replaces
        /// whatever GetBodyObject() stored.
        /// </summary>
        public GameObject bodyObject;

        /// <summary>
        /// Skill families filled by GetSkillsFromBodyObject; they stay null if the prefab or its
        /// SkillLocator is missing.
        /// </summary>
        public SkillFamily primary;
        public SkillFamily secondary;
        public SkillFamily utility;
        public SkillFamily special;

        public string bodyName;
		public string survivorName;

        // Config
        public static ConfigEntry<float> DirectiveInjectDamageCoefficient { get; set; }
        /// <summary>
        /// All entries are static and assigned once in Awake; the hook lambdas read .Value each
        /// time a skill state is entered rather than capturing it at load.
        /// </summary>
        public static ConfigEntry<float> DirectiveInjectBaseFireDuration { get; set; }
        public static ConfigEntry<float> DirectiveInjectHealPercent { get; set; }
        public static ConfigEntry<int> DirectiveInjectSyringesFired { get; set; }
        public static ConfigEntry<float> DirectiveDrillDamageCoefficient { get; set; }
        public static ConfigEntry<float> DirectiveDrillCooldown { get; set; }
        public static ConfigEntry<int> DirectiveDrillMaxStock { get; set; }
        public static ConfigEntry<float> DirectiveDrillDuration { get; set; }
        public static ConfigEntry<float> SeedBarrageDamageCoefficient { get; set; }
        public static ConfigEntry<float> SeedBarrageCooldown { get; set; }
        public static ConfigEntry<int> SeedBarrageMaxStock { get; set; }
        public static ConfigEntry<float> SeedBarrageHealthCost { get; set; }
        public static ConfigEntry<float> DirectiveDisperseCooldown { get; set; }
        public static ConfigEntry<int> DirectiveDisperseMaxStock { get; set; }
        public static ConfigEntry<float> BrambleVolleyDamageCoefficient { get; set; }
        public static ConfigEntry<float> BrambleVolleyCooldown { get; set; }
        public static ConfigEntry<int> BrambleVolleyMaxStock { get; set; }
        public static ConfigEntry<float> BrambleVolleyHealPercent { get; set; }
        public static ConfigEntry<float> BrambleVolleyHealthCost { get; set; }
        public static ConfigEntry<float> DirectiveHarvestDamageCoefficient { get; set; }
        public static ConfigEntry<float> DirectiveHarvestCooldown { get; set; }
        public static ConfigEntry<int> DirectiveHarvestMaxStock { get; set; }
        public static ConfigEntry<float> DirectiveHarvestEndlag { get; set; }
        public static ConfigEntry<float> TanglingGrowthCooldown { get; set; }
        public static ConfigEntry<int> TanglingGrowthMaxStock { get; set; }
        public static ConfigEntry<float> TanglingGrowthHealTimer { get; set; }

        public void GetBodyObject() => bodyObject = GetBodyObject(bodyName);
        /// <summary>
        /// Resources.Load returns null when no prefab exists at the path, so callers have to check
        /// the result.
        /// </summary>
        public static GameObject GetBodyObject(string name) => Resources.Load<GameObject> ("prefabs/characterbodies/"+name);
        /// <summary>
        /// Copies the skillFamily of each of the four GenericSkill slots; with a null body or no
        /// SkillLocator the family fields keep their previous values.
        /// </summary>
        public void GetSkillsFromBodyObject(GameObject bodyObject)
		{
            if (bodyObject != null)
            {
                skillLocator = bodyObject.GetComponent<SkillLocator>();
                // Unity's implicit bool conversion is false for a missing or destroyed component,
                // not only for a C# null.
                if (skillLocator)
                {
                    primary = skillLocator.primary.skillFamily;
                    secondary = skillLocator.secondary.skillFamily;
                    utility = skillLocator.utility.skillFamily;
                    special = skillLocator.special.skillFamily;
                }
            }
        }

        // awake
		public void Awake()
        {
            // Logging is set up first, since every The.Log call goes through the stored source.
            The.Log.Init(Logger);

            // Bind Configs
            DirectiveInjectDamageCoefficient = Config.Bind("1. M1 Changes",
                "DIRECTIVE: Inject Damage Coefficient",
                0.8f,
                "The Damage Coefficient of DIRECTIVE: Inject, Vanilla is 0.8");

            // Bind returns the value already in the plugin's config file, or creates the entry
            // with the given default and description when the key is absent; entries have to be
            // bound here before any skill method or AddTokens reads .Value.
            DirectiveInjectBaseFireDuration = Config.Bind("1. M1 Changes",
                "DIRECTIVE: Inject Base Fire Duration",
                0.2f,
                "The Base DIRECTIVE: Inject Duration per Syringe Fired, Vanilla is 0.2");

            // A fraction, not a percent: 0.4 is written to the healing syringe's fractionOfDamage
            // and shown as 40% in the primary description.
            DirectiveInjectHealPercent = Config.Bind("1. M1 Changes",
                "DIRECTIVE: Inject Heal Percent",
                0.4f,
                "The Healing Percentage of DIRECTIVE: Inject, Vanilla is 0.6");

            // Used both as FireSyringe.projectileCount and twice in the primary description, so 3
            // with the default coefficient gives "Fire 3 syringes for 3x80% damage".
            DirectiveInjectSyringesFired = Config.Bind("1. M1 Changes",
                "DIRECTIVE: Inject Syringes Fired",
                3,
                "The number of DIRECTIVE: Inject Syringes fired, Vanilla is 3");

            DirectiveDrillDamageCoefficient = Config.Bind("2. M2 Changes",
                "DIRECTIVE: Drill Damage Coefficient",
                1f,
                "The Damage Coefficient of DIRECTIVE: Drill, Vanilla is 0.9");

            DirectiveDrillCooldown = Config.Bind("2. M2 Changes",
                "DIRECTIVE: Drill Cooldown",
                4.5f,
                "The Cooldown of DIRECTIVE: Drill, Vanilla is 6");

            DirectiveDrillMaxStock = Config.Bind("2. M2 Changes",
                "DIRECTIVE: Drill Max Stock",
                1,
                "The maximum number of DIRECTIVE: Drill Charges, Vanilla is 1");

            DirectiveDrillDuration = Config.Bind("2. M2 Changes",
                "DIRECTIVE: Drill Duration",
                3f,
                "The Duration of DIRECTIVE: Drill, Vanilla is 3");

            SeedBarrageDamageCoefficient = Config.Bind("2. M2 Changes",
                "Seed Barrage Damage Coefficient",
                6f,
                "The Damage Coefficient of Seed Barrage, Vanilla is 4.5");

            SeedBarrageCooldown = Config.Bind("2. M2 Changes",
                "Seed Barrage Cooldown",
                0.75f,
                "The Cooldown of Seed Barrage, Vanilla is 0.5");

            SeedBarrageMaxStock = Config.Bind("2. M2 Changes",
                "Seed Barrage Max Stock",
                1,
                "The maximum number of Seed Barrage Charges, Vanilla is 1");

            // A fraction of health; 0.15 goes to FireMortar2.healthCostFraction and appears as 15%
            // HP in the description.
            SeedBarrageHealthCost = Config.Bind("2. M2 Changes",
                "Seed Barrage Health Cost",
                0.15f,
                "The Health Cost of Seed Barrage");

            DirectiveDisperseCooldown = Config.Bind("3. Utility Changes",
                "DIRECTIVE: Disperse Cooldown",
                4f,
                "The Cooldown of DIRECTIVE: Disperse, Vanilla is 5");

            // Stock above 1 lets the skill hold several charges; it feeds baseMaxStock of utility
            // variant 0 and the utility description.
            DirectiveDisperseMaxStock = Config.Bind("3. Utility Changes",
                "DIRECTIVE: Disperse Max Stock",
                2,
                "The maximum number of DIRECTIVE: Disperse Charges, Vanilla is 1");

            BrambleVolleyDamageCoefficient = Config.Bind("3. Utility Changes",
                "Bramble Volley Damage Coefficient",
                5.5f,
                "The Damage Coefficient of Bramble Volley, Vanilla is 5.5");

            BrambleVolleyCooldown = Config.Bind("3. Utility Changes",
                "Bramble Volley Cooldown",
                5f,
                "The Cooldown of Bramble Volley, Vanilla is 5");

            BrambleVolleyMaxStock = Config.Bind("3. Utility Changes",
                "Bramble Volley Max Stock",
                1,
                "The maximum number of Bramble Volley Charges, Vanilla is 1");

            // Healing fraction per enemy hit, copied into FirePlantSonicBoom.healthFractionPerHit;
            // the description does not print it.
            BrambleVolleyHealPercent = Config.Bind("3. Utility Changes",
                "Bramble Volley Heal Percent",
                0.07f,
                "The Healing Percentage per Enemy of Bramble Volley, Vanilla is 0.1");

            BrambleVolleyHealthCost = Config.Bind("3. Utility Changes",
                "Bramble Volley Health Cost",
                0.2f,
                "The Health Cost of Bramble Volley, Vanilla is 0.2");

            DirectiveHarvestDamageCoefficient = Config.Bind("4. Special Changes",
                "DIRECTIVE: Harvest Damage Coefficient",
                6f,
                "The Damage Coefficient of DIRECTIVE: Harvest, Vanilla is 3.3");

            DirectiveHarvestCooldown = Config.Bind("4. Special Changes",
                "DIRECTIVE: Harvest Cooldown",
                6f,
                "The Cooldown of DIRECTIVE: Harvest, Vanilla is 6");

            DirectiveHarvestMaxStock = Config.Bind("4. Special Changes",
                "DIRECTIVE: Harvest Max Stock",
                1,
                "The maximum number of DIRECTIVE: Harvest Charges, Vanilla is 1");

            // Written to the fruit-seed state's baseDuration in SpecialChanges.
            DirectiveHarvestEndlag = Config.Bind("4. Special Changes",
                "DIRECTIVE: Harvest End lag",
                0.5f,
                "The End lag after casting DIRECTIVE: Harvest, Vanilla is 1");

            TanglingGrowthCooldown = Config.Bind("4. Special Changes",
                "Tangling Growth Cooldown",
                12f,
                "The Cooldown of Tangling Growth, Vanilla is 12");

            TanglingGrowthMaxStock = Config.Bind("4. Special Changes",
                "Tangling Growth Max Stock",
                1,
                "The maximum number of Tangling Growth Charges, Vanilla is 1");

            // Copied to each TreebotFlower2Projectile instance's healTimer on entry.
            TanglingGrowthHealTimer = Config.Bind("4. Special Changes",
                "Tangling Growth Heal Timer",
                0.3f,
                "The Tangling Growth Heal Delay per Tick, Vanilla is 0.3");

            // Get the skills from body object
            GetBodyObject();
            // Assigning inside the condition compiles because the resulting GameObject converts to
            // bool through Unity's operator; the prefab is loaded by fixed name, so the earlier
            // GetBodyObject() result is overwritten here.
            if (bodyObject = Resources.Load<GameObject>("prefabs/characterbodies/TreebotBody")) // get
			{
                // The four change methods need the families just extracted; M2Changes,
                // UtilityChanges and SpecialChanges index variants 0 and 1, so each of those
                // families needs at least two variants.
                GetSkillsFromBodyObject(bodyObject);
                M1Changes(primary);
                M2Changes(secondary);
                UtilityChanges(utility);
                SpecialChanges(special);
			} 
            // Runs even if the prefab fails to load, so descriptions are replaced whether or not
            // the skill changes were applied.
            AddTokens();            
		}

        private void M1Changes(SkillFamily family)
        {
            // These values are static fields of FireSyringe, so setting them right before
            // orig(self) makes the original OnEnter and every later syringe use the config values.
            On.EntityStates.Treebot.Weapon.FireSyringe.OnEnter += (orig, self) =>
            {
                FireSyringe.damageCoefficient = DirectiveInjectDamageCoefficient.Value;
                FireSyringe.baseFireDuration = DirectiveInjectBaseFireDuration.Value;
                // Edits the component on the loaded prefab, which changes the heal fraction for
                // every projectile later spawned from that prefab.
                Resources.Load<GameObject>("prefabs/projectiles/SyringeProjectileHealing").GetComponent<ProjectileHealOwnerOnDamageInflicted>().fractionOfDamage = DirectiveInjectHealPercent.Value;
                FireSyringe.projectileCount = DirectiveInjectSyringesFired.Value;
                orig(self);
            };
        }

        /// <summary>
        /// Variant 0 is Seed Barrage and variant 1 DIRECTIVE: Drill, as the description tokens take them.
        /// </summary>
        private void M2Changes(SkillFamily family)
        {
            // Default trace: 1f / 4.5f ≈ 0.222 stored as the zone's damageCoefficient.
            Resources.Load<GameObject>("prefabs/projectiles/TreebotMortarRain").GetComponent<ProjectileDotZone>().damageCoefficient = DirectiveDrillDamageCoefficient.Value /4.5f;

            // SkillDef objects are shared assets, so these writes change the skill for every
            // loadout that uses them, without any hook.
            family.variants[1].skillDef.baseRechargeInterval = DirectiveDrillCooldown.Value;
            family.variants[1].skillDef.baseMaxStock = DirectiveDrillMaxStock.Value;

            // Sets lifetime on the same rain prefab whose damage was changed above.
            Resources.Load<GameObject>("prefabs/projectiles/TreebotMortarRain").GetComponent<ProjectileDotZone>().lifetime = DirectiveDrillDuration.Value;

            family.variants[0].skillDef.baseRechargeInterval = SeedBarrageCooldown.Value;
            family.variants[0].skillDef.baseMaxStock = SeedBarrageMaxStock.Value;

            // Seed Barrage's numbers are static on FireMortar2 and are refreshed at each entry,
            // before the original OnEnter reads them.
            On.EntityStates.Treebot.Weapon.FireMortar2.OnEnter += (orig, self) =>
            {
                FireMortar2.damageCoefficient = SeedBarrageDamageCoefficient.Value;
                FireMortar2.healthCostFraction = SeedBarrageHealthCost.Value;
                orig(self);
            };
        }
        private void UtilityChanges(SkillFamily family)
        {
            // Disperse gets only cooldown and stock; it has no hook.
            family.variants[0].skillDef.baseRechargeInterval = DirectiveDisperseCooldown.Value;
            family.variants[0].skillDef.baseMaxStock = DirectiveDisperseMaxStock.Value;

            family.variants[1].skillDef.baseRechargeInterval = BrambleVolleyCooldown.Value;
            family.variants[1].skillDef.baseMaxStock = BrambleVolleyMaxStock.Value;

            // Damage, per-hit heal and health cost are static fields of FirePlantSonicBoom,
            // overwritten before orig(self) so the shot uses them.
            On.EntityStates.Treebot.Weapon.FirePlantSonicBoom.OnEnter += (orig, self) =>
            {
                FirePlantSonicBoom.damageCoefficient = BrambleVolleyDamageCoefficient.Value;
                FirePlantSonicBoom.healthFractionPerHit = BrambleVolleyHealPercent.Value;
                FirePlantSonicBoom.healthCostFraction = BrambleVolleyHealthCost.Value;
                orig(self);
            };
        }

        /// <summary>
        /// Variant 1 receives the Harvest cooldown and stock, and variant 0 the Tangling Growth
        /// values; the hooks below target those two states.
        /// </summary>
        private void SpecialChanges(SkillFamily family)
        {
            family.variants[1].skillDef.baseRechargeInterval = DirectiveHarvestCooldown.Value;
            family.variants[1].skillDef.baseMaxStock = DirectiveHarvestMaxStock.Value;

            // Unlike the static fields set in the other hooks, these are per-instance fields, so
            // they are set on self before orig(self) runs the original entry logic.
            On.EntityStates.Treebot.TreebotFireFruitSeed.OnEnter += (orig, self) =>
            {
                self.damageCoefficient = DirectiveHarvestDamageCoefficient.Value;
                self.baseDuration = DirectiveHarvestEndlag.Value;
                orig(self);
            };

            // Tangling Growth gets cooldown and stock directly; its heal timer needs the hook
            // below.
            family.variants[0].skillDef.baseRechargeInterval = TanglingGrowthCooldown.Value;
            family.variants[0].skillDef.baseMaxStock = TanglingGrowthMaxStock.Value;

            On.EntityStates.Treebot.TreebotFlower.TreebotFlower2Projectile.OnEnter += (orig, self) =>
            {
                self.healTimer = TanglingGrowthHealTimer.Value;
                orig(self);
            };
        }

        // adding tokens
        private void AddTokens()
        {            
            // description
            LanguageAPI.Add("TREEBOT_PRIMARY_DESCRIPTION", "Fire " + DirectiveInjectSyringesFired.Value.ToString() + " syringes for <style=cIsDamage>" + DirectiveInjectSyringesFired.Value.ToString() +"x"+ (DirectiveInjectDamageCoefficient.Value*100).ToString() + "% damage</style>. The last syringe <style=cIsDamage>Weakens</style> and <style=cIsHealing>heals for " + (DirectiveInjectHealPercent.Value * 100).ToString()+"% of damage dealt</style>.");
            // Percent values are built by multiplying fractions by 100 and calling ToString, so a
            // 0.15 health cost and a coefficient of 6 read as 15% HP and 600% damage.
            LanguageAPI.Add("TREEBOT_SECONDARY_DESCRIPTION", "<style=cIsHealth>"+ (SeedBarrageHealthCost.Value * 100).ToString()+"% HP</style>. Launch a mortar into the sky for <style=cIsDamage>"+(SeedBarrageDamageCoefficient.Value*100).ToString()+"% damage</style>.  Can store up to <style=cIsUtility>"+SeedBarrageMaxStock.Value.ToString()+"</style> charges.");
            // Shows 5 × coefficient × 100 per second, separate from the 4.5 divisor applied to the
            // zone in M2Changes.
            LanguageAPI.Add("TREEBOT_SECONDARY_ALT1_DESCRIPTION", "Launch a series of seed bullets into the sky, raining down for <style=cIsDamage>"+(5* DirectiveDrillDamageCoefficient.Value*100).ToString()+"% damage per second</style>. Can store up to <style=cIsUtility>"+DirectiveDrillMaxStock.Value.ToString()+"</style> charges.");
            // Only the Disperse stock is configurable in this text; its cooldown does not appear.
            LanguageAPI.Add("TREEBOT_UTILITY_DESCRIPTION", "Fire a <style=cIsUtility>Sonic Boom</style> that <style=cIsDamage>Weakens</style> all enemies hit. Can store up to <style=cIsUtility>"+DirectiveDisperseMaxStock.Value.ToString()+"</style> charges.");
            LanguageAPI.Add("TREEBOT_UTILITY_ALT1_DESCRIPTION", "<style=cIsHealth>" + (BrambleVolleyHealthCost.Value * 100).ToString() +"% HP</style>. Fire a <style=cIsUtility>Sonic Boom</style> that <style=cIsDamage>damages</style> enemies for <style=cIsDamage>" + (BrambleVolleyDamageCoefficient.Value * 100).ToString()+"% damage</style>. <style=cIsHealing>Heals for every target hit</style>. Can store up to <style=cIsUtility>"+BrambleVolleyMaxStock.Value.ToString()+"</style> charges.");
            // The 25% HP cost and 200% damage are fixed text; only the Tangling Growth stock comes
            // from config.
            LanguageAPI.Add("TREEBOT_SPECIAL_DESCRIPTION", "<style=cIsHealth>25% HP</style>. Fire a flower that <style=cIsDamage>roots</style> for <style=cIsDamage>200% damage</style>. Can store up to <style=cIsUtility>"+TanglingGrowthMaxStock.Value.ToString()+"</style> charges.");
            // The 25% HP fruit heal is fixed text; damage and stock come from the Harvest entries.
            LanguageAPI.Add("TREEBOT_SPECIAL_ALT1_DESCRIPTION", "Fire a bolt that deals <style=cIsDamage>"+(DirectiveHarvestDamageCoefficient.Value*100).ToString()+"% damage</style> and <style=cIsDamage>injects</style> an enemy. On death, drop multiple <style=cIsHealing>healing fruits</style> that heal for <style=cIsHealing>25% HP</style>. Can store up to <style=cIsUtility>"+DirectiveHarvestMaxStock.Value.ToString()+"</style> charges.");          
        }
    }
}
