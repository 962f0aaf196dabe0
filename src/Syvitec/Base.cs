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
            // These skill families are read but never used here.
            var primarySF = loc.primary.skillFamily;
            var secondarySF = loc.secondary.skillFamily;
            var utilitySF = loc.utility.skillFamily;
            var specialSF = loc.special.skillFamily;
            NerfSyringe();
            NerfBrambleVolley();
        }

        private GameObject syringeB = Resources.Load<GameObject>("prefabs/projectiles/SyringeProjectileHealing");
        private float syringeDamageCoefficient = 0.6f;
        private float syringeHealFraction = 0.5f;
        private float brambleHealFraction = 0.03f;

        private void NerfSyringe()
        {
            // Edits the shared prefab, so every healing syringe spawned afterwards heals for half
            // the damage it deals.
            syringeB.GetComponent<RoR2.Projectile.ProjectileHealOwnerOnDamageInflicted>().fractionOfDamage = syringeHealFraction;
            On.EntityStates.Treebot.Weapon.FireSyringe.OnEnter += (orig, self) =>
            {
                orig(self);
                // Static field set after orig(self), so the first syringe fired still uses the
                // previous coefficient; every later shot reads 0.6.
                EntityStates.Treebot.Weapon.FireSyringe.damageCoefficient = syringeDamageCoefficient;
            };
        }
        private void NerfBrambleVolley()
        {
            On.EntityStates.Treebot.Weapon.FirePlantSonicBoom.OnEnter += (orig, self) =>
            {
                orig(self);
                // Assigned after orig(self), so the first volley still uses the previous value;
                // later ones heal 3% of health per hit.
                EntityStates.Treebot.Weapon.FirePlantSonicBoom.healthFractionPerHit = brambleHealFraction;
            };
        }
    }

}
