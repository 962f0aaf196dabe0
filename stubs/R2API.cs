// Stand-in for R2API: language tokens and the submodule attribute.
using System;

namespace R2API
{
    public static class LanguageAPI
    {
        /// <summary>Keeps the text under its token, where the game's text lookup finds it.</summary>
        public static void Add(string token, string text) => RoR2.Language.strings[token] = text;
    }

    public static class LoadoutAPI
    {
    }
}

namespace R2API.Utils
{
    [AttributeUsage(AttributeTargets.Class)]
    public class R2APISubmoduleDependency : Attribute
    {
        public R2APISubmoduleDependency(params string[] submodules)
        {
        }
    }
}
