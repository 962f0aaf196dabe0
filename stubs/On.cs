// Stand-in for the game's generated hooks (On.*): an OnEnter event per hooked state taking hooks (orig, self).
using System;

namespace On
{
    public class OnEnterHooks<TState>
    {
        public static event Action<Action<TState>, TState> OnEnter;

        /// <summary>
        /// Enters the state: the hook added last runs first, each hook's orig runs the one added before it,
        /// and the first one's orig the state's own OnEnter, which fires nothing here.
        /// </summary>
        internal static void Enter(TState self)
        {
            Action<TState> call = state => { };
            foreach (Action<Action<TState>, TState> hook in OnEnter?.GetInvocationList() ?? new Delegate[0])
            {
                Action<TState> orig = call;
                call = state => hook(orig, state);
            }
            call(self);
        }
    }
}

namespace On.EntityStates.Treebot.Weapon
{
    public class FireSyringe : OnEnterHooks<global::EntityStates.Treebot.Weapon.FireSyringe> { }
    public class FireMortar2 : OnEnterHooks<global::EntityStates.Treebot.Weapon.FireMortar2> { }
    public class FirePlantSonicBoom : OnEnterHooks<global::EntityStates.Treebot.Weapon.FirePlantSonicBoom> { }
}

namespace On.EntityStates.Treebot
{
    public class TreebotFireFruitSeed : OnEnterHooks<global::EntityStates.Treebot.TreebotFireFruitSeed> { }
}

namespace On.EntityStates.Treebot.TreebotFlower
{
    public class TreebotFlower2Projectile : OnEnterHooks<global::EntityStates.Treebot.TreebotFlower.TreebotFlower2Projectile> { }
}
