/*
 * The latest known version and the time of the last check.
 */
using System;

namespace WeldaLio.Bo.Core.Local
{
    public class LocalProductUpdates
    {
        public string LatestVersion { get; set; }
        public DateTime LastChecked { get; set; }
    }
}
