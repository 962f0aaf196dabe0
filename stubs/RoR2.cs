// Stand-in for the game (RoR2, RoR2.Skills, RoR2.Projectile, EntityStates): the Treebot body's skills, the two
// projectile prefabs and five skill states with their vanilla values, and the game's text lookup.
using System.Collections.Generic;
using System.Linq;
using RoR2.Projectile;
using RoR2.Skills;
using UnityEngine;

namespace RoR2
{
    public class SkillLocator : MonoBehaviour
    {
        public GenericSkill primary;
        public GenericSkill secondary;
        public GenericSkill utility;
        public GenericSkill special;
    }

    public class GenericSkill : MonoBehaviour
    {
        public SkillFamily skillFamily;
    }

    public static class Language
    {
        internal static readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        /// <summary>The text under the token, or the token itself where there is none.</summary>
        public static string GetString(string token) => strings.TryGetValue(token, out string text) ? text : token;
    }

    /// <summary>The game's assets under Resources, with the values the game ships.</summary>
    internal static class GameAssets
    {
        internal static Dictionary<string, Object> Create()
        {
            var body = new GameObject();
            var skills = body.AddComponent<SkillLocator>();
            skills.primary = Skill(0f);          // DIRECTIVE: Inject
            skills.secondary = Skill(0.5f, 6f);  // Seed Barrage, DIRECTIVE: Drill
            skills.utility = Skill(5f, 5f);      // DIRECTIVE: Disperse, Bramble Volley
            skills.special = Skill(12f, 6f);     // Tangling Growth, DIRECTIVE: Harvest

            var syringe = new GameObject();
            syringe.AddComponent<ProjectileHealOwnerOnDamageInflicted>().fractionOfDamage = 0.6f;
            var mortarRain = new GameObject();
            var zone = mortarRain.AddComponent<ProjectileDotZone>();
            zone.damageCoefficient = 0.9f / 4.5f;
            zone.lifetime = 3f;

            return new Dictionary<string, Object>
            {
                ["prefabs/characterbodies/TreebotBody"] = body,
                ["prefabs/projectiles/SyringeProjectileHealing"] = syringe,
                ["prefabs/projectiles/TreebotMortarRain"] = mortarRain,
            };
        }

        private static GenericSkill Skill(params float[] cooldowns) => new GenericSkill
        {
            skillFamily = new SkillFamily
            {
                variants = cooldowns.Select(c => new SkillFamily.Variant { skillDef = new SkillDef { baseRechargeInterval = c, baseMaxStock = 1 } }).ToArray()
            }
        };
    }
}

namespace RoR2.Skills
{
    public class SkillFamily
    {
        public struct Variant
        {
            public SkillDef skillDef;
        }

        public Variant[] variants;
    }

    public class SkillDef
    {
        public float baseRechargeInterval;
        public int baseMaxStock;
    }
}

namespace RoR2.Projectile
{
    public class ProjectileHealOwnerOnDamageInflicted : MonoBehaviour
    {
        public float fractionOfDamage;
    }

    public class ProjectileDotZone : MonoBehaviour
    {
        public float damageCoefficient;
        public float lifetime;
    }
}

// Each state's OnEnter runs the hooks on it; its own OnEnter, where the game fires, does nothing here.
namespace EntityStates.Treebot.Weapon
{
    /// <summary>
    /// A plain class in this stub; in the game each of these states derives from EntityState, whose
    /// OnEnter is virtual and overridden by the state.
    /// </summary>
    public class FireSyringe
    {
        public static float damageCoefficient = 0.8f;
        public static float baseFireDuration = 0.2f;
        public static int projectileCount = 3;

        public void OnEnter() => On.EntityStates.Treebot.Weapon.FireSyringe.Enter(this);
    }

    public class FireMortar2
    {
        public static float damageCoefficient = 4.5f;
        public static float healthCostFraction = 0.15f;

        public void OnEnter() => On.EntityStates.Treebot.Weapon.FireMortar2.Enter(this);
    }

    public class FirePlantSonicBoom
    {
        public static float damageCoefficient = 5.5f;
        public static float healthFractionPerHit = 0.1f;
        public static float healthCostFraction = 0.2f;

        public void OnEnter() => On.EntityStates.Treebot.Weapon.FirePlantSonicBoom.Enter(this);
    }
}

namespace EntityStates.Treebot
{
    public class TreebotFireFruitSeed
    {
        public float damageCoefficient = 3.3f;
        public float baseDuration = 1f;

        public void OnEnter() => On.EntityStates.Treebot.TreebotFireFruitSeed.Enter(this);
    }
}

namespace EntityStates.Treebot.TreebotFlower
{
    public class TreebotFlower2Projectile
    {
        public float healTimer = 0.3f;

        public void OnEnter() => On.EntityStates.Treebot.TreebotFlower.TreebotFlower2Projectile.Enter(this);
    }
}
