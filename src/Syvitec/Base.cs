/*
 * Loads the Treebot body and healing syringe projectile prefabs when the plugin wakes, then lowers
 * numbers on two of its weapons. The syringe heal fraction is set once on the loaded projectile
 * prefab. The syringe damage coefficient and the bramble heal fraction are static fields,
 * rewritten in OnEnter hooks each time the state starts.
 */
using BepInEx;
using EntityStates.Treebot.Weapon;
using RoR2;
using UnityEngine;

namespace Syvitec
{
    [BepInDependency("com.EnigmaDev.EnigmaticThunder", BepInDependency.DependencyFlags.HardDependency)]
    [BepInPlugin("com.Syvitec.RexTweaks", "RexTweaks", "1.1.0")]
    public class Base : BaseUnityPlugin
    {
        public void Awake()
        {
            GameObject rex = Resources.Load<GameObject>("prefabs/characterbodies/TreebotBody");
            SkillLocator loc = rex.GetComponent<SkillLocator>();
            // Must be assigned before NerfSyringe runs, because NerfSyringe reads this field to
            // reach the projectile component.
            syringePrefab = Resources.Load<GameObject>("prefabs/projectiles/SyringeProjectileHealing");
            var primarySF = loc.primary.skillFamily;
            var secondarySF = loc.secondary.skillFamily;
            var utilitySF = loc.utility.skillFamily;
            var specialSF = loc.special.skillFamily;
            NerfSyringe();
            NerfBrambleVolley();
        }

        private GameObject syringePrefab;
        private float syringeDamageCoefficient = 0.6f;
        private float syringeHealFraction = 0.5f;
        private float brambleHealFraction = 0.03f;

        private void NerfSyringe()
        {
            // Changes the loaded prefab itself, so projectiles instantiated from it afterwards
            // carry 0.5 in this field.
            syringePrefab.GetComponent<RoR2.Projectile.ProjectileHealOwnerOnDamageInflicted>().fractionOfDamage = syringeHealFraction;
            On.EntityStates.Treebot.Weapon.FireSyringe.OnEnter += (orig, self) =>
            {
                // Static field set before orig(self), where the state reads it, so every shot
                // reads 0.6, the first one too.
                EntityStates.Treebot.Weapon.FireSyringe.damageCoefficient = syringeDamageCoefficient;
                orig(self);
            };
        }
        private void NerfBrambleVolley()
        {
            // The hook wraps the original OnEnter and passes control to it through orig, so the
            // volley still fires normally.
            On.EntityStates.Treebot.Weapon.FirePlantSonicBoom.OnEnter += (orig, self) =>
            {
                // Assigned before orig(self), so every volley, the first one too, heals 3% of
                // health per hit.
                EntityStates.Treebot.Weapon.FirePlantSonicBoom.healthFractionPerHit = brambleHealFraction;
                orig(self);
            };
        }
    }

}
