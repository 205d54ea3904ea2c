/*
 * Counting and filtering helpers for lists of online positions, grouped by the Ignition code and
 * by the Valid flag. Each Count method uses the same test as its Where partner, so a summary count
 * always equals the length of the list that the same category would show. The Where methods return
 * new lists and leave the input unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

// ReSharper disable once CheckNamespace
namespace WelreNix.API
{
     public static class APIExtensions
    {
        /// <summary>
        /// Ignition 0 counts as ON and 1 as OFF; any other value lands in neither group, so ON plus
        /// OFF can be less than the list's Count.
        /// </summary>
        public static int IgnitionONCount(this List<NVCAPIOnlinePosition> positions)
        {
            return positions.Count(p => p.Ignition == 0);
        }

        public static List<NVCAPIOnlinePosition> WhereIgnitionON(this List<NVCAPIOnlinePosition> positions)
        {
            return positions.Where(p => p.Ignition == 0).ToList();
        }

        public static int IgnitionOFFCount(this List<NVCAPIOnlinePosition> positions)
        {
            return positions.Count(p => p.Ignition == 1);
        }

        public static List<NVCAPIOnlinePosition> WhereIgnitionOFF(this List<NVCAPIOnlinePosition> positions)
        {
            return positions.Where(p => p.Ignition == 1).ToList();
        }

        public static int ProblemCount(this List<NVCAPIOnlinePosition> positions)
        {
            return positions.Count(p => !p.Valid);
        }

        public static List<NVCAPIOnlinePosition> WhereProblem(this List<NVCAPIOnlinePosition> positions)
        {
            return positions.Where(p => !p.Valid).ToList();
        }
    }
}
