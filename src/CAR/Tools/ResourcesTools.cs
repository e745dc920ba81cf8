/*
 * Singleton handing out the MiscData asset assigned in the Inspector.
 */
using DalbeNix.Core.DesignPatterns;
using UnityEngine;

namespace CAR.Tools
{
    public class ResourcesTools : Singleton<ResourcesTools>
    {
        [SerializeField] private MiscData _miscData;

        public MiscData GetMiscData() => _miscData;
    }
}
