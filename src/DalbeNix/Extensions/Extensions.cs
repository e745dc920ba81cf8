/*
 * Filters zones to the locked, non-null ones as a new list; empty input gives an empty list.
 */
using System.Collections.Generic;
using System.Linq;

namespace DalbeNix.Extensions
{
    public static class Extensions
    {
        public static List<UnlockZone.UnlockZone> ToUnlockZoneLockedList(IEnumerable<UnlockZone.UnlockZone> zones)
        {
            return zones.Where(zone => zone != null && zone.IsLocked).ToList();
        }
    }
}
