/*
 * Loads the plugins Main and, in one test, Base into the stub host and checks what reaches the
 * game: the config file, edited settings in skill definitions, prefabs and states, the
 * descriptions and the log. InNewSession runs each load in its own AppDomain, but the config file
 * on disk outlives that domain. This lets one test write the defaults, triple them in the file and
 * load again to read them back.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using BepInEx;
using EntityStates.Treebot;
using EntityStates.Treebot.TreebotFlower;
using EntityStates.Treebot.Weapon;
using RoR2;
using RoR2.Projectile;
using Syvitec;
using UnityEngine;
using Xunit;

namespace RexTweaks.Tests
{
    /// <summary>
    /// Hooks, state statics and prefabs live as long as the game, so each load runs in a fresh AppDomain,
    /// as a new game session would, with no config file left from another test.
    /// </summary>
    public class PluginTests
    {
        /// <summary>
        /// BaseUnityPlugin names the file after the plugin's GUID, so this path holds only while
        /// Main's GUID is VELREZO.VELREZORexTweaks.
        /// </summary>
        private const string ConfigPath = "BepInEx/config/VELREZO.VELREZORexTweaks.cfg";

        /// <summary>
        /// xUnit makes a new instance for each test, so this folder, relative to the working
        /// directory, is deleted before every test.
        /// </summary>
        public PluginTests()
        {
            if (Directory.Exists("BepInEx"))
                Directory.Delete("BepInEx", true);
        }

        private static void InNewSession(CrossAppDomainDelegate test)
        {
            AppDomain session = AppDomain.CreateDomain("session", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                session.SetData("test", test);
                session.DoCallBack(RunTest);
                // Exceptions are caught inside the session and come back as text, so a failed
                // assertion still fails the test, with the session's stack trace in its message.
                if (session.GetData("failure") is string failure)
                    throw new Xunit.Sdk.XunitException(failure);
            }
            finally
            {
                // Unloading drops the session's hooks, static values and prefab edits; only files
                // written to disk carry over to the next session.
                AppDomain.Unload(session);
            }
        }

        private static void RunTest()
        {
            try
            {
                ((CrossAppDomainDelegate)AppDomain.CurrentDomain.GetData("test"))();
            }
            catch (Exception e)
            {
                AppDomain.CurrentDomain.SetData("failure", e.ToString());
            }
        }

        /// <summary>
        /// Goes through AddComponent, which runs the constructor and then Awake, as the host does;
        /// Resources.Load throws if it is called during construction.
        /// </summary>
        private static void Load<T>() where T : BaseUnityPlugin => new GameObject().AddComponent<T>();

        /// <summary>
        /// The stub gives back the same prefab object at every call, so reading it after a load
        /// shows what the plugin wrote into it.
        /// </summary>
        private static T Prefab<T>(string path) => Resources.Load<GameObject>(path).GetComponent<T>();

        private static void AssertVariant(GenericSkill skill, int index, float cooldown, int maxStock)
        {
            Assert.Equal(cooldown, skill.skillFamily.variants[index].skillDef.baseRechargeInterval);
            Assert.Equal(maxStock, skill.skillFamily.variants[index].skillDef.baseMaxStock);
        }

        [Fact]
        public void WritesItsTwentySixSettingsInFourSections() => InNewSession(() =>
        {
            Load<Main>();
            string[] lines = File.ReadAllLines(ConfigPath);
            // Sections come out in the order their first setting was bound, because Save groups
            // the entries in bind order.
            Assert.Equal(new[] { "[1. M1 Changes]", "[2. M2 Changes]", "[3. Utility Changes]", "[4. Special Changes]" }, lines.Where(l => l.StartsWith("[")));
            Assert.Equal(26, lines.Count(l => l.Contains(" = ")));
            // The default Drill cooldown is 4.5, below the 6 that the stub game ships.
            Assert.Contains("DIRECTIVE: Drill Cooldown = 4.5", lines);
        });

        [Fact]
        public void EditedSettingsReachSkillsPrefabsAndStates()
        {
            // The first session loads on an empty folder, so the plugin writes every setting at
            // its default.
            InNewSession(Load<Main>);
            // Every setting tripled, so that none is left at its default or at the game's own value.
            File.WriteAllLines(ConfigPath, File.ReadAllLines(ConfigPath).Select(line => line.Contains(" = ")
                ? line.Substring(0, line.IndexOf(" = ")) + " = " + (3 * double.Parse(line.Substring(line.IndexOf(" = ") + 3), CultureInfo.InvariantCulture)).ToString(CultureInfo.InvariantCulture)
                : line));
            // The second session binds the tripled values from the file. For example, a max stock
            // of 1 reads back as 3, a utility stock of 2 as 6, and Drill's cooldown of 4.5 as
            // 13.5.
            InNewSession(() =>
            {
                Load<Main>();
                SkillLocator skills = Prefab<SkillLocator>("prefabs/characterbodies/TreebotBody");
                AssertVariant(skills.secondary, 0, 2.25f, 3);
                AssertVariant(skills.secondary, 1, 13.5f, 3);
                AssertVariant(skills.utility, 0, 12f, 6);
                AssertVariant(skills.utility, 1, 15f, 3);
                AssertVariant(skills.special, 0, 36f, 3);
                AssertVariant(skills.special, 1, 18f, 3);
                var zone = Prefab<ProjectileDotZone>("prefabs/projectiles/TreebotMortarRain");
                Assert.Equal(3f / 4.5f, zone.damageCoefficient);
                Assert.Equal(9f, zone.lifetime);

                new FireSyringe().OnEnter();
                Assert.Equal(2.4f, FireSyringe.damageCoefficient);
                Assert.Equal(0.6f, FireSyringe.baseFireDuration);
                Assert.Equal(9, FireSyringe.projectileCount);
                Assert.Equal(1.2f, Prefab<ProjectileHealOwnerOnDamageInflicted>("prefabs/projectiles/SyringeProjectileHealing").fractionOfDamage);
                new FireMortar2().OnEnter();
                Assert.Equal(18f, FireMortar2.damageCoefficient);
                Assert.Equal(0.45f, FireMortar2.healthCostFraction);
                new FirePlantSonicBoom().OnEnter();
                Assert.Equal(16.5f, FirePlantSonicBoom.damageCoefficient);
                Assert.Equal(0.21f, FirePlantSonicBoom.healthFractionPerHit);
                Assert.Equal(0.6f, FirePlantSonicBoom.healthCostFraction);
                var harvest = new TreebotFireFruitSeed();
                harvest.OnEnter();
                Assert.Equal(18f, harvest.damageCoefficient);
                Assert.Equal(1.5f, harvest.baseDuration);
                var flower = new TreebotFlower2Projectile();
                flower.OnEnter();
                Assert.Equal(0.9f, flower.healTimer);
            });
        }

        [Fact]
        public void DescriptionsCarryTheSettings() => InNewSession(() =>
        {
            Load<Main>();
            // Descriptions are built from the default settings, so their numbers match those
            // defaults: 3 syringes at 80%, and a 15% HP cost for the mortar.
            Assert.StartsWith("Fire 3 syringes for <style=cIsDamage>3x80% damage</style>", Language.GetString("TREEBOT_PRIMARY_DESCRIPTION"));
            Assert.Contains("heals for 40% of damage dealt", Language.GetString("TREEBOT_PRIMARY_DESCRIPTION"));
            Assert.StartsWith("<style=cIsHealth>15% HP</style>. Launch a mortar into the sky for <style=cIsDamage>600% damage", Language.GetString("TREEBOT_SECONDARY_DESCRIPTION"));
            Assert.Contains("500% damage per second", Language.GetString("TREEBOT_SECONDARY_ALT1_DESCRIPTION"));
            Assert.Contains("Can store up to <style=cIsUtility>2</style> charges", Language.GetString("TREEBOT_UTILITY_DESCRIPTION"));
            Assert.StartsWith("<style=cIsHealth>20% HP</style>", Language.GetString("TREEBOT_UTILITY_ALT1_DESCRIPTION"));
            Assert.Contains("550% damage", Language.GetString("TREEBOT_UTILITY_ALT1_DESCRIPTION"));
            Assert.Contains("Can store up to <style=cIsUtility>1</style> charges", Language.GetString("TREEBOT_SPECIAL_DESCRIPTION"));
            Assert.StartsWith("Fire a bolt that deals <style=cIsDamage>600% damage", Language.GetString("TREEBOT_SPECIAL_ALT1_DESCRIPTION"));
        });

        [Fact]
        public void LogWritesThroughThePluginsSource() => InNewSession(() =>
        {
            var console = new StringWriter();
            Console.SetOut(console);
            Load<Main>();
            // The source name in the expected line is the Name from Main's BepInPlugin attribute,
            // which BaseUnityPlugin gives to the plugin's log source.
            The.Log.LogInfo("loaded");
            Assert.Contains("[Info:VELREZORexTweaks] loaded", console.ToString());
        });

        [Fact]
        public void MissingBodyLeavesTheSkillFamiliesUnset()
        {
            // This test runs in the test's own domain. new Main() runs only the constructor and no
            // Awake, so only the two calls below act on the plugin.
            Assert.Null(Main.GetBodyObject("NoSuchBody"));
            var plugin = new Main();
            plugin.GetSkillsFromBodyObject(null);
            Assert.Null(plugin.skillLocator);
            Assert.Null(plugin.primary);
        }

        [Fact]
        public void SyvitecNerfsSyringeAndBrambleVolley() => InNewSession(() =>
        {
            // Added before the plugin loads, these hooks run right around each state's own OnEnter
            // and see the values it reads on the first cast.
            float syringeDamage = 0, brambleHeal = 0;
            // The hook added last runs first, so any hook Base adds on load runs ahead of these
            // two and has set the values by the time they read them.
            On.EntityStates.Treebot.Weapon.FireSyringe.OnEnter += (orig, self) => { syringeDamage = FireSyringe.damageCoefficient; orig(self); };
            On.EntityStates.Treebot.Weapon.FirePlantSonicBoom.OnEnter += (orig, self) => { brambleHeal = FirePlantSonicBoom.healthFractionPerHit; orig(self); };
            Load<Base>();
            // Base lowers the syringe's heal from the 0.6 that the stub game ships to 0.5.
            Assert.Equal(0.5f, Prefab<ProjectileHealOwnerOnDamageInflicted>("prefabs/projectiles/SyringeProjectileHealing").fractionOfDamage);
            new FireSyringe().OnEnter();
            new FirePlantSonicBoom().OnEnter();
            // The first cast reads 0.6 syringe damage instead of 0.8, and 0.03 heal per hit
            // instead of 0.1.
            Assert.Equal(0.6f, syringeDamage);
            Assert.Equal(0.03f, brambleHeal);
        });
    }
}
