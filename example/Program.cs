// The host's part: loads the plug-ins as the mod loader does, then plays the game's part.
using System;
using System.Linq;
using System.Reflection;
using BepInEx;
using EntityStates.Treebot;
using EntityStates.Treebot.TreebotFlower;
using EntityStates.Treebot.Weapon;
using RoR2;
using RoR2.Projectile;
using UnityEngine;

public static class Program
{
    /// <summary>Loads every plugin of the assembly, or only those whose GUIDs are given.</summary>
    public static void Main(string[] guids)
    {
        // Scans the plugin assembly as the loader does: each type carrying a BepInPlugin attribute
        // is a plugin, and with no arguments every one of them loads.
        foreach (Type type in typeof(RexTweaks.Main).Assembly.GetTypes())
        {
            var plugin = type.GetCustomAttribute<BepInPlugin>();
            // && binds tighter than ||, so a type is skipped when it has no attribute, or when
            // GUIDs were given and its own is not among them.
            if (plugin == null || guids.Length > 0 && !guids.Contains(plugin.GUID))
                continue;
            // AddComponent runs the plugin's constructor, which opens its config file and log
            // source, and then its Awake, so the plugin's changes are in place before the game's
            // part below.
            new GameObject().AddComponent(type);
            Console.WriteLine($"Loaded {plugin.GUID} {plugin.Name} {plugin.Version}");
        }

        // Resources.Load gives the same prefab object at every call, so the cooldowns and stocks
        // printed here are those left by the loaded plugins.
        var skills = Resources.Load<GameObject>("prefabs/characterbodies/TreebotBody").GetComponent<SkillLocator>();
        foreach (var (slot, skill) in new[] { ("primary", skills.primary), ("secondary", skills.secondary), ("utility", skills.utility), ("special", skills.special) })
        {
            for (int i = 0; i < skill.skillFamily.variants.Length; i++)
                Console.WriteLine($"{slot}[{i}]: cooldown {skill.skillFamily.variants[i].skillDef.baseRechargeInterval}, max stock {skill.skillFamily.variants[i].skillDef.baseMaxStock}");
        }

        // Entering a state runs the hooks added on its OnEnter, so each static value is printed
        // after any plugin hook has set it.
        new FireSyringe().OnEnter();
        Console.WriteLine($"FireSyringe: damage {FireSyringe.damageCoefficient}, fire duration {FireSyringe.baseFireDuration}, syringes {FireSyringe.projectileCount}");
        new FireMortar2().OnEnter();
        Console.WriteLine($"FireMortar2: damage {FireMortar2.damageCoefficient}, health cost {FireMortar2.healthCostFraction}");
        new FirePlantSonicBoom().OnEnter();
        Console.WriteLine($"FirePlantSonicBoom: damage {FirePlantSonicBoom.damageCoefficient}, heal per hit {FirePlantSonicBoom.healthFractionPerHit}, health cost {FirePlantSonicBoom.healthCostFraction}");
        // These two states keep their values in instance fields, so each value is read from the
        // instance that was entered.
        var harvest = new TreebotFireFruitSeed();
        harvest.OnEnter();
        Console.WriteLine($"TreebotFireFruitSeed: damage {harvest.damageCoefficient}, end lag {harvest.baseDuration}");
        var flower = new TreebotFlower2Projectile();
        flower.OnEnter();
        Console.WriteLine($"TreebotFlower2Projectile: heal timer {flower.healTimer}");

        Console.WriteLine($"SyringeProjectileHealing: heal fraction {Resources.Load<GameObject>("prefabs/projectiles/SyringeProjectileHealing").GetComponent<ProjectileHealOwnerOnDamageInflicted>().fractionOfDamage}");
        var zone = Resources.Load<GameObject>("prefabs/projectiles/TreebotMortarRain").GetComponent<ProjectileDotZone>();
        Console.WriteLine($"TreebotMortarRain: damage {zone.damageCoefficient}, lifetime {zone.lifetime}");

        // A token with no text prints as its own name, since GetString falls back to the token.
        foreach (string token in new[] { "PRIMARY", "SECONDARY", "SECONDARY_ALT1", "UTILITY", "UTILITY_ALT1", "SPECIAL", "SPECIAL_ALT1" })
            Console.WriteLine($"TREEBOT_{token}_DESCRIPTION: {Language.GetString($"TREEBOT_{token}_DESCRIPTION")}");
    }
}
